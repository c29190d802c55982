/*
 * Keeps the claim state of every activity's entries and recomputes it from login data, the game's
 * data tables and the player's, city's and heroes' values. InitFromLogin reads the counters and
 * the entries already claimed, drops every activity's entries except the daily tasks', sets each
 * seeded dirty flag, then runs each refresh. The refreshes go through SetState, so a claimed entry
 * comes back Received. ActivityItem rows read the same ActivityStatus table to draw their buttons,
 * and the refreshes and CheckHasFinishedActivity can run again as values change.
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using SLGSanGuo.DataClass;

// One entry of an activity: a daily job's progress, or a reward row's state.
public class ActivityProgress
{
    public int jobId;
    /// <summary>
    /// Progress count and its goal; RefreshDailyTaskState compares them and a row prints them as
    /// num/total.
    /// </summary>
    public int num;
    public int total;
    public ActivityState state;
}

// The activities' state: per activity, entry id -> progress. Entries are Start until their condition
// holds, then Finish until claimed, then Received.
public static class Activity
{
    public const int CHI_BAO_ZI_ENTRY = 0;

    /// <summary>
    /// Inner tables are made on demand by Status; only the daily tasks' table survives a new login.
    /// </summary>
    public static Dictionary<ActivityId, Dictionary<int, ActivityProgress>> ActivityStatus = new Dictionary<ActivityId, Dictionary<int, ActivityProgress>>();
    /// <summary>
    /// Keyed by the activity's number rather than the enum; InitFromLogin sets every existing key
    /// to true but adds none.
    /// </summary>
    public static Dictionary<int, bool> DataDirty = new Dictionary<int, bool>();
    public static bool DailyTaskBoxRecv;
    public static int EatBaoZiState;
    public static int PurchaseMonthCardCount;
    public static int YBCut;

    // Entries claimed before this login, per activity.
    static Dictionary<ActivityId, HashSet<int>> received = new Dictionary<ActivityId, HashSet<int>>();

    public static void InitFromLogin(JsonObject act)
    {
        EatBaoZiState = Convert.ToInt32(act["eatBaoZi"]);
        DailyTaskBoxRecv = Convert.ToInt32(act["dailyBoxRecv"]) == 1;
        PurchaseMonthCardCount = Convert.ToInt32(act["purchaseMonthCardCount"]);
        YBCut = Convert.ToInt32(act["ybCut"]);
        received.Clear();
        // The received object maps an activity number, written as a decimal string, to an array of
        // entry ids: key 3 with [1, 2] marks entries 1 and 2 of activity 3 as claimed.
        foreach (KeyValuePair<string, object> pair in (JsonObject)act["received"])
        {
            HashSet<int> ids = new HashSet<int>();
            foreach (object id in (JsonArray)pair.Value)
            {
                ids.Add(Convert.ToInt32(id));
            }
            received[(ActivityId)int.Parse(pair.Key)] = ids;
        }
        // The keys are copied before removing; the daily tasks are kept because no refresh below
        // rebuilds them.
        foreach (ActivityId id in new List<ActivityId>(ActivityStatus.Keys))
        {
            if (id != ActivityId.DailyTask)
            {
                ActivityStatus.Remove(id);
            }
        }
        foreach (int id in new List<int>(DataDirty.Keys))
        {
            DataDirty[id] = true;
        }
        // Each refresh recreates its activity's entries from the data tables, and entries listed
        // in received return as Received.
        RefreshLoginRewardStatus();
        RefreshMonthCheckInStatus();
        RefreshCityLevelUpStatus();
        RefreshGrowFundStatus();
        RefreshHeroLevelUpStatus();
        RefreshOnlineRewardStatus();
        RefreshYBRewardStatus();
        RefreshMonthCardGroupPurchaseStatus();
        RefreshAPRewardStatus();
    }

    public static void SetDataDirty(int activityId, bool dirty)
    {
        DataDirty[activityId] = dirty;
    }

    // Only once ActivityUI has seeded the flags.
    public static void MarkDirty(ActivityId id)
    {
        if (DataDirty.ContainsKey((int)id))
        {
            DataDirty[(int)id] = true;
        }
    }

    static Dictionary<int, ActivityProgress> Status(ActivityId id)
    {
        if (!ActivityStatus.ContainsKey(id))
        {
            ActivityStatus.Add(id, new Dictionary<int, ActivityProgress>());
        }
        return ActivityStatus[id];
    }

    // A claimed entry stays Received.
    static void SetState(ActivityId id, int entry, bool conditionMet)
    {
        Dictionary<int, ActivityProgress> status = Status(id);
        ActivityProgress ap;
        if (!status.TryGetValue(entry, out ap))
        {
            ap = new ActivityProgress();
            status.Add(entry, ap);
        }
        // Received is sticky: an entry already Received, or listed as claimed at login, stays so
        // whatever the condition. Otherwise a day-3 login entry is Finish with LoginDays 5 and
        // Start with LoginDays 2.
        if (ap.state == ActivityState.Received || (received.ContainsKey(id) && received[id].Contains(entry)))
        {
            ap.state = ActivityState.Received;
        }
        else
        {
            ap.state = conditionMet ? ActivityState.Finish : ActivityState.Start;
        }
    }

    public static void RefreshLoginRewardStatus()
    {
        foreach (LoginRewardData d in DataManager.GetLoginRewardDatas().dict.Values)
        {
            SetState(ActivityId.LoginReward, d.Day, Player.LoginDays >= d.Day);
        }
    }

    // Days up to MonthCheckInDays are checked in; the next day can be checked in once a day.
    public static void RefreshMonthCheckInStatus()
    {
        foreach (MonthCheckInData d in DataManager.GetOneMonthCheckInDatas(Player.TodayMonthId).Values)
        {
            // With MonthCheckInDays 4 and no check-in today, day 5 is Finish and days 6 on are
            // Start. Days 1 to 4 are forced to Received below even if the login's list lacks them,
            // and after today's check-in day 5 stays Start.
            SetState(ActivityId.MonthCheckIn, d.Day, d.Day == Player.MonthCheckInDays + 1 && !Player.CheckedInToday);
            if (d.Day <= Player.MonthCheckInDays)
            {
                ActivityStatus[ActivityId.MonthCheckIn][d.Day].state = ActivityState.Received;
            }
        }
    }

    public static void RefreshCityLevelUpStatus()
    {
        foreach (CityLevelUpRewardData d in DataManager.GetCityLevelUpRewardDatas().dict.Values)
        {
            SetState(ActivityId.CityLevelUp, d.Level, City.Level >= d.Level);
        }
    }

    public static void RefreshGrowFundStatus()
    {
        foreach (GrowFundData d in DataManager.GetGrowFundDatas().dict.Values)
        {
            SetState(ActivityId.GrowFund, d.Level, Player.BoughtGrowFund && City.Level >= d.Level);
        }
    }

    public static void RefreshHeroLevelUpStatus()
    {
        // Top level among gained heroes only; with none gained it stays 0, so every row asking a
        // positive level is Start.
        int topLevel = 0;
        foreach (Hero hero in GameSystem.Heros.Values)
        {
            if (hero.IsGained && hero.Level > topLevel)
            {
                topLevel = hero.Level;
            }
        }
        foreach (HeroLevelRewardData d in DataManager.GetHeroLevelRewardDatas().dict.Values)
        {
            SetState(ActivityId.HeroLevelUp, d.ID, topLevel >= d.Level);
        }
    }

    public static void RefreshOnlineRewardStatus()
    {
        int online = Player.OnlineSeconds;
        foreach (OnlineRewardData d in DataManager.GetOnlineRewardDatas().dict.Values)
        {
            // Both sides are seconds; a row asking 600 becomes Finish once OnlineSeconds reaches
            // 600.
            SetState(ActivityId.OnlineReward, d.ID, online >= d.Time);
        }
    }

    public static void RefreshYBRewardStatus()
    {
        foreach (YBRewardData d in DataManager.GetYBRewardDatas().dict.Values)
        {
            SetState(ActivityId.YBReward, d.ID, YBCut >= d.NeedYB);
        }
    }

    public static void RefreshMonthCardGroupPurchaseStatus()
    {
        foreach (MonthCardGroupPurchaseData d in DataManager.GetMonthCardPurchaseDatas().dict.Values)
        {
            SetState(ActivityId.MonthCardGroupPurchase, d.ID, PurchaseMonthCardCount >= d.Count);
        }
    }

    // Eating buns: 1 = the window is open (Finish), 2 = eaten (Received), 0 = closed (Start).
    public static void RefreshAPRewardStatus()
    {
        Dictionary<int, ActivityProgress> status = Status(ActivityId.ChiBaoZi);
        // The entry is set here without SetState, so the received list is not consulted; any state
        // number other than 1 or 2 gives Start.
        if (!status.ContainsKey(CHI_BAO_ZI_ENTRY))
        {
            status.Add(CHI_BAO_ZI_ENTRY, new ActivityProgress());
        }
        status[CHI_BAO_ZI_ENTRY].state = EatBaoZiState == 1 ? ActivityState.Finish : EatBaoZiState == 2 ? ActivityState.Received : ActivityState.Start;
    }

    public static void RefreshAllDailyTaskState()
    {
        foreach (ActivityProgress ap in Status(ActivityId.DailyTask).Values)
        {
            RefreshDailyTaskState(ap);
        }
    }

    public static void RefreshDailyTaskState(ActivityProgress ap)
    {
        if (ap.state != ActivityState.Received)
        {
            // Received stays; otherwise 3 of 5 is Start and 5 of 5 Finish, and a total of 0 is
            // Finish at once.
            ap.state = ap.num >= ap.total ? ActivityState.Finish : ActivityState.Start;
        }
    }

    // The first activity with an entry to claim (None if none); each activity icon shows a dot when it has one.
    public static ActivityId CheckHasFinishedActivity()
    {
        ActivityId first = ActivityId.None;
        // Activities are scanned in enum value order, so the lowest-valued one with a Finish entry
        // is returned. The scan still goes on to set or clear every summary item's dot, clearing
        // it for activities with no entries.
        foreach (ActivityId id in Enum.GetValues(typeof(ActivityId)))
        {
            bool finished = false;
            if (ActivityStatus.ContainsKey(id))
            {
                foreach (ActivityProgress ap in ActivityStatus[id].Values)
                {
                    finished |= ap.state == ActivityState.Finish;
                }
            }
            if (finished && first == ActivityId.None)
            {
                first = id;
            }
            if (ActivityUI.instance != null && ActivityUI.instance.ActivitySummaryItemList.ContainsKey(id))
            {
                ActivityUI.instance.ActivitySummaryItemList[id].ShowDot(finished);
            }
        }
        return first;
    }
}
