/*
 * Models one soldier type and its two troop stores. Soldier keeps the soldier and equipment
 * levels, derives stats from its table row, and reads troop and hero caps from City.LevelData.
 * Each BaseSoldierStorage holds a troop count, heroes and a selection flag and raises events on
 * change. A count change in InvadeSoldierStorage also reaches the soldier's population event. Caps
 * are read live, so CityLevelChanged only notifies listeners.
 */
using System;
using System.Collections.Generic;
using SLGSanGuo.DataClass;

// One soldier type of the player: its level and its two armies (defending, and prepared to attack a city).
public class Soldier
{
    public event Action Event_Level_Changed;
    public event Action Event_ELevel_Changed;
    public event Action Event_MaxSoldierCount_Changed;
    public event Action Event_HeroMaxCount_Changed;
    public event Action Event_PopulationCountChanged_NoParameter;

    readonly SoldierData data;
    readonly BaseSoldierStorage invadeStorage;
    readonly BaseSoldierStorage attackCityStorage;
    /// <summary>
    /// Levels start at 1, so the stat formulas add no growth before InitFromLogin sets them.
    /// </summary>
    int level = 1;
    int eLevel;

    public Soldier(SoldierData data)
    {
        this.data = data;
        invadeStorage = new BaseSoldierStorage(this);
        attackCityStorage = new BaseSoldierStorage(this);
    }

    public SoldierId Id
    {
        get { return (SoldierId)data.ID; }
    }

    public SoldierData SoldierData
    {
        get { return data; }
    }

    public BaseSoldierStorage InvadeSoldierStorage
    {
        get { return invadeStorage; }
    }

    public BaseSoldierStorage AttackCityPreparedSoldierStorage
    {
        get { return attackCityStorage; }
    }

    public int Level
    {
        get { return level; }
        set
        {
            level = value;
            Raise(Event_Level_Changed);
        }
    }

    // Equipment level, raised in the academy.
    public int ELevel
    {
        get { return eLevel; }
        set
        {
            eLevel = value;
            Raise(Event_ELevel_Changed);
        }
    }

    public int DisplayLevel
    {
        // Stat growth uses soldier level plus equipment level, so level 3 with ELevel 2 counts as
        // 5.
        get { return level + eLevel; }
    }

    public int PopulationCount
    {
        // Only the InvadeSoldierStorage count is reported, and troops in the attack-city store are
        // left out.
        get { return invadeStorage.PopulationCount; }
    }

    public int MaxSoldierCount
    {
        get { return City.LevelData.SoldierLimit; }
    }

    public int HeroMaxCount
    {
        // Takes the smaller of the type's own hero cap and the city's deploy limit, so caps 3 and
        // 2 give 2.
        get { return Math.Min(data.HeroMaxCount, City.LevelData.DeployLimit); }
    }

    public int FinalHP
    {
        // Base HP plus one HPGrow per level above 1. HP 100, HPGrow 10 and DisplayLevel 5 give
        // 140. Attack and defence follow the same rule.
        get { return data.HP + data.HPGrow * (DisplayLevel - 1); }
    }

    public int FinalAttack
    {
        get { return data.Attack + data.AttackGrow * (DisplayLevel - 1); }
    }

    public int FinalDefence
    {
        get { return data.Defence + data.DefenceGrow * (DisplayLevel - 1); }
    }

    public string SimpleNameText
    {
        get { return LocalizationTool.GetText(data.SimpleName); }
    }

    public string DescriptionText
    {
        get { return LocalizationTool.GetText(data.Desc); }
    }

    public string SpriteNameText
    {
        get { return data.Image; }
    }

    /// <summary>
    /// Sets both fields directly, so no level events fire while login data loads.
    /// </summary>
    public void InitFromLogin(int soldierLevel, int equipmentLevel)
    {
        level = soldierLevel;
        eLevel = equipmentLevel;
    }

    // The city level sets both army limits.
    public void CityLevelChanged()
    {
        // Only raises events. The limits themselves are read from City.LevelData whenever they are
        // next asked for.
        Raise(Event_MaxSoldierCount_Changed);
        Raise(Event_HeroMaxCount_Changed);
    }

    public void PopulationChanged()
    {
        Raise(Event_PopulationCountChanged_NoParameter);
    }

    static void Raise(Action e)
    {
        if (e != null)
        {
            e();
        }
    }
}

// One army of a soldier type: how many troops, which heroes lead it, and whether it is picked for battle.
public class BaseSoldierStorage
{
    public event Action Event_IsSelected_Changed;
    public event Action Event_PopulationCountChanged;
    public event Action<Hero> Event_Heros_Changed;

    readonly Soldier soldier;
    /// <summary>
    /// Heros hands out this list itself, so changes made through it skip AddHero's cap and event.
    /// </summary>
    readonly List<Hero> heros = new List<Hero>();
    int populationCount;
    bool isSelected;

    public BaseSoldierStorage(Soldier soldier)
    {
        this.soldier = soldier;
    }

    public List<Hero> Heros
    {
        get { return heros; }
    }

    public int MaxSoldierCount
    {
        get { return soldier.MaxSoldierCount; }
    }

    public int PopulationCount
    {
        get { return populationCount; }
        set
        {
            populationCount = value;
            if (Event_PopulationCountChanged != null)
            {
                Event_PopulationCountChanged();
            }
            // A reference check means only the soldier's InvadeSoldierStorage forwards to
            // PopulationChanged, so population listeners ignore the attack-city store.
            if (this == soldier.InvadeSoldierStorage)
            {
                soldier.PopulationChanged();
            }
        }
    }

    public bool IsSelected
    {
        get { return isSelected; }
        set
        {
            isSelected = value;
            if (Event_IsSelected_Changed != null)
            {
                Event_IsSelected_Changed();
            }
        }
    }

    // Up to the soldier's HeroMaxCount heroes; false when full.
    public bool AddHero(Hero hero)
    {
        // HeroMaxCount is read on each call rather than stored, so the cap follows the current
        // city deploy limit.
        if (heros.Count >= soldier.HeroMaxCount)
        {
            return false;
        }
        heros.Add(hero);
        if (Event_Heros_Changed != null)
        {
            Event_Heros_Changed(hero);
        }
        return true;
    }
}
