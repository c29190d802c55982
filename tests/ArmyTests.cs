/*
 * Tests of the army page, the auto-add soldier dialog and the battle replay. Each test boots a
 * Game from a state file that State edits and opens the army page through Army. It then calls item
 * and dialog handlers directly and checks labels, sprites and the counts in GameSystem. Where a
 * reply or a per-frame refresh is involved, the test advances frames with Frames or RunUntil
 * before checking. Replay reaches the battle page through the mailbox.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class ArmyTests
{
    // A named player past the tutorial; Archer (20 troops): 5 bows, 20 wood (10 bows), 50 civilians.
    static void State(string f)
    {
        // The array indexes pick entries in the state file; the comment above says which resource
        // or worker each one holds.
        JsonNode s = JsonNode.Parse(File.ReadAllText(f));
        s["player"]["name"] = "Liu Bei";
        s["player"]["tutorialIndex"] = 7;
        s["resources"][1]["count"] = 20;
        s["resources"][5]["count"] = 5;
        s["workers"][0]["count"] = 50;
        File.WriteAllText(f, s.ToJsonString());
    }

    static UISystem UI => UISystem.Instance;

    /// <summary>
    /// Joins the label texts with single spaces, so one space-separated string checks several
    /// labels in one assertion.
    /// </summary>
    static string Texts(params UILabel[] labels) => string.Join(" ", labels.Select(l => l.text));

    /// <summary>
    /// true includes inactive children, so items that are hidden are found too. First throws when
    /// the troop has no item on the page.
    /// </summary>
    static ArmyGroupItem Item(ArmyGroupUI page, SoldierId id) => page.grid.GetComponentsInChildren<ArmyGroupItem>(true).First(i => i.Soldier.Id == id);

    static Game Army()
    {
        Game game = new Game(State);
        game.Boot();
        UI.mainUI.ButtonArmyOnClick();
        return game;
    }

    // Mail 3's replay (Cao Cao's attack), as the mailbox's confirm button asks for it.
    static BattleUI Replay(Game game)
    {
        MailUI mail = UI.mailUI;
        mail.SetPageVisible(true);
        // Mail items fill in over frames, and items with no MailData yet are skipped by the
        // null-conditional.
        game.RunUntil(() => Engine.FindAll<MailItem>().Any(m => m.MailData?.Id == 3));
        mail.MailItemOnClick(Engine.FindAll<MailItem>().First(m => m.MailData?.Id == 3));
        mail.ConfirmButtonOnClick();
        game.RunUntil(() => UI.battleUI.IsVisible);
        return UI.battleUI;
    }

    [Fact]
    public void ArmyPageShowsEachTroopAndTheTokenPicksIt()
    {
        using Game game = Army();
        ArmyGroupItem archer = Item(UI.armyGroupUI, SoldierId.Archer);
        Assert.Equal("Archer Lv.1 20/300", Texts(archer.soldierNameLabel, archer.soldierLevelLabel, archer.soldierNumberLabel));
        Assert.Equal("soldier_type_2", archer.soldierIcon.spriteName);
        // With 20 troops, two figures are shown, matching the 20 → 2 case in the count rule test
        // below.
        Assert.Equal(new[] { 53, 53 }, archer.soldierImageSprites.Where(s => s.gameObject.activeSelf).Select(s => s.height));
        Assert.Equal(new[] { true, false, false, false }, archer.heroTextures.Select(t => t.gameObject.activeSelf));
        archer.TokenOnClick();
        // One token click gives position 1, shows the token image and raises the save dialog.
        Assert.True(archer.NumLabel == "1" && archer.tokenImageSprite.gameObject.activeSelf && UI.saveDialog.IsVisible);
        archer.ButtonEnterArmyInfoOnClick();
        Assert.Equal("20/300", UI.armyInfoUI.soldierCountLabel.text);
    }

    [Fact]
    public void FigureCountFollowsTheCountRuleAtItsEdges()
    {
        using Game game = Army();
        ArmyGroupItem item = Item(UI.armyGroupUI, SoldierId.Infantry);
        // Each pair checks one edge of the rule: 19 and 20 step from 1 to 2 figures, 179 and 180
        // from 5 to 6, 499 and 500 from 9 to 10. 1000 stays at 10, and 0 shows no figure.
        int[] counts = { 1, 19, 20, 99, 100, 179, 180, 499, 500, 1000, 0 };
        int[] figures = { 1, 1, 2, 5, 5, 5, 6, 9, 10, 10, 0 };
        for (int i = 0; i < counts.Length; i++)
        {
            item.SoldierStorage.PopulationCount = counts[i];
            Assert.Equal(figures[i], item.soldierImageSprites.Count(s => s.gameObject.activeSelf));
        }
        // After the last count, 0, the number label is empty.
        Assert.Equal("", item.soldierNumberLabel.text);
    }

    [Fact]
    public void BattlePositionsAreNumberedRenumberedAndLimited()
    {
        using Game game = Army();
        ArmyGroupItem[] items = Enum.GetValues<SoldierId>().Select(id => Item(UI.armyGroupUI, id)).ToArray();
        // At tutorial index 1 a token click is ignored, so no army joins NewPkSoldiers.
        TutorialManager.SetIndex(1);
        items[0].TokenOnClick();
        Assert.Empty(GameSystem.NewPkSoldiers);
        TutorialManager.SetIndex(7);
        Array.ForEach(items, i => i.TokenOnClick());
        // Only three positions are given out, so the fourth click is refused with the dialog
        // below.
        Assert.Equal(new[] { "1", "2", "3", "0" }, items.Select(i => i.NumLabel));
        Assert.Equal("Too many armies for this battle.", UI.commonDlg.contentLabel.text);
        items[0].TokenOnClick();
        items[3].TokenOnClick();
        // Deselecting position 1 renumbers the rest: 2 → 1 and 3 → 2, and the newly picked item
        // takes 3.
        Assert.Equal(new[] { "0", "1", "2", "3" }, items.Select(i => i.NumLabel));
        Array.ForEach(items[1..], i => i.TokenOnClick());
        Assert.False(UI.saveDialog.IsVisible);
        UI.mainUI.ButtonAttackCityOnClick();
        ArmyGroupItem attacker = Item(UI.attackCityUI, SoldierId.Archer);
        attacker.TokenOnClick();
        // The attack city page keeps its own selection, on AttackCityPreparedSoldierStorage, so it
        // starts again at 1.
        Assert.True(attacker.NumLabel == "1" && attacker.Soldier.AttackCityPreparedSoldierStorage.IsSelected);
    }

    [Fact]
    public void AutoAddDialogShowsWhatCanBeAddedAndFollowsChanges()
    {
        using Game game = Army();
        Item(UI.armyGroupUI, SoldierId.Archer).ButtonEnterArmyInfoOnClick();
        UI.armyInfoUI.ButtonAutoAddSoldierOnClick();
        AutoAddSoldierDialog dlg = UI.armyInfoUI.autoAddSoldierDialog;
        Func<string> labels = () => Texts(dlg.soldierCountLabel, dlg.equipmentLabelArray[0], dlg.resourceLabelArray[0], dlg.civillianLabel);
        Assert.True(dlg.IsVisible);
        // 5 owned bows plus 20 wood made into 10 bows give 15 soldiers, and those need 15
        // civilians.
        Assert.Equal("15 5 20 15", labels());
        GameSystem.Resources[ResourceId.Wood].ResourceCount += 10;
        // The dialog has not recounted yet; it refreshes on a frame, not when the resource
        // changes.
        Assert.Equal("15", dlg.soldierCountLabel.text);
        game.Frames(1);
        // 30 wood makes 15 bows, and with the 5 owned that is 20 soldiers using 20 civilians.
        Assert.Equal("20 5 30 20", labels());
        dlg.CloseButtonOnClick();
        GameSystem.Resources[ResourceId.Wood].ResourceCount += 100;
        game.Frames(1);
        // A closed dialog stops refreshing, so the extra 100 wood is not counted.
        Assert.Equal("20", dlg.soldierCountLabel.text);
    }

    [Fact]
    public void AutoAddCountIsLimitedByScarcestInputUpstreamAndCap()
    {
        using Game game = Army();
        Item(UI.armyGroupUI, SoldierId.Infantry).ButtonEnterArmyInfoOnClick();
        AutoAddSoldierDialog dlg = UI.armyInfoUI.autoAddSoldierDialog;
        Func<int, int, int, int, int, string> add = (count, spear, shield, wood, civilians) =>
        {
            GameSystem.Soldiers[SoldierId.Infantry].InvadeSoldierStorage.PopulationCount = count;
            GameSystem.Resources[ResourceId.Spear].ResourceCount = spear;
            GameSystem.Resources[ResourceId.Shield].ResourceCount = shield;
            GameSystem.Resources[ResourceId.Wood].ResourceCount = wood;
            GameSystem.Workers[WorkerId.Civilian].PopulationCount = civilians;
            dlg.CloseButtonOnClick();
            UI.armyInfoUI.ButtonAutoAddSoldierOnClick();
            return dlg.IsVisible ? dlg.soldierCountLabel.text : "hidden";
        };
        // 3 civilians are the scarcest input here, and owned equipment covers 3 soldiers, so the
        // wood icon is hidden.
        Assert.Equal("3", add(40, 30, 10, 100, 3));
        Assert.False(dlg.resourceSpriteArray[0].gameObject.activeSelf);
        // Spear 3 -> 6 from 3 wood, then both from the 17 wood left: 8 more.
        Assert.Equal("14", add(40, 3, 6, 20, 50));
        // The numbers work out as 19 = 3 + 2 × 8 wood, 11 = 14 − 3, 8 = 14 − 6, then the owned 3
        // and 6.
        Assert.Equal("19 11 8 3 6", Texts(dlg.resourceLabelArray.Take(3).Concat(dlg.equipmentLabelArray.Take(2)).ToArray()));
        // The 300 cap leaves room for only 5 soldiers, even though the stock covers more.
        Assert.Equal("5", add(295, 3, 100, 100, 50));
        // An army already at 300 gets no dialog.
        Assert.Equal("hidden", add(300, 100, 100, 100, 100));
    }

    [Fact]
    public void AutoAddConfirmAddsTheSoldiersWithBowsMadeFromWood()
    {
        using Game game = Army();
        ArmyGroupItem archer = Item(UI.armyGroupUI, SoldierId.Archer);
        archer.ButtonEnterArmyInfoOnClick();
        UI.armyInfoUI.ButtonAutoAddSoldierOnClick();
        UI.armyInfoUI.ButtonAutoAddSoldierConfirmOnClick();
        game.RunUntil(() => !UI.armyInfoUI.autoAddSoldierDialog.IsVisible);
        // 15 added: 5 bows owned and 10 made from 20 wood, 15 civilians.
        Assert.Equal("35/300 35/300", Texts(UI.armyInfoUI.soldierCountLabel, archer.soldierNumberLabel));
        // Bows and wood are used up, and 50 − 15 = 35 civilians are left.
        Assert.Equal(new[] { 0, 0, 35 }, new[] { GameSystem.Resources[ResourceId.Bow].ResourceCount,
            GameSystem.Resources[ResourceId.Wood].ResourceCount, GameSystem.Workers[WorkerId.Civilian].PopulationCount });
    }

    [Fact]
    public void AutoAddConfirmBeyondTheServerStockIsRefusedAndChangesNothing()
    {
        using Game game = Army();
        Item(UI.armyGroupUI, SoldierId.Archer).ButtonEnterArmyInfoOnClick();
        // 10 wood the server has not got: the dialog counts 20 where the stock covers 15.
        GameSystem.Resources[ResourceId.Wood].ResourceCount += 10;
        UI.armyInfoUI.ButtonAutoAddSoldierOnClick();
        UI.armyInfoUI.ButtonAutoAddSoldierConfirmOnClick();
        game.RunUntil(() => UI.commonDlg.contentLabel.text == "not enough resources to make the equipment");
        // The refusal leaves the dialog open and the army count unchanged at 20.
        Assert.True(UI.armyInfoUI.autoAddSoldierDialog.IsVisible && UI.armyInfoUI.soldierCountLabel.text == "20/300");
        GameSystem.Resources[ResourceId.Wood].ResourceCount -= 10;
        // The frame lets the dialog recount to 15 before the second confirm, which then succeeds.
        game.Frames(1);
        UI.armyInfoUI.ButtonAutoAddSoldierConfirmOnClick();
        game.RunUntil(() => UI.armyInfoUI.soldierCountLabel.text == "35/300");
    }

    [Fact]
    public void PvpReplayGivesEachArmyOfTheReplyAnItem()
    {
        using Game game = Army();
        BattleUI battle = Replay(game);
        BattleArmyItem attacker = battle.attackGrid.GetComponentsInChildren<BattleArmyItem>().Single();
        BattleArmyItem defender = battle.defendGrid.GetComponentsInChildren<BattleArmyItem>().Single();
        BattleFieldArmyInfo attackerInfo = attacker.GetComponent<BattleFieldArmyInfo>(), defenderInfo = defender.GetComponent<BattleFieldArmyInfo>();
        // The prefab's damage rows, which english channels draw above their neighbours.
        GameObject row = new GameObject();
        row.transform.parent = attackerInfo.detail.transform;
        foreach (string key in new[] { "damage_increase", null })
        {
            GameObject label = new GameObject();
            label.transform.parent = row.transform;
            label.AddComponent<UILabel>();
            label.AddComponent<UILabelLocalization>().localizeKey = key;
        }
        game.Frames(1);
        // Both labels are expected at depth 4, the one with no localize key included.
        Assert.Equal(new[] { 4, 4 }, row.GetComponentsInChildren<UILabel>(true).Select(l => l.depth));
        Assert.Equal("Cao Cao VS Liu Bei", battle.titleLabel.text);
        Assert.True(attacker.Soldier.Id == SoldierId.Cavalry && attacker.Pos == 1 && attacker.Run);
        Assert.Equal("Cavalry x30 Zhao Yun Infantry x40", Texts(attackerInfo.soldierLabel, attackerInfo.heroLabel, defenderInfo.soldierLabel));
        // The attacker gets the red arrow and the defender the green one.
        Assert.True(attackerInfo.arrowRed.activeSelf && !attackerInfo.arrowGreen.activeSelf && defenderInfo.arrowGreen.activeSelf);
        battle.ButtonBackOnClick();
        Assert.True(UI.mailUI.IsVisible);
    }

    [Fact]
    public void BowReplaysEveryThreeSecondsWhileShown()
    {
        using Game game = Army();
        BattleUI battle = Replay(game);
        BowAnimation bow = battle.bowAnimation;
        // 0.05 s frames: none before 3 s, one after, again at 6 s, none while hidden.
        Func<int, bool> sliding = n => { game.Frames(n); return bow.controlTweenPosition.enabled; };
        // 58 frames is 2.9 s, just short of 3 s.
        Assert.False(sliding(58));
        // 64 frames is 3.2 s: the slide and the fade have started.
        Assert.True(sliding(6) && bow.panelTweenAlpha.enabled);
        // 100 frames is 5 s: the slide has ended.
        Assert.False(sliding(36));
        // 125 frames is 6.25 s: the second play has started.
        Assert.True(sliding(25));
        Assert.False(sliding(30));
        battle.SetPageVisible(false);
        // Hidden for 100 frames (5 s), the bow does not play at all.
        Assert.False(sliding(100));
    }
}
