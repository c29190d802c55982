/*
 * Holds one building's level, its build timer and the heroes assigned to it, reading names and
 * per-level data from the static BuildingData. StartBuild records an end time counted from now,
 * and BuildingRemainingTime counts down to 0 from it. Setting Level ends the build and raises the
 * level and production events, while InitFromLogin sets the level without any event.
 */
using System;
using System.Collections.Generic;
using SLGSanGuo.DataClass;

// One building of the city, with the heroes stationed in it.
public class Building
{
    public event Action<Building> Event_BuildStart;
    public event Action<Building> Event_LevelChanged;
    public event Action<Hero> Event_Heros_Changed;
    public event Action Event_ProduceImpact_Changed;

    readonly BuildingData data;
    readonly List<Hero> heros = new List<Hero>();
    int level;
    BuildState buildState;
    DateTime buildEnd;

    public Building(BuildingData data)
    {
        this.data = data;
        // Starts at the first listed level, so an empty data.Levels throws here.
        level = data.Levels[0].Level;
    }

    public BuildingId Id
    {
        get { return (BuildingId)data.ID; }
    }

    public BuildingData BuildingData
    {
        get { return data; }
    }

    public BuildingLevelData BuildingLevelData
    {
        get { return DataManager.GetBuildingLevelData(data.ID, level); }
    }

    public string NameText
    {
        get { return LocalizationTool.GetText(data.Name); }
    }

    public string DescriptionText
    {
        get { return LocalizationTool.GetText(data.Desc); }
    }

    public List<Hero> Heros
    {
        get { return heros; }
    }

    // A new level ends any building or upgrade in progress.
    public int Level
    {
        get { return level; }
        set
        {
            level = value;
            buildState = BuildState.Normal;
            if (Event_LevelChanged != null)
            {
                Event_LevelChanged(this);
            }
            if (Event_ProduceImpact_Changed != null)
            {
                Event_ProduceImpact_Changed();
            }
        }
    }

    public void InitFromLogin(int buildingLevel)
    {
        level = buildingLevel;
    }

    public BuildState BuildState
    {
        get { return buildState; }
    }

    public float BuildingRemainingTime
    {
        // Counts against the local clock: 90 seconds after StartBuild(100) it returns 10, and once
        // past the end it stays at 0.
        get { return buildState == BuildState.Normal ? 0f : (float)Math.Max(0, (buildEnd - DateTime.Now).TotalSeconds); }
    }

    // Starts building (level 0) or upgrading, ending after the given seconds.
    public void StartBuild(float remainingSeconds)
    {
        // A building still at level 0 is being built; any higher level is being upgraded.
        buildState = level == 0 ? BuildState.Building : BuildState.Upgrade;
        buildEnd = DateTime.Now.AddSeconds(remainingSeconds);
        if (Event_BuildStart != null)
        {
            Event_BuildStart(this);
        }
    }

    public void AddHero(Hero hero)
    {
        heros.Add(hero);
        if (Event_Heros_Changed != null)
        {
            Event_Heros_Changed(hero);
        }
        if (Event_ProduceImpact_Changed != null)
        {
            Event_ProduceImpact_Changed();
        }
    }
}
