/*
 * Shows one troop's figure, name, level and stored count against its limit, all taken from the
 * ArmyGroupItem it was opened from. The auto-add button fills AutoAddSoldierDialog for that
 * soldier. Confirming sends the dialog's computed count to the server. A successful reply writes
 * back resource, worker and invade-army counts, then refreshes the count and closes the dialog; a
 * failure shows the server's message.
 */
using System;
using SimpleJson;
using UnityEngine;

// Details of one troop, entered from its ArmyGroupItem.
public class ArmyInfoUI : BaseUI
{
    public UISprite soldierSprite;
    public UILabel soldierNameLabel;
    public UILabel soldierLevelLabel;
    public UILabel soldierCountLabel;
    public AutoAddSoldierDialog autoAddSoldierDialog;

    Soldier soldier;
    BaseSoldierStorage storage;
    bool fromAttackCity;

    // enterFrom is 0 when entered from the attack-city page, whose send-troops bar comes back on close.
    public void EnterMeFromArmyGroupItem(ArmyGroupItem item, int enterFrom)
    {
        soldier = item.Soldier;
        storage = item.SoldierStorage;
        // Any enterFrom other than 0 leaves the attack-city bar alone when this page closes.
        fromAttackCity = enterFrom == 0;
        soldierSprite.spriteName = soldier.SpriteNameText;
        soldierSprite.MakePixelPerfect();
        soldierNameLabel.text = soldier.SimpleNameText;
        soldierLevelLabel.text = string.Format(LocalizationTool.GetText("level_"), soldier.DisplayLevel);
        ShowCount();
        SetPageVisible(true);
    }

    void ShowCount()
    {
        // Shows population over capacity, for example 120/300.
        soldierCountLabel.text = string.Format("{0}/{1}", storage.PopulationCount, storage.MaxSoldierCount);
    }

    public void ButtonAutoAddSoldierOnClick()
    {
        autoAddSoldierDialog.SetContent(soldier.Id);
    }

    // The dialog's confirm: the server adds the count the dialog worked out, or refuses.
    public void ButtonAutoAddSoldierConfirmOnClick()
    {
        NetworkManager.AutoAddSoldier(autoAddSoldierDialog.CurrentSoldier.Id, autoAddSoldierDialog.CanAddSoldierCount, AutoAddSoldierFinish);
    }

    // The new counts go on the models, whose events update the army item and the dialog.
    void AutoAddSoldierFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("AutoAddSoldierFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            foreach (JsonObject r in (JsonArray)data["resources"])
            {
                GameSystem.Resources[(ResourceId)Convert.ToInt32(r["id"])].ResourceCount = Convert.ToInt32(r["count"]);
            }
            foreach (JsonObject w in (JsonArray)data["workers"])
            {
                GameSystem.Workers[(WorkerId)Convert.ToInt32(w["id"])].PopulationCount = Convert.ToInt32(w["count"]);
            }
            GameSystem.Soldiers[(SoldierId)Convert.ToInt32(data["soldierid"])].InvadeSoldierStorage.PopulationCount = Convert.ToInt32(data["count"]);
            // Runs after the counts are written, so the label reads the values the server sent.
            ShowCount();
            autoAddSoldierDialog.CloseButtonOnClick();
        }
        else
        {
            UISystem.ShowDialog(data["msg"].ToString());
        }
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (!visible && fromAttackCity)
        {
            UISystem.Instance.attackCityUI.ShowPageBottomArmyPageSendTroopsBar(true);
        }
    }
}
