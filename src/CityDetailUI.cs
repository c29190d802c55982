/// <summary>
/// Refreshes the city level name each time the page opens; the next-level button either reports the
/// maximum level or opens the level-up content for the level after the current one.
/// </summary>
public class CityDetailUI : BaseUI
{
    public UILabel cityLevelLabel;

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            cityLevelLabel.text = City.GetCityLevelNameText(City.Level);
        }
    }

    // Previews what the next city level unlocks.
    public void ButtonNextLevelOnClick()
    {
        int nextLevel = City.Level + 1;
        // A missing table row for Level + 1 marks the cap; with rows up to 10, level 10 gets the
        // dialog.
        if (DataManager.GetCityLevelData(nextLevel) == null)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("city_level_max"));
            return;
        }
        UISystem.Instance.cityLevelUpUI.ShowCityLevelUpContent(nextLevel, true);
    }
}
