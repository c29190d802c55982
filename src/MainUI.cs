// The menu bar under every page; the city view is shown with it.
public class MainUI : BaseUI
{
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            UISystem.Instance.cityUI.SetPageVisible(true);
        }
    }

    // Closes every page above the menu bar (each may refuse) and shows the city again.
    public void ButtonCityOnClick()
    {
        if (UISystem.PopPage(1))
        {
            UISystem.Instance.cityUI.SetPageVisible(true);
        }
    }

    public void ButtonBuildingOnClick()
    {
        UISystem.Instance.buildingUI.SetPageVisible(true);
    }

    public void ButtonHeroOnClick()
    {
        UISystem.Instance.heroUI.SetPageVisible(true);
    }

    public void ButtonWorkshopOnClick()
    {
        UISystem.Instance.workshopUI.SetPageVisible(true);
    }

    public void ButtonArmyOnClick()
    {
        UISystem.Instance.armyGroupUI.SetPageVisible(true);
    }

    public void ButtonAttackCityOnClick()
    {
        UISystem.Instance.attackCityUI.SetPageVisible(true);
    }
}
