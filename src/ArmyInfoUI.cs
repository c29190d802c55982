// Details of one troop, entered from its ArmyGroupItem.
public class ArmyInfoUI : BaseUI
{
    public UISprite soldierSprite;
    public UILabel soldierNameLabel;
    public UILabel soldierLevelLabel;
    public UILabel soldierCountLabel;
    public AutoAddSoldierDialog autoAddSoldierDialog;

    Soldier soldier;
    bool fromAttackCity;

    // enterFrom is 0 when entered from the attack-city page, whose send-troops bar comes back on close.
    public void EnterMeFromArmyGroupItem(ArmyGroupItem item, int enterFrom)
    {
        soldier = item.Soldier;
        fromAttackCity = enterFrom == 0;
        soldierSprite.spriteName = soldier.SpriteNameText;
        soldierSprite.MakePixelPerfect();
        soldierNameLabel.text = soldier.SimpleNameText;
        soldierLevelLabel.text = string.Format(LocalizationTool.GetText("level_"), soldier.DisplayLevel);
        soldierCountLabel.text = string.Format("{0}/{1}", item.SoldierStorage.PopulationCount, item.SoldierStorage.MaxSoldierCount);
        SetPageVisible(true);
    }

    public void ButtonAutoAddSoldierOnClick()
    {
        autoAddSoldierDialog.SetContent(soldier.Id);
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
