/*
 * Checks UISystem's page stack, dialog helpers, back-key handling, resource pop-ups, page jumps,
 * and font and atlas loading on a booted game. Named boots past the tutorial. The static list got
 * gathers what handlers and callbacks report, so a whole sequence can be compared as one string,
 * and tests run one at a time, so the list is shared by only one test at once.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static UISystem;

public class UISystemTests
{
    static UISystem UI => Instance;
    static System.Collections.Generic.List<string> got = new();

    // Past the tutorial, at the main page; a -> b edits the state.
    static Game Named(string a = "vip", string b = "vip")
    {
        got.Clear();
        // Every key ending in x that is set to 1 becomes 7, which moves tutorialIndex. The a-to-b
        // edit follows and changes nothing by default.
        Game game = new Game(f => File.WriteAllText(f, File.ReadAllText(f).Replace("x\": 1,", "x\": 7,").Replace(a, b)));
        game.Boot();
        return game;
    }

    static void Escape(Game game)
    {
        Engine.PressKey(KeyCode.Escape);
        game.Frames(1);
    }

    static void Shows(AutoDialog d, string text)
    {
        Assert.True(d.IsVisible);
        // Title and content are joined with "|", so an empty title gives "|content".
        Assert.StartsWith(text, d.titleLabel.text + "|" + d.contentLabel.text);
    }

    /// <summary>
    /// Returns true so it can also serve as an Event_CanQuitQueue handler that lets a page leave.
    /// </summary>
    static bool Add(object s)
    {
        got.Add(s.ToString());
        return true;
    }

    static string Popups() => string.Concat(UI.resourceChangeItemList.Where(i => i.gameObject.activeSelf).Select(i => i.changeNumberLabel.text));

    [Fact]
    public void PushAndPopFireThePageEvents()
    {
        using Game game = Named();
        UI.heroUI.Event_BeActive += p => Add(p.IsVisible);
        UI.heroUI.Event_EnterQueue += p => Add("in");
        UI.heroUI.Event_QuitQueue += p => Add("out");
        UI.mainUI.ButtonHeroOnClick();
        UI.mainUI.ButtonWorkshopOnClick();
        Assert.True(PopTopPage() == UI.workshopUI && PopPage(UI.heroUI) == UI.heroUI);
        // The hero page's events log True and in as it enters, and False and out by the time it
        // leaves.
        Assert.Equal("True in False out", string.Join(" ", got));
        UI.mainUI.ButtonHeroOnClick();
        // The stack is main, city, hero: stopping at city pops the hero page, and one more pop
        // leaves main.
        Assert.True(PopPageStopAt(UI.cityUI) && CurrentPage == UI.cityUI);
        Assert.True(PopPage(1) && CurrentPage == UI.mainUI);
    }

    [Fact]
    public void ARefusingPageBelowTheTopStopsEveryPop()
    {
        using Game game = Named();
        UI.mainUI.ButtonHeroOnClick();
        UI.mainUI.ButtonWorkshopOnClick();
        UI.workshopUI.Event_CanQuitQueue += Add;
        UI.heroUI.Event_CanQuitQueue += p => false;
        // The workshop allows leaving and the hero page refuses, so no pop removes anything, not
        // even the workshop on top. The workshop handler runs once for each pop and for the
        // Escape, three times in all.
        Assert.False(PopPageStopAt(UI.cityUI) || PopPage(1));
        Escape(game);
        Assert.True(got.Count == 3 && UI.heroUI.IsVisible && CurrentPage == UI.workshopUI);
    }

    [Fact]
    public void DialogHelpersShowTextAndRunCallbacks()
    {
        using Game game = Named("PkTime\": 0", "PkTime\": " + (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 8150));
        Shows(ShowDialog("Go", "War", ConfirmStyle.YesNo, 0, r => Add(r)), "War|Go");
        UI.commonDlg.YesButtonOnClick();
        ShowDialog("Bye", closeCallback: () => Add("closed"));
        CloseDialog();
        Shows(ShowNetworkTimeOutDlg("Lost"), "|Lost");
        Shows(ShowVersionUpdateDlg("New"), "|New");
        Shows(ShowDiamondCostDialog("Hurry", "", 30), "|Hurry");
        Shows(ShowGoldCostDialog("Buy", "", 200), "|Buy");
        Shows(ShowSaveDialog(r => Add(r)), "|Please give");
        CloseSaveDialog();
        Shows(ShowSaveDialog5Btn("Pick", "a", "b", "c", "d", "e", n => Add(n)), "|Pick");
        UI.saveDialog5Btn.Button3OnClick();
        ShowSaveDialog5Btn("", "", "", "", "", "", null);
        CloseSaveDialog5Btn();
        // Yes gives True, CloseDialog runs the close callback, closing the save dialog gives
        // False, and button 3 gives 3. The second five-button dialog has no callback, so it adds
        // nothing.
        Assert.True(string.Join(" ", got) == "True closed False 3" && !UI.saveDialog5Btn.IsVisible);
        ShowUnknowDialog(7, "Oops");
        Shows(UI.commonDlg, "7|Oops");
        Shows(ShowProtectDescDialog(), "|You are protected for 2 h 15 min");
        Shows(ShowResourceDescDialog(GameSystem.Resources[ResourceId.Food]), "Food|Food.\nYou own: ");
        Shows(ShowPropDialog(GameSystem.Resources[ResourceId.Wood]), "Wood|Wood.");
        Shows(ShowWorkerDescDialog(GameSystem.Workers[WorkerId.Civilian]), "Civilian|Civilians");
        Shows(ShowBuildingDescDialog(GameSystem.Buildings[BuildingId.MedicalHouse]), "Medical House|Heals ");
        Shows(ShowSoldierDescDialog(GameSystem.Soldiers[SoldierId.Infantry]), "InfantryLv.1|Infantry:");
        Shows(ShowPlayerInfoDialog(new PlayerInfo { name = "Cao Cao", cityLevel = 4 }), "Cao Cao|Prefecture");
        ShowHeroDescDialog(GameSystem.Heros[HeroId.LiuBei]);
        Shows(UI.heroDescDialog, "Liu Bei|Benevolence");
        Shows(ShowHelpTipDialog("Tip", "Help"), "Help|Tip");
        Shows(ShowHelpTipOnceDialog("Once", "Help", null), "Help|Once");
        ShowRewardDialog("Got", "OK", new RewardDataObject { typeList = { 1 }, idList = { 1 }, numList = { 500 } }, pCloseCallback: () => Add("r"));
        Shows(UI.rewardDlg, "Got|Food x500");
        CloseRewardDialog();
        ShowProvicyDialog();
        // Closing the reward dialog runs pCloseCallback, which logs r.
        Assert.True(!UI.rewardDlg.IsVisible && got.Last() == "r" && UI.provicyDialog.IsVisible);
    }

    [Fact]
    public void DialogButtonsFollowTheStyleAndTexts()
    {
        using Game game = Named();
        for (ConfirmStyle c = 0; c <= ConfirmStyle.YesNo; c++)
        {
            // A custom No text is passed only for styles past Yes, and empty texts keep the
            // defaults.
            var d = ShowDialog("x", "", c, 0, null, null, "", c > ConfirmStyle.Yes ? "Later" : "");
            Add(string.Join(" ", d.yesButton.activeSelf, d.noButton.activeSelf, d.closeButton.activeSelf, d.yesButtonLabel.text, d.noButtonLabel.text));
        }
        // The first style shows only close, Yes shows only yes, and YesNo shows both, with Later.
        Assert.Equal("False False True Confirm Cancel,True False False Confirm Cancel,True True False Confirm Later", string.Join(",", got));
    }

    [Fact]
    public void BackKeyQuitsFromTheCityAndReturnsThereElsewhere()
    {
        using Game game = Named();
        UI.mainUI.ButtonAttackCityOnClick();
        Escape(game);
        // Escape leaves attack mode and returns to the city page.
        Assert.True(!GameSystem.AttackCityMode && CurrentPage == UI.cityUI);
        UI.worldChatUI.SetPageVisible(true);
        Escape(game);
        Assert.False(UI.worldChatUI.IsVisible);
        Escape(game);
        // These two presses end with the quit dialog closed, and the next one opens it.
        Escape(game);
        Assert.False(UI.quitDialog.IsVisible);
        Escape(game);
        Shows(UI.quitDialog, "Quit|Do you want");
    }

    [Fact]
    public void ResourceChangesPopUpApartInTheMenuOnly()
    {
        using Game game = Named();
        var food = GameSystem.Resources[ResourceId.Food];
        for (int i = 1; i <= 3; i++)
        {
            DisplayResourceChanged(food, i);
        }
        foreach (int n in new[] { 7, 3, 6, 4, 40 })
        {
            Add(Popups());
            // Samples are taken at frames 0, 7, 10, 16 and 20: +2 shows by frame 10 and +3 by
            // frame 20, so the changes appear one after another.
            game.Frames(n);
        }
        GameSystem.GameState = GameState.Battle;
        DisplayResourceChanged(food, 4);
        // A change during battle shows no pop-up, and the earlier pop-ups are gone after 40
        // frames, so Popups adds nothing.
        Assert.Equal("+1,+1,+1+2,+1+2,+1+2+3", string.Join(",", got) + Popups());
    }

    [Fact]
    public void JumpToPageOpensEachTarget()
    {
        using Game game = Named();
        BaseUI[] pages = { UI.buildingUI, UI.heroUI, UI.armyTrainingUI, UI.workshopUI, UI.vassalsUI, UI.cityDetailUI, UI.familyUI };
        for (int i = 0; i < 7; i++)
        {
            // UIPageIndex values 1 to 7 open the listed pages in order.
            JumpToPage((UIPageIndex)(i + 1), 2);
            Assert.Same(pages[i], CurrentPage);
        }
    }

    [Fact]
    public void FourthFontLoadReplacesTheLaunchPageThenAtlasesLoad()
    {
        using Game game = new Game();
        var launch = GameManager.Instance.gameLaunchUI.pageObject;
        game.RunUntil(() => isFontLoaded && InitialUI.Instance?.IsVisible == true);
        // Four fonts load, the replacement is in place and the launch page is hidden.
        Assert.True(loadedFont == 4 && staticFontDict[StaticFontEnum.LTCHJ].replacement.name == "LTCHJ" && !launch.activeSelf);
        Assert.Equal("login_main", InitialUI.Instance.backgroundTexture.mainTexture.name);
        loadedFont = 0;
        isFontLoaded = false;
        // With one font pointed at a missing bundle, the reload stops at three, isFontLoaded stays
        // false and the launch page stays up.
        staticFontToPathDict[StaticFontEnum.LTHJ] = "Font/None.unity3d";
        launch.SetActive(true);
        LoadReplacementFont();
        game.Frames(10);
        Assert.True(loadedFont == 3 && !isFontLoaded && launch.activeSelf);
        game.Boot();
        // Boot still works afterwards, and the gray atlas gets its gray shader.
        game.RunUntil(() => staticAtlasDict[StaticAtlasEnum.MainGray].spriteMaterial.shader?.name == "Unlit - Transparent Colored Gray");
    }

    [Fact]
    public void WelcomeUpperTipAndShareReward()
    {
        using Game game = Named("upperId\": 0", "upperId\": 10005");
        Assert.Matches("^(Welcome|The city|A fine)", UI.commonDlg.contentLabel.text);
        CloseDialog();
        Player.SetUpper(0, "Cao Cao");
        UI.cityLevelUpUI.ShowCityLevelUpContent(4, false);
        UI.cityLevelUpUI.ButtonCollapseOnClick();
        game.RunUntil(() => UI.commonDlg.IsVisible);
        Shows(UI.commonDlg, "|You are free of Cao Cao");
        Assert.Equal("Celebrate", UI.commonDlg.yesButtonLabel.text);
        int yuanBao = Player.YuanBao;
        UI.ShareWXSuccess();
        // Three frames of 0.11 s are too few for the 20 YuanBao, which arrive later and match the
        // server's state.
        game.Frames(3, 0.11f);
        Assert.Equal(yuanBao, Player.YuanBao);
        game.RunUntil(() => Player.YuanBao == yuanBao + 20);
        Assert.Equal(yuanBao + 20, (int)PhoneTests.State(game)["player"]["yuanbao"]);
    }
}
