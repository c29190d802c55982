/*
 * Defines the types the game data is loaded into: text rows keyed by string, a GameDatas asset
 * holding every table, and per-table wrappers whose rows sit in a dictionary keyed by int id or
 * level. The reward lists share one nested-pair shape, and resources, workers and props share the
 * NamedData base. DataManager reads these through its lookups, and GameSystem builds one model
 * object per row of the building, hero, soldier, resource, worker and prop tables.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
    public class TextData
    {
        public string text;
    }

    public class TextDatas : ScriptableObject
    {
        /// <summary>
        /// Keyed by the string passed to DataManager.GetTextData.
        /// </summary>
        public Dictionary<string, TextData> dict;
    }

    // Every table of the packed GameDatas bundle.
    public class GameDatas : ScriptableObject
    {
        public BuildingDatas Buildings;
        public CityLevelDatas CityLevels;
        public SoldierDatas Soldiers;
        public ResourceDatas Resources;
        public HeroDatas Heros;
        public SkillDatas Skills;
        public WorkerDatas Workers;
        public PropDatas Props;
        public VipDatas Vips;
        public NewRechargeDatas Recharges;
        public GiftDatas Gifts;
        public ActivityIndexDatas ActivityIndex;
        public LoginRewardDatas LoginRewards;
        /// <summary>
        /// Unlike the other tables this is a bare two-level dictionary: the outer key is the month
        /// id given to GetOneMonthCheckInDatas, and the inner dictionary holds that month's rows.
        /// </summary>
        public Dictionary<int, Dictionary<int, MonthCheckInData>> MonthCheckIns;
        public DailyJobDatas DailyJobs;
        public OnlineRewardDatas OnlineRewards;
        public GrowFundDatas GrowFunds;
        public MonthCardGroupPurchaseDatas MonthCardGroupPurchases;
        public CityLevelUpRewardDatas CityLevelUpRewards;
        public HeroLevelRewardDatas HeroLevelRewards;
        public YBRewardDatas YBRewards;
    }

    public class BuildingData
    {
        public int ID;
        public string Name;
        public string Desc;
        public string Image;
        public int Type;
        /// <summary>
        /// DataManager.GetBuildingLevelData picks the entry whose Level matches.
        /// </summary>
        public List<BuildingLevelData> Levels;
    }

    public class BuildingLevelData
    {
        public int Level;
        /// <summary>
        /// When Effect equals ConstString.HOUSE_CONTAINER, GameSystem adds EffectValue to the
        /// population limit; other effects are skipped there.
        /// </summary>
        public string Effect;
        public float EffectValue;
    }

    public class CityLevelData
    {
        public int Level;
        public string Name;
        public int DeployLimit;
        public int SoldierLimit;
        public int SubcityLimit;
        public int[] UnlockBuildingArray;
        public int[] UnlockSoldierArray;
    }

    public class SoldierData
    {
        public int ID;
        public string Name;
        public string SimpleName;
        public string Desc;
        public string Image;
        public int ArmyType;
        public List<int> ResourceList;
        public int Speed;
        public int Attack;
        public int Defence;
        public int HP;
        public int AttackGrow;
        public int DefenceGrow;
        public int HPGrow;
        public int HeroMaxCount;
    }

    // The row fields that resources, workers and props share.
    public class NamedData
    {
        public int ID;
        public string Name;
        public string Desc;
        public string Image;
    }

    public class ResourceData : NamedData
    {
        /// <summary>
        /// Inputs for one unit: CondiEquipmentProducer reads d1 as a ResourceId number and d2 as
        /// the amount needed per unit.
        /// </summary>
        public List<Pair<int, int>> ConsumeResourceList;
    }

    public class HeroData
    {
        public int ID;
        public string Name;
        public string Image;
        public int Intelligence;
        /// <summary>
        /// Each id becomes a HeroSkill when Hero is constructed, fetched through
        /// DataManager.GetSkillData.
        /// </summary>
        public List<int> SkillList;
        /// <summary>
        /// Hero stores this as skillImpactedBuildingIdList, substituting an empty list when it is
        /// null.
        /// </summary>
        public List<int> BuildingList;
    }

    public class SkillData
    {
        public int ID;
        public string Name;
        /// <summary>
        /// Effect code 25 in either slot makes GameSystem.TotalPopulationLimit add the matching
        /// EffectValue while the skill is unlocked.
        /// </summary>
        public int Effect1;
        public float EffectValue1;
        public int Effect2;
        public float EffectValue2;
        /// <summary>
        /// HeroSkill.IsLocked holds while the owning hero's level is below this.
        /// </summary>
        public int UnlockLevel;
    }

    public class WorkerData : NamedData
    {
    }

    public class PropData : NamedData
    {
    }

    public class VipData
    {
        public int Level;
        public int SubPlus;
        public int ApPlus;
        public int PeoplePlus;
    }

    public class NewRechargeDatas
    {
        /// <summary>
        /// DataManager.SetGameDatas sets this to true each time game tables are assigned.
        /// </summary>
        public bool isDataUpdated;
        public Dictionary<int, NewRechargeData> dict;
    }

    public class GiftData
    {
        public int ID;
        /// <summary>
        /// Shares the reward shape used by all the reward rows here: an outer int paired with an
        /// inner pair of ints.
        /// </summary>
        public List<Pair<int, Pair<int, int>>> RewardList;
    }

    public class ActivityIndexDatas
    {
        public List<ActivityIndexData> list;
    }

    public class ActivityIndexData
    {
        public int ID;
        public int Status;
    }

    public class LoginRewardData
    {
        public int Day;
        public List<Pair<int, Pair<int, int>>> RewardList;
    }

    public class MonthCheckInData
    {
        public int Day;
        public List<Pair<int, Pair<int, int>>> RewardList;
    }

    public class DailyJobData
    {
        public int JobId;
        public string Name;
        public int Total;
        public List<Pair<int, Pair<int, int>>> RewardList;
    }

    public class OnlineRewardData
    {
        public int ID;
        public int Time;
        public List<Pair<int, Pair<int, int>>> RewardList;
    }

    public class GrowFundData
    {
        public int Level;
        public List<Pair<int, Pair<int, int>>> RewardList;
    }

    public class MonthCardGroupPurchaseData
    {
        public int ID;
        public int Count;
        public List<Pair<int, Pair<int, int>>> RewardList;
    }

    public class CityLevelUpRewardData
    {
        public int Level;
        public List<Pair<int, Pair<int, int>>> RewardList;
    }

    public class HeroLevelRewardData
    {
        public int ID;
        public int Level;
        public List<Pair<int, Pair<int, int>>> RewardList;
    }

    public class YBRewardData
    {
        public int ID;
        public int NeedYB;
        public List<Pair<int, Pair<int, int>>> RewardList;
    }

    /// <summary>
    /// Each wrapper keeps its rows in dict, keyed by int; DataManager.Find returns null while dict
    /// is unset.
    /// </summary>
    public class BuildingDatas { public Dictionary<int, BuildingData> dict; }
    public class CityLevelDatas { public Dictionary<int, CityLevelData> dict; }
    public class SoldierDatas { public Dictionary<int, SoldierData> dict; }
    public class ResourceDatas { public Dictionary<int, ResourceData> dict; }
    public class HeroDatas { public Dictionary<int, HeroData> dict; }
    public class SkillDatas { public Dictionary<int, SkillData> dict; }
    public class WorkerDatas { public Dictionary<int, WorkerData> dict; }
    public class PropDatas { public Dictionary<int, PropData> dict; }
    public class VipDatas { public Dictionary<int, VipData> dict; }
    public class GiftDatas { public Dictionary<int, GiftData> dict; }
    public class LoginRewardDatas { public Dictionary<int, LoginRewardData> dict; }
    public class DailyJobDatas { public Dictionary<int, DailyJobData> dict; }
    public class OnlineRewardDatas { public Dictionary<int, OnlineRewardData> dict; }
    public class GrowFundDatas { public Dictionary<int, GrowFundData> dict; }
    public class MonthCardGroupPurchaseDatas { public Dictionary<int, MonthCardGroupPurchaseData> dict; }
    public class CityLevelUpRewardDatas { public Dictionary<int, CityLevelUpRewardData> dict; }
    public class HeroLevelRewardDatas { public Dictionary<int, HeroLevelRewardData> dict; }
    public class YBRewardDatas { public Dictionary<int, YBRewardData> dict; }
}

/// <summary>
/// Sits outside the namespace; DataManager.GetNewRechargeData looks rows up by ID.
/// </summary>
public class NewRechargeData
{
    public int ID;
    public string Name;
    public int Price;
    public string PriceName;
    public string ProductId;
    public int Gifts;
    public int DailyGiftID;
}
