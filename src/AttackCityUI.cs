/*
 * Runs the army list in attack-city mode: UsedType 1 resets each item with the city-attack army,
 * and ordering starts an AttackCity battle.
 */
using UnityEngine;

// The army list in attack-city mode: the armies prepared for attacking a city.
public class AttackCityUI : ArmyGroupUI
{
    public GameObject sendTroopsBar;

    protected override int UsedType { get { return 1; } }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        // The mode flag is set before the base call, so it already holds while the page is pushed
        // or popped.
        GameSystem.AttackCityMode = visible;
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        ShowPageBottomArmyPageSendTroopsBar(visible);
    }

    public void ShowPageBottomArmyPageSendTroopsBar(bool show)
    {
        sendTroopsBar.SetActive(show);
    }

    public void CloseOnClick(GameObject sender)
    {
        SetPageVisible(false);
    }
}
