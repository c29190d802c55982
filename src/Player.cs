/*
 * Keeps the signed-in player's state in static fields that InitFromLogin fills from the login
 * reply. Property setters raise change events on the Instance object. Stamina is stored as a value
 * plus the time it was set, and APFloat adds what has recovered since, up to a limit that depends
 * on the VIP level. Server times become local DateTimes at login, and each login creates a new
 * Instance.
 */
using System;
using System.Collections.Generic;
using SimpleJson;

// The signed-in player: static values from the login reply; Instance carries the change events.
public class Player
{
    /// <summary>
    /// Created at load, so the setters can raise events even before the first login.
    /// </summary>
    static Player instance = new Player();
    public static Player Instance
    {
        get { return instance; }
    }

    public event Action Event_APChanged;
    public event Action Event_APLimitChanged;
    public event Action<int> Event_YuanBaoConsumed;
    public event Action Event_MonthCardDaysChanged;
    public event Action Event_SuperMonthCardDaysChanged;
    public event Action Event_UpperChanged;
    public event Action Event_VipLevelChanged;

    static long uid;
    static string playerName;
    static int vip;
    static int yuanBao;
    /// <summary>
    /// Stamina as of apStamp; the current value is APFloat, which adds recovery on top.
    /// </summary>
    static float apFloat;
    static DateTime apStamp = DateTime.Now;
    static int monthCardDays;
    static int superMonthCardDays;
    static int monthCheckInDays;
    static int upperId;
    static int preUpperId;
    static string preUpperName;
    static DateTime outPkTime;
    static DateTime loginTime;
    /// <summary>
    /// Online seconds reported at login; OnlineSeconds adds the local time passed since loginTime.
    /// </summary>
    static int onlineSecondsAtLogin;

    public static bool MonthCardRecv;
    public static bool SuperMonthCardRecv;
    static bool boughtGrowFund;
    public static bool CheckedInToday;
    public static int TodayMonthId;
    public static int LoginDays;
    /// <summary>
    /// Maps a recharge id to whether its gift has been received.
    /// </summary>
    public static Dictionary<int, bool> PayGiftIds = new Dictionary<int, bool>();

    // Buying the fund makes the levels already reached claimable.
    public static bool BoughtGrowFund
    {
        get { return boughtGrowFund; }
        set
        {
            boughtGrowFund = value;
            // Runs on every set, even when the value is unchanged.
            Activity.RefreshGrowFundStatus();
        }
    }

    public static long UID
    {
        get { return uid; }
    }

    public static string PlayerName
    {
        get { return playerName; }
        set { playerName = value; }
    }

    public static int Vip
    {
        get { return vip; }
        set
        {
            if (vip != value)
            {
                // Takes the stamina recovered under the old limit as the new base before vip
                // changes, so later recovery is capped by the new limit.
                apFloat = APFloat;
                apStamp = DateTime.Now;
                vip = value;
                Raise(instance.Event_VipLevelChanged);
                Raise(instance.Event_APLimitChanged);
            }
        }
    }

    // Setting a lower balance counts as spending: Event_YuanBaoConsumed gets the amount spent.
    public static int YuanBao
    {
        get { return yuanBao; }
        set
        {
            // For example, going from 100 to 70 reports 30; a rise or an equal value reports
            // nothing.
            int consumed = yuanBao - value;
            yuanBao = value;
            if (consumed > 0 && instance.Event_YuanBaoConsumed != null)
            {
                instance.Event_YuanBaoConsumed(consumed);
            }
        }
    }

    public static int APLimit
    {
        get { return Constant.AP_MAX + DataManager.GetVipData(vip).ApPlus; }
    }

    // Below the limit, stamina comes back one point every AP_RECOVER_INTERVAL seconds.
    public static float APFloat
    {
        get
        {
            // A stored value at or above the limit is returned as it is; it is neither cut down to
            // the limit nor increased.
            if (apFloat >= APLimit)
            {
                return apFloat;
            }
            // For example, if AP_RECOVER_INTERVAL were 300, a base of 50 stamped 900 seconds ago
            // reads 53, or the limit if that is lower.
            float recovered = (float)(DateTime.Now - apStamp).TotalSeconds / Constant.AP_RECOVER_INTERVAL;
            return Math.Min(APLimit, apFloat + recovered);
        }
        set
        {
            // before holds whole points, so the event fires only when the integer AP changes: 5.2
            // to 5.9 raises nothing, while 5.9 to 6.1 raises the event.
            int before = AP;
            apFloat = value;
            // Recovery counts again from now, on top of the new value.
            apStamp = DateTime.Now;
            if (AP != before)
            {
                Raise(instance.Event_APChanged);
            }
        }
    }

    public static int AP
    {
        get { return (int)APFloat; }
    }

    public static int MonthCardDays
    {
        get { return monthCardDays; }
        set
        {
            monthCardDays = value;
            // Raised on every set, even when the value is the same.
            Raise(instance.Event_MonthCardDaysChanged);
        }
    }

    public static int SuperMonthCardDays
    {
        get { return superMonthCardDays; }
        set
        {
            superMonthCardDays = value;
            Raise(instance.Event_SuperMonthCardDaysChanged);
        }
    }

    // Raised by one on a successful check-in, which is today's.
    public static int MonthCheckInDays
    {
        get { return monthCheckInDays; }
        set
        {
            // Only a rise marks today as checked in; an equal or lower count leaves CheckedInToday
            // as it was.
            if (value > monthCheckInDays)
            {
                CheckedInToday = true;
            }
            monthCheckInDays = value;
        }
    }

    public static int OnlineSeconds
    {
        // For example, 3600 at login plus 120 seconds since gives 3720.
        get { return onlineSecondsAtLogin + (int)(DateTime.Now - loginTime).TotalSeconds; }
    }

    public static int UpperId
    {
        get { return upperId; }
    }

    public static int PreUpperId
    {
        get { return preUpperId; }
    }

    public static string PreUpperPlayerNameText
    {
        get { return preUpperName; }
    }

    // A new overlord (upper); the old one is kept for the "left the upper" tip.
    public static void SetUpper(int id, string previousUpperName)
    {
        // The old upperId becomes preUpperId, but the previous name is the one passed in, not
        // looked up.
        preUpperId = upperId;
        upperId = id;
        preUpperName = previousUpperName;
        Raise(instance.Event_UpperChanged);
    }

    public static TimeSpan GetLeftOutPKTime()
    {
        TimeSpan left = outPkTime - DateTime.Now;
        // An end time that has already passed reads as zero.
        return left > TimeSpan.Zero ? left : TimeSpan.Zero;
    }

    // Gift bags are the recharges that carry a gift, other than the two month cards.
    public static bool IsGiftBagRechargeId(int id)
    {
        if (id == Constant.MONTH_CARD_RECHARGE_ID || id == Constant.MONTH_CARD_RECHARGE_ID2)
        {
            return false;
        }
        NewRechargeData data = DataManager.GetNewRechargeData(id);
        // Ids with no recharge row, or with no gifts, are not gift bags.
        return data != null && data.Gifts != 0;
    }

    // The server adds the share reward; its reply sets the balance.
    public static void GainShareWXReward()
    {
        NetworkManager.ShareWXReward(GainShareWXRewardFinish);
    }

    static void GainShareWXRewardFinish(JsonObject data)
    {
        if (NetworkManager.CODE_OK != Convert.ToInt32(data["code"]))
        {
            UISystem.ShowDialog(data["msg"].ToString());
            return;
        }
        // yuanbao is the new total; if it is lower than before, the setter reports the difference
        // as spent.
        YuanBao = Convert.ToInt32(data["yuanbao"]);
        UISystem.ShowDialog(string.Format(LocalizationTool.GetText("share_wx_reward"), data["reward"]));
    }

    /// <summary>
    /// now is the server's time in seconds, in the same unit as outPkTime; for example, outPkTime
    /// 1000 with now 400 sets outPkTime 600 seconds after the local clock.
    /// </summary>
    public static void InitFromLogin(JsonObject p, long now)
    {
        // A login starts without listeners: the pages subscribe again in UISystem.Init.
        instance = new Player();
        // Fields are written directly, so the login values raise no change events, except
        // BoughtGrowFund, whose setter also refreshes the fund status.
        uid = Convert.ToInt64(p["uid"]);
        playerName = Convert.ToString(p["name"]);
        vip = Convert.ToInt32(p["vip"]);
        yuanBao = Convert.ToInt32(p["yuanbao"]);
        apFloat = Convert.ToSingle(p["ap"]);
        apStamp = DateTime.Now;
        upperId = Convert.ToInt32(p["upperId"]);
        preUpperId = Convert.ToInt32(p["preUpperId"]);
        preUpperName = Convert.ToString(p["preUpperName"]);
        monthCardDays = Convert.ToInt32(p["monthCardDays"]);
        MonthCardRecv = Convert.ToInt32(p["monthCardRecv"]) == 1;
        superMonthCardDays = Convert.ToInt32(p["superMonthCardDays"]);
        SuperMonthCardRecv = Convert.ToInt32(p["superMonthCardRecv"]) == 1;
        monthCheckInDays = Convert.ToInt32(p["monthCheckInDays"]);
        CheckedInToday = Convert.ToInt32(p["checkedInToday"]) == 1;
        TodayMonthId = Convert.ToInt32(p["todayMonthId"]);
        LoginDays = Convert.ToInt32(p["loginDays"]);
        onlineSecondsAtLogin = Convert.ToInt32(p["onlineSeconds"]);
        loginTime = DateTime.Now;
        BoughtGrowFund = Convert.ToInt32(p["boughtGrowFund"]) == 1;
        // Server times become local times through the server's "now".
        outPkTime = DateTime.Now.AddSeconds(Convert.ToInt64(p["outPkTime"]) - now);
        // Cleared first so entries from an earlier login do not remain; a recv of 1 marks the gift
        // as received.
        PayGiftIds.Clear();
        foreach (JsonObject gift in (JsonArray)p["payGiftIds"])
        {
            PayGiftIds[Convert.ToInt32(gift["id"])] = Convert.ToInt32(gift["recv"]) == 1;
        }
    }

    static void Raise(Action e)
    {
        // An event with no subscribers is null, hence the check.
        if (e != null)
        {
            e();
        }
    }
}

// What SimplePlayerInfoDialog shows of another player.
public class PlayerInfo
{
    public long uid;
    public string name;
    public int cityLevel;
    public int vip;
}
