/*
 * Exercises the naming pages of a booted game: the first-name prompt with its random proposal, the
 * two-character family sign, the channel-dependent length limit, server refusals, the rename card
 * and the tutorial step that naming moves. Confirm types into the input field and runs frames, so
 * the server's reply is handled before the assertions read Player and TutorialManager.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class NameTests
{
    /// <summary>
    /// This is the state's unnamed player at tutorial step 1, which Edit replaces to start a test
    /// elsewhere.
    /// </summary>
    const string Nameless = "\"name\": \"\", \"tutorialIndex\": 1";

    static Action<string> Edit(string from, string to)
    {
        return f => File.WriteAllText(f, File.ReadAllText(f).Replace(from, to));
    }

    static string Dialog()
    {
        return UISystem.Instance.commonDlg.contentLabel.text;
    }

    /// <summary>
    /// Sixty frames of 0.05 s give three seconds of game time for the request to return.
    /// </summary>
    static void Confirm(Game game, string name)
    {
        InputNameUI page = UISystem.Instance.inputNameUI;
        page.playerNameInput.value = name;
        page.ButtonConfirmOnClick();
        game.Frames(60);
    }

    [Fact]
    public void FirstNameGetsARandomNameAndRenamesThroughTheServer()
    {
        using (Game game = new Game())
        {
            game.Boot();
            InputNameUI page = UISystem.Instance.inputNameUI;
            // The proposal arrives after the page opens and is already the player's name.
            game.RunUntil(() => page.playerNameInput.value != "");
            Assert.Equal("Please enter your name", page.titleLabel.text);
            Assert.Equal(page.playerNameInput.value, Player.PlayerName);
            // A first name cannot be dismissed, so the page stays up.
            page.ButtonCloseOnClick();
            Assert.True(page.IsVisible);
            Confirm(game, "Liu Bei");
            game.RunUntil(() => !page.IsVisible);
            Assert.Equal("Liu Bei", Player.PlayerName);
            Assert.Equal(TutorialManager.Index_ViewCityLevelUp, TutorialManager.CurrentIndex);
        }
    }

    [Fact]
    public void TextBadgeIsSetOnTheFamilyPage()
    {
        using (Game game = new Game())
        {
            game.Boot();
            UISystem.Instance.familyUI.ButtonFamilyIconOnClick();
            UISystem.Instance.headIconChoosingUI.ButtonInputStringOnClick();
            InputFamilyIconStringUI page = UISystem.Instance.inputFamilyIconStringUI;
            page.playerNameInput.value = "Wu";
            page.ButtonConfirmOnClick();
            // Two characters are accepted with no frames run: the label is set, the sprite is
            // hidden and both pages close.
            Assert.Equal("Wu", UISystem.Instance.familyUI.familyIconLabel.text);
            Assert.False(UISystem.Instance.familyUI.familyIconSprite.gameObject.activeSelf);
            Assert.False(page.IsVisible);
            Assert.False(UISystem.Instance.headIconChoosingUI.IsVisible);
        }
    }

    [Fact]
    public void LongBadgeTextIsRefusedAndCutToItsFirstCharacter()
    {
        using (Game game = new Game())
        {
            game.Boot();
            UISystem.Instance.headIconChoosingUI.ButtonInputStringOnClick();
            InputFamilyIconStringUI page = UISystem.Instance.inputFamilyIconStringUI;
            page.playerNameInput.value = "Shu";
            // Three characters are refused with a dialog, and the page stays open.
            page.ButtonConfirmOnClick();
            Assert.Equal("The family sign can have at most two characters.", Dialog());
            Assert.True(page.IsVisible);
            Assert.Equal("", UISystem.Instance.familyUI.familyIconLabel.text ?? "");
            // Dismissing the dialog cuts the input to its first character.
            UISystem.Instance.commonDlg.AnyTouchOnClick();
            Assert.Equal("S", page.playerNameInput.value);
        }
    }

    // The limit is 7, raised to 15 on english channels; a name too short is refused before any request.
    [Theory]
    [InlineData("cn-android", "ABCDEFG")]
    [InlineData("english-desktop", "ABCDEFGHIJKLMNO")]
    public void NameLengthLimitFollowsTheChannel(string channel, string kept)
    {
        // The channel is static and outlives the Game, so finally puts it back even when an
        // assertion fails.
        string saved = NetworkManager.channel;
        try
        {
            using (Game game = new Game())
            {
                // The channel is set before Boot, so it is in place when the name page opens.
                NetworkManager.channel = channel;
                game.Boot();
                InputNameUI page = UISystem.Instance.inputNameUI;
                game.RunUntil(() => page.playerNameInput.value != "");
                // The limit is seven or fifteen characters, the length of kept.
                Assert.Equal(kept.Length, page.playerNameInput.characterLimit);
                Confirm(game, "X");
                Assert.Equal("The name has the wrong length.", Dialog());
                Assert.True(page.IsVisible);
                // Twenty letters are cut to the limit, so the saved name equals kept.
                Confirm(game, "ABCDEFGHIJKLMNOPQRST");
                game.RunUntil(() => !page.IsVisible);
                Assert.Equal(kept, Player.PlayerName);
            }
        }
        finally
        {
            NetworkManager.channel = saved;
        }
    }

    [Fact]
    public void NameTheServerRefusesShowsItsMessage()
    {
        using (Game game = new Game())
        {
            game.Boot();
            // The server refuses this name. Its message is shown as is, and the tutorial stays at
            // the name step.
            Confirm(game, "Lu Bu");
            Assert.Equal("name already taken", Dialog());
            Assert.True(UISystem.Instance.inputNameUI.IsVisible);
            Assert.Equal(TutorialManager.Index_EnterName, TutorialManager.CurrentIndex);
        }
    }

    [Fact]
    public void RenameCardTakesNameAndCountFromTheReply()
    {
        using (Game game = new Game(Edit(Nameless, "\"name\": \"Liu Bei\", \"tutorialIndex\": 7")))
        {
            game.Boot();
            // Opened with a rename card, the page has its own title and, unlike the first-name
            // prompt, can be closed.
            InputNameUI page = UISystem.ShowRenameDialog(RenameType.UseRenameCard, PropId.RenamingProp);
            Assert.Equal("Please enter a new name", page.titleLabel.text);
            page.ButtonCloseOnClick();
            Assert.False(page.IsVisible);
            UISystem.ShowRenameDialog(RenameType.UseRenameCard, PropId.RenamingProp);
            // The count is 5 before confirming and must be 0 afterwards, not 4, so it comes from
            // the reply rather than from a local decrement.
            GameSystem.Props[PropId.RenamingProp].PropCount = 5;
            // The padding is trimmed before the name is saved.
            Confirm(game, " Ma Chao ");
            Assert.False(page.IsVisible);
            Assert.Equal("Ma Chao", Player.PlayerName);
            Assert.Equal(0, GameSystem.Props[PropId.RenamingProp].PropCount);
            Assert.Equal("Your name is changed.", Dialog());
        }
    }

    [Fact]
    public void TutorialMovesOnlyAtTheNameStep()
    {
        // The player is unnamed but at tutorial step 3, so the name page stays closed at boot.
        using (Game game = new Game(Edit(Nameless, "\"name\": \"\", \"tutorialIndex\": 3")))
        {
            game.Boot();
            Assert.False(UISystem.Instance.inputNameUI.IsVisible);
            UISystem.ShowRenameDialog(RenameType.NewName);
            game.RunUntil(() => UISystem.Instance.inputNameUI.playerNameInput.value != "");
            Confirm(game, "Liu Bei");
            Assert.Equal("Liu Bei", Player.PlayerName);
            // The step reached differs from the first-name case, which ends at
            // Index_ViewCityLevelUp.
            Assert.Equal(TutorialManager.Index_CloseCityLevelUp, TutorialManager.CurrentIndex);
        }
    }
}
