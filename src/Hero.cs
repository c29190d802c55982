/*
 * Wraps a hero table row with player state: the owned flag, level and soul count, plus one
 * HeroSkill per listed skill, each locked according to the hero's current level. The Level setter
 * marks the hero-level activity dirty and raises Event_LevelChanged, while InitFromLogin sets the
 * fields directly and does neither. Gain raises Event_Gain only the first time it is called.
 */
using System;
using System.Collections.Generic;
using SLGSanGuo.DataClass;

// A hero of the table; IsGained once the player owns it.
public class Hero
{
    public event Action<Hero> Event_Gain;
    public event Action<Hero> Event_LevelChanged;

    public List<HeroSkill> heroSkillList = new List<HeroSkill>();
    public List<int> skillImpactedBuildingIdList;
    public int SoulCount;

    readonly HeroData data;
    /// <summary>
    /// Heroes the login reply does not list keep level 1.
    /// </summary>
    int level = 1;
    bool isGained;

    public Hero(HeroData data)
    {
        this.data = data;
        // A null building list becomes an empty one, so readers can iterate without null checks.
        skillImpactedBuildingIdList = data.BuildingList ?? new List<int>();
        if (data.SkillList != null)
        {
            foreach (int skillId in data.SkillList)
            {
                // Skill rows are fetched at construction, so the skill table must already be
                // loaded.
                heroSkillList.Add(new HeroSkill(this, DataManager.GetSkillData(skillId)));
            }
        }
    }

    public HeroId Id
    {
        get { return (HeroId)data.ID; }
    }

    public string NameText
    {
        get { return LocalizationTool.GetText(data.Name); }
    }

    public string SpriteNameText
    {
        get { return data.Image; }
    }

    public int Intelligence
    {
        get { return data.Intelligence; }
    }

    public bool IsGained
    {
        get { return isGained; }
    }

    public int Level
    {
        get { return level; }
        set
        {
            level = value;
            Activity.MarkDirty(ActivityId.HeroLevelUp);
            if (Event_LevelChanged != null)
            {
                Event_LevelChanged(this);
            }
        }
    }

    // False when the hero was already owned.
    public bool Gain()
    {
        if (isGained)
        {
            return false;
        }
        isGained = true;
        if (Event_Gain != null)
        {
            Event_Gain(this);
        }
        return true;
    }

    public void InitFromLogin(int heroLevel)
    {
        isGained = true;
        level = heroLevel;
    }
}

// A skill of a hero; locked until the hero reaches the skill's unlock level.
public class HeroSkill
{
    public SkillData skillData;
    readonly Hero owner;

    public HeroSkill(Hero owner, SkillData skillData)
    {
        this.owner = owner;
        this.skillData = skillData;
    }

    public bool IsLocked
    {
        // Recomputed on every read, so levelling the owner unlocks skills with no extra update;
        // level 4 against unlock level 5 stays locked.
        get { return owner.Level < skillData.UnlockLevel; }
    }
}
