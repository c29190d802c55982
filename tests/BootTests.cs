/*
 * Boot tests. Each one builds a Game, in most cases with a callback that rewrites the state file
 * text, and then checks the game state, the pages and the network flags. Game(null, false) runs
 * with no server until StartServer is called, and the retry test depends on that.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootReachesTheMainPageWithThePlayersData()
    {
        // The Replace needs this exact text in the state file; if the text differs, nothing
        // changes and the player stays unnamed.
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
    public void LaunchPageHidesTheHealthNoticeOnEnglishChannelsOnly()
    {
        string shipped = NetworkManager.channel;
        foreach (string channel in new[] { shipped, "cn-android" })
        {
            NetworkManager.channel = channel;
            using (Game game = new Game(null, false))
            {
                game.Frames(1);
                // The launch page is expected to show no active labels on a channel containing
                // "english" and 2 labels otherwise.
                Assert.Equal(channel.Contains("english") ? 0 : 2, GameManager.Instance.gameLaunchUI.pageObject.GetComponentsInChildren<UILabel>(false).Length);
            }
        }
        NetworkManager.channel = shipped;
    }

    [Fact]
    public void QueryIsRetriedWhileTheServerIsDown()
    {
        using (Game game = new Game(null, false))
        {
            // 100 frames with no server: the server list query keeps failing.
            game.Frames(100);
            Assert.False(GameManager.Instance.ServerListReceived);
            game.StartServer();
            game.Boot();
            Assert.True(UISystem.Instance.mainUI.IsVisible);
        }
    }

    [Fact]
    public void RefusedLoginShowsTheServersMessageAndStaysOutOfTheGame()
    {
        // Inserts "closed": 1 after the player's uid, so that login is refused with the server's
        // message.
        using (Game game = new Game(f => File.WriteAllText(f, File.ReadAllText(f).Replace("\"uid\": 10001,", "\"uid\": 10001, \"closed\": 1,"))))
        {
            // All three conditions must hold before the start button is clicked.
            game.RunUntil(() => InitialUI.Instance != null && GameManager.Instance.ServerListReceived && SceneManager.SceneMerged);
            InitialUI.Instance.StartButtonOnClick();
            game.RunUntil(() => UISystem.Instance.commonDlg.IsVisible);
            Assert.Equal("this account is closed", UISystem.Instance.commonDlg.contentLabel.text);
            Assert.False(UISystem.Instance.mainUI.IsVisible);
            Assert.True(NetworkManager.Instance.neverEnterGame);
        }
    }
}
