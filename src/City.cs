/*
 * Holds the city level in static state shared across the game. Raising Level through the setter
 * notifies every soldier, refreshes and marks dirty the city-level-up and grow-fund activities,
 * and raises Event_LevelUp. Lowering or repeating a level only stores it, and InitFromLogin stores
 * it without any of this.
 */
using System;
using SLGSanGuo.DataClass;

// The player's home city; its level drives the soldier and hero limits.
public class City
{
    static int level = 1;

    // Raised with the new level when the city levels up (shown by CityLevelUpUI).
    public static event Action<int> Event_LevelUp;

    public static int Level
    {
        get { return level; }
        set
        {
            int old = level;
            level = value;
            if (value > old)
            {
                foreach (Soldier soldier in GameSystem.Soldiers.Values)
                {
                    soldier.CityLevelChanged();
                }
                Activity.RefreshCityLevelUpStatus();
                Activity.RefreshGrowFundStatus();
                Activity.MarkDirty(ActivityId.CityLevelUp);
                Activity.MarkDirty(ActivityId.GrowFund);
                if (Event_LevelUp != null)
                {
                    Event_LevelUp(value);
                }
            }
        }
    }

    public static void InitFromLogin(int cityLevel)
    {
        level = cityLevel;
    }

    public static CityLevelData LevelData
    {
        get { return DataManager.GetCityLevelData(level); }
    }

    public static string GetCityLevelNameText(int cityLevel)
    {
        CityLevelData data = DataManager.GetCityLevelData(cityLevel);
        // An unknown level gives an empty name instead of failing.
        return data == null ? string.Empty : LocalizationTool.GetText(data.Name);
    }
}
