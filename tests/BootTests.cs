using System;
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootReachesTheMainPageWithThePlayersData()
    {
        using (Game game = new Game(f => File.WriteAllText(f, File.ReadAllText(f).Replace("\"name\": \"\", \"tutorialIndex\": 1", "\"name\": \"Liu Bei\", \"tutorialIndex\": 7"))))
        {
            game.Boot();
            Assert.Equal(GameManager.State.EnterGame, GameManager.GameState);
            Assert.Equal("Liu Bei", Player.PlayerName);
            Assert.True(UISystem.Instance.commonDlg.IsVisible);
            Assert.False(NetworkManager.Instance.neverEnterGame);
        }
    }

    [Fact]
    public void NamelessPlayerGetsTheNamePage()
    {
        using (Game game = new Game())
        {
            game.Boot();
            Assert.True(UISystem.Instance.inputNameUI.IsVisible);
        }
    }
}
