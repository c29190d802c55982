/*
 * Holds the loaded game and text tables and serves typed row lookups by id or level. SetGameDatas
 * also flags the recharge data as updated and asks IAPManager for store products. Most getters go
 * through Find, which returns null for a missing key or an unset dictionary; the getters at the
 * end return whole table objects instead.
 */
using System;
using System.Collections.Generic;
using SLGSanGuo.DataClass;

public static class DataManager
{
    public static Action Event_TextData_Loaded;
    public static bool textDataLoaded;
    public static GameDatas Datas;
    private static TextDatas textDatas;

    public static void SetTextDatas(TextDatas datas)
    {
        textDatas = datas;
    }

    public static void SetGameDatas(GameDatas datas)
    {
        Datas = datas;
        // Set each time tables are assigned, before the product request is made.
        Datas.Recharges.isDataUpdated = true;
        IAPManager.GetInstance().RequestProducts();
    }

    public static TextData GetTextData(string key)
    {
        // Text lookups made before SetTextDatas return null rather than throwing.
        return Find(textDatas == null ? null : textDatas.dict, key);
    }

    /// <summary>
    /// A null dictionary and an absent key both yield null, so callers test the result instead of
    /// catching KeyNotFoundException.
    /// </summary>
    private static V Find<K, V>(Dictionary<K, V> dict, K key) where V : class
    {
        V value;
        return dict != null && dict.TryGetValue(key, out value) ? value : null;
    }

    /// <summary>
    /// These getters dereference Datas and its table directly, so they need SetGameDatas to have
    /// run; only an unset dict inside a table gives null.
    /// </summary>
    public static BuildingData GetBuildingData(int id) { return Find(Datas.Buildings.dict, id); }
    public static CityLevelData GetCityLevelData(int level) { return Find(Datas.CityLevels.dict, level); }
    public static SoldierData GetSoldierData(int id) { return Find(Datas.Soldiers.dict, id); }
    public static ResourceData GetResourceData(int id) { return Find(Datas.Resources.dict, id); }
    public static HeroData GetHeroData(int id) { return Find(Datas.Heros.dict, id); }
    public static SkillData GetSkillData(int id) { return Find(Datas.Skills.dict, id); }
    public static PropData GetPropData(int id) { return Find(Datas.Props.dict, id); }
    public static VipData GetVipData(int level) { return Find(Datas.Vips.dict, level); }
    public static NewRechargeData GetNewRechargeData(int id) { return Find(Datas.Recharges.dict, id); }
    public static GiftData GetGiftData(int id) { return Find(Datas.Gifts.dict, id); }

    public static BuildingLevelData GetBuildingLevelData(int id, int level)
    {
        BuildingData data = GetBuildingData(id);
        // Takes the first entry in the building's level list whose Level matches; null when the
        // building or that level is absent.
        return data == null ? null : data.Levels.Find(l => l.Level == level);
    }

    public static NewRechargeDatas GetNewRechargeDatas()
    {
        // Unlike its neighbours, this getter tolerates Datas being unset.
        return Datas == null ? null : Datas.Recharges;
    }

    public static Dictionary<int, MonthCheckInData> GetOneMonthCheckInDatas(int monthId)
    {
        // Returns the inner dictionary for one month, or null when monthId has no entry.
        return Find(Datas.MonthCheckIns, monthId);
    }

    public static ActivityIndexDatas GetActivityIndexDatas() { return Datas.ActivityIndex; }
    public static LoginRewardDatas GetLoginRewardDatas() { return Datas.LoginRewards; }
    public static DailyJobDatas GetDailyJobDatas() { return Datas.DailyJobs; }
    public static OnlineRewardDatas GetOnlineRewardDatas() { return Datas.OnlineRewards; }
    public static GrowFundDatas GetGrowFundDatas() { return Datas.GrowFunds; }
    public static MonthCardGroupPurchaseDatas GetMonthCardPurchaseDatas() { return Datas.MonthCardGroupPurchases; }
    public static CityLevelUpRewardDatas GetCityLevelUpRewardDatas() { return Datas.CityLevelUpRewards; }
    public static HeroLevelRewardDatas GetHeroLevelRewardDatas() { return Datas.HeroLevelRewards; }
    public static YBRewardDatas GetYBRewardDatas() { return Datas.YBRewards; }
}
