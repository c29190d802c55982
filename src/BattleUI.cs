/*
 * Shows a battle result page built from the fight reply that PreBattleUI holds. The page has a
 * title of attacker versus defender, a win or lose line, and one army item per army on each side.
 * Showing the page fills both grids, and hiding it clears the effects of every item. The back
 * button returns to the city page and, when the mail page asked for a replay, reopens the mail
 * page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

// Shows the two sides of the fight reply kept by PreBattleUI: one BattleArmyItem per army.
public class BattleUI : BaseUI
{
    public UIGrid attackGrid;
    public UIGrid defendGrid;
    public UILabel titleLabel;
    public UILabel resultLabel;
    public BowAnimation bowAnimation;
    List<BattleArmyItem> attackItems = new List<BattleArmyItem>();
    List<BattleArmyItem> defendItems = new List<BattleArmyItem>();
    GameObject armyPrefab;

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            ShowFight(UISystem.Instance.preBattleUI.FightData);
        }
        else
        {
            ClearVFXs();
        }
    }

    void ShowFight(JsonObject data)
    {
        titleLabel.text = string.Format("{0} {1} {2}", data["attacker"], LocalizationTool.GetText("vs"), data["defender"]);
        // Only a win value of 1 counts as a win; any other value shows the lose text.
        resultLabel.text = LocalizationTool.GetText(Convert.ToInt32(data["win"]) == 1 ? "battle_win" : "battle_lose");
        ShowArmies(data["attackArmys"] as JsonArray, attackGrid, attackItems, true);
        ShowArmies(data["defendArmys"] as JsonArray, defendGrid, defendItems, false);
    }

    // Items are kept between battles: the first armys.Count are filled and shown, the rest hidden.
    // The player's own side gets the green arrow.
    void ShowArmies(JsonArray armys, UIGrid grid, List<BattleArmyItem> items, bool attacker)
    {
        if (armyPrefab == null)
        {
            armyPrefab = Resources.Load("Prefab/BattleArmyItem") as GameObject;
        }
        // This page only adds items and never destroys them, so the pool grows to the largest side
        // seen.
        while (items.Count < armys.Count)
        {
            items.Add(NGUITools.AddChild(grid.gameObject, armyPrefab).GetComponent<BattleArmyItem>());
        }
        for (int i = 0; i < items.Count; i++)
        {
            items[i].gameObject.SetActive(i < armys.Count);
            if (i >= armys.Count)
            {
                continue;
            }
            JsonObject army = armys[i] as JsonObject;
            List<string> heroNames = new List<string>();
            foreach (object heroId in army["heros"] as JsonArray)
            {
                heroNames.Add(ItemIcon.NameText(ItemType.Hero, Convert.ToInt32(heroId)));
            }
            items[i].Soldier = GameSystem.Soldiers[(SoldierId)Convert.ToInt32(army["soldierid"])];
            // Positions are 1-based, in the order the reply lists the armies.
            items[i].Pos = i + 1;
            items[i].Run = true;
            items[i].Reset();
            BattleFieldArmyInfo info = items[i].GetComponent<BattleFieldArmyInfo>();
            info.SoldierLabel = string.Format("{0} x{1}", items[i].Soldier.SimpleNameText, army["num"]);
            info.HeroLabel = string.Join(", ", heroNames);
            // The arrow goes on the side that matches BattleManager.iAmAttacker, so the attack
            // grid gets it when the player attacked.
            info.ShowArrow(attacker == BattleManager.iAmAttacker);
        }
        grid.Reposition();
    }

    public void ClearVFXs()
    {
        foreach (BattleArmyItem item in attackItems)
        {
            item.ClearVFXs();
        }
        foreach (BattleArmyItem item in defendItems)
        {
            item.ClearVFXs();
        }
    }

    // Back to the city; a replay opened from a mail returns to the mailbox.
    public void ButtonBackOnClick()
    {
        SetPageVisible(false);
        UISystem.Instance.cityUI.SetPageVisible(true);
        // showPkLog is cleared before the mail page reopens, so a later return from a normal
        // battle goes only to the city.
        if (UISystem.Instance.mailUI.showPkLog)
        {
            UISystem.Instance.mailUI.showPkLog = false;
            UISystem.Instance.mailUI.SetPageVisible(true);
        }
    }
}
