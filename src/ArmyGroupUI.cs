using System.Collections.Generic;
using UnityEngine;

// Lists one ArmyGroupItem per soldier type; tapping an item's token picks it for the next battle.
public class ArmyGroupUI : BaseUI
{
    public UIGrid grid;
    protected List<ArmyGroupItem> armyGroupItems = new List<ArmyGroupItem>();

    // 0: the invade (defence) army of each soldier, 1: the army prepared for attacking a city.
    protected virtual int UsedType { get { return 0; } }

    public override void Init()
    {
        GameObject prefab = Resources.Load("Prefab/ArmyGroupItem") as GameObject;
        foreach (Soldier soldier in GameSystem.Soldiers.Values)
        {
            ArmyGroupItem item = NGUITools.AddChild(grid.gameObject, prefab).GetComponent<ArmyGroupItem>();
            // The prefab's figures are drawn from the person-animation atlas.
            foreach (UISprite figure in item.soldierImageSprites)
            {
                figure.atlas = UISystem.staticAtlasDict[StaticAtlasEnum.PersonAnimation];
            }
            item.Reset(soldier, UsedType);
            armyGroupItems.Add(item);
        }
        grid.Reposition();
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            RefreshArmyBattlePos();
        }
    }

    // Shows each picked army's battle position on its token.
    public void RefreshArmyBattlePos()
    {
        foreach (ArmyGroupItem item in armyGroupItems)
        {
            int pos;
            GameSystem.NewPkSoldiers.TryGetValue(item.Soldier.Id, out pos);
            item.NumLabel = pos.ToString();
        }
    }

    // The order dialog is up while any army is picked.
    public void UpdateSaveDialogStateForPkArmys()
    {
        if (GameSystem.NewPkSoldiers.Count > 0)
        {
            UISystem.ShowSaveDialog(OrderConfirm);
        }
        else
        {
            UISystem.CloseSaveDialog();
        }
    }

    // Ordering takes the picked armies to the pre-battle page; cancelling drops every pick.
    void OrderConfirm(bool order)
    {
        if (order)
        {
            UISystem.Instance.preBattleUI.BattleType = UsedType == 0 ? BattleType.Invade : BattleType.AttackCity;
            UISystem.Instance.preBattleUI.SetPageVisible(true);
            return;
        }
        foreach (ArmyGroupItem item in armyGroupItems)
        {
            if (item.SoldierStorage.IsSelected)
            {
                item.ClearSelectState();
            }
        }
        GameSystem.NewPkSoldiers.Clear();
        GameSystem.ArmyBattlePos = 0;
    }
}
