/*
 * Drives the activity window: a scrollable column of summary entries, one per enabled activity,
 * beside a detail page whose regions and item lists change with the selected entry. Opening runs
 * SetPageVisible, then LoadAtlas, then (directly or through the bundle callback) AfterLoadAtlas,
 * which shows the page, builds or re-skins the summary list, picks a starting entry and calls
 * SwitchActivity. Per-activity item lists are built lazily from DataManager config and the shared
 * Activity status tables, guarded by Activity.DataDirty flags that network pushes set and
 * SwitchActivity clears. Item clicks send reward requests, and the *Finish callbacks mark the
 * status Received and refresh the clicked item. A timer in Update plays the BaoZi sequence, and
 * leaving the UI queue unloads the atlas bundle.
 */
using System.Collections.Generic;
using System.Collections;
using SLGSanGuo.Data;
using System;
using GameEngine.Data;
using System.Linq;
using SimpleJson;
using SLGSanGuo.DataClass;
using UnityEngine;
using SLGSanGuo.ObscuredTypes;

public class ActivityUI : BaseUI, IDynamicUIRes
{
    #region Object And Variable
    #region Prefab and Object
    /// <summary>
    /// SetSpriteAtlas swaps the atlas on these sprites: to the loaded activity atlas when the
    /// bundle arrives, and to null on unload.
    /// </summary>
    public UISprite[] activityAtlasSprites;
    public UIGrid activitySummaryGrid;
    public UIScrollView activitySummaryScrollView;

    public GameObject activityPageCommon;
    public GameObject activityPageDailyTask;
    public GameObject activityPageExchange;
    public GameObject activityPageAP;
    public GameObject activityPageMonthCardPurchase;
    public GameObject activityPageGrowFund;

    public UILabel titleLabel;

    public GameObject loginRewardRegion;
    public UITable loginRewardTable;

    public GameObject monthCheckInRegion;
    public UIGrid monthCheckInTable;
    public UIScrollView monthCardScrollView;

    public GameObject cityLevelUpRewardRegion;
    public UITable cityLevelUpRewardTable;

    public GameObject heroLevelUpRewardRegion;
    public UITable heroLevelUpRewardTable;

    public GameObject ybRewardRegion;
    public UITable ybRewardTable;

    public GameObject onlineRewardRegion;
    public UITable onlineRewardTable;

    public GameObject growFundBuyContent;
    public UITable growFundTable;
    public UILabel needVipLabel;
    public UILabel myVipLabel;

    public UITable monthCardGroupPurchaseTable;
    public UILabel monthCardPurchaseCountLabel;

    public GameObject boxClosed;
    public GameObject boxOpen;
    public UITable dailyTaskTable;
    public UILabel taskPromptLabel;
    public UILabel boxRewardLabel;

    public UILabel exchangeCodeLabel;

    /// <summary>
    /// The BaoZiCount setter indexes this array from 0 up to Bao_Zi_Count_Max - 1, so it needs at
    /// least four entries.
    /// </summary>
    public GameObject[] baoZis;
    public GameObject girlEye;
    public GameObject heart;
    public GameObject buttonStartEat;
    public UILabel apLabel;
    public ResourceChangeItem apChangeItem;

    /// <summary>
    /// Start loads these from Resources when they are not already assigned. AddCommonActivityItem
    /// and AddActivitySummary instantiate them.
    /// </summary>
    private GameObject activityItemPrefab;
    private GameObject activitySummaryPrefab;

    #endregion

    #region ActivityMgr

    /// <summary>
    /// Item lists per activity, keyed by the id that is also the Activity.ActivityStatus key and
    /// the suffix of packed reward ids (day, level, job id or config ID). Entries are added once
    /// and never removed here, so later refreshes reuse the existing GameObjects.
    /// </summary>
    Dictionary<int, ActivityItem> loginRewardItems = new Dictionary<int, ActivityItem>();
    Dictionary<int, ActivityItem> monthCheckInItems = new Dictionary<int, ActivityItem>();
    Dictionary<int, ActivityItem> cityLevelUpRewardItems = new Dictionary<int, ActivityItem>();
    Dictionary<int, ActivityItem> heroLevelUpRewardItems = new Dictionary<int, ActivityItem>();
    Dictionary<int, ActivityItem> ybRewardItems = new Dictionary<int, ActivityItem>();
    Dictionary<int, ActivityItem> onlineRewardItems = new Dictionary<int, ActivityItem>();
    Dictionary<int, ActivityItem> growFundItems = new Dictionary<int, ActivityItem>();
    Dictionary<int, ActivityItem> monthCardGroupPurchaseItems = new Dictionary<int, ActivityItem>();
    Dictionary<int, ActivityItem> dailyTaskItems = new Dictionary<int, ActivityItem>();


    /// <summary>
    /// Holds only activities whose index data has Status 1. Lookups such as the ChiBaoZi one in
    /// EatBaoZiFinish therefore assume that activity is enabled.
    /// </summary>
    Dictionary<ActivityId, ActivitySummaryItem> activitySummaryItemList = new Dictionary<ActivityId, ActivitySummaryItem>(4);

    /// <summary>
    /// Stays true until the first AfterLoadAtlas builds the summary list. Later openings only
    /// re-apply the atlas to the existing entries.
    /// </summary>
    bool allDataDirty = true;
    /// <summary>
    /// currentActivity is the selected summary entry and drives SwitchActivity and ItemOnClick.
    /// currentActivityItem is the last clicked item, which OnlineRewardFinishCallback reads back
    /// after the reply.
    /// </summary>
    private ActivitySummaryItem currentActivity;
    private ActivityItem currentActivityItem;

    #endregion
    #region query res

    /// <summary>
    /// These store the arguments of the last SetPageVisible call, so that AfterLoadAtlas can pass
    /// them to the base class once the atlas load has finished.
    /// </summary>
    bool visible = false;
    int popStackCount = 0;
    int changeVisibleCount = 0;

    /// <summary>
    /// assetBundle holds the loaded activity bundle and activityAtlas holds the UIAtlas taken from
    /// it. Both stay null until BundleRequestFinished receives a bundle.
    /// </summary>
    AssetBundle assetBundle = null;
    UIAtlas activityAtlas = null;

    public AssetBundle AssetBundle
    {
        get { return assetBundle; }
        set { assetBundle = value; }
    }

    #endregion

    #region open activity

    /// <summary>
    /// 使用ShowPage设置为null则视活动状态右侧默认表现
    /// </summary>
    ActivityId showPageStartActivityId = ActivityId.None;

    #endregion

    #endregion 

    /// <summary>
    /// Set in Start, alongside UISystem.Instance.activityUI.
    /// </summary>
    public static ActivityUI instance = null;


    public UISprite[] Sprites
    {
        get
        {
            return activityAtlasSprites;
        }
    }

    public Dictionary<ActivityId, ActivitySummaryItem> ActivitySummaryItemList
    {
        get { return activitySummaryItemList; }
    }

    void Awake()
    {
    }

    void Start()
    {
        UISystem.Instance.activityUI = this;
        instance = this;
        // The page stays hidden until ShowPage or SetPageVisible(true) runs the atlas load and
        // AfterLoadAtlas.
        pageGameObject.SetActive(false);
        if (activitySummaryPrefab == null)
        {
            activitySummaryPrefab = Resources.Load("Prefab/ActivitySummaryItem") as GameObject;
        }

        if (activityItemPrefab == null)
        {
            activityItemPrefab = Resources.Load("Prefab/ActivityItem") as GameObject;
        }

        // Seeds a dirty flag for every ActivityId value, so the first visit to each page goes
        // through its full refresh. Add is used rather than the indexer, so this relies on each
        // key being new to DataDirty.
        foreach (ActivityId actId in Enum.GetValues(typeof(ActivityId)))
        {
            Activity.DataDirty.Add((int)actId, true);
        }

        // Leaving the UI queue triggers UnLoadAtlas through HandleThisQuitQueue.
        this.Event_QuitQueue += HandleThisQuitQueue;
    }

    public void Init()
    {
        // Every call adds another set of handlers to the Player events below, so one call per
        // instance keeps each handler from running twice.
        boxRewardLabel.text = LocalizationTool.GetText("view_reward");
        UpdateAPLabel();
        Player.Instance.Event_APChanged += UpdateAPLabel;
        Player.Instance.Event_APLimitChanged += UpdateAPLabel;
        Player.Instance.Event_YuanBaoConsumed += RefreshYBRewardItem;
        // Runs the YB status recount once with zero consumed. Items are only built after the YB
        // page has been visited once (see neverEnterYBActivity).
        RefreshYBRewardItem();
    }

    void UpdateAPLabel()
    {
        // The limit is the base cap plus the VIP bonus. With AP 50, AP_MAX 100 and ApPlus 20, the
        // label reads 50/120.
        apLabel.text = string.Format("{0}/{1}", Player.AP, Constant.AP_MAX + DataManager.GetVipData(Player.Vip).ApPlus);
    }

    #region CommonPageMethod

    /// <summary>
    /// Shows the page. direclty open success activity page
    /// </summary>
    public void ShowPage(ActivityId aId = ActivityId.None)
    {
        // None lets AfterLoadAtlas choose the entry from the result of
        // Activity.CheckHasFinishedActivity.
        this.showPageStartActivityId = aId;
        SetPageVisible(true, 0, 0);
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        this.visible = visible;
        this.popStackCount = popStackCount;
        this.changeVisibleCount = changeVisibleCount;
        // Showing waits until the atlas is available: LoadAtlas ends in AfterLoadAtlas, which
        // makes the base call with the stored arguments. Hiding needs no atlas and goes to the
        // base class at once.
        if (visible)
        {
            LoadAtlas();
        }
        else
        {
            base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        }
    }

    /// <summary>
    /// The opening continues here, reached straight from LoadAtlas when a bundle is held, or from
    /// BundleRequestFinished after a load.
    /// </summary>
    public void AfterLoadAtlas()
    {
        // Performs the base show that SetPageVisible put off, using the arguments it stored.
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (allDataDirty)
        {
            RefreshActivityIconList();
            allDataDirty = false;
        }
        else
        {
            // The entries already exist, so only their dynamic sprites get the atlas again, since
            // it may have been reloaded since they were last shown.
            foreach (ActivitySummaryItem item in activitySummaryItemList.Values)
            {
                if (activityAtlas != null)
                {
                    foreach (UISprite sp in item.DynamicSprites)
                    {
                        sp.atlas = activityAtlas;
                    }
                }
            }
        }

        ActivityId aId = showPageStartActivityId;

        // CheckHasFinishedActivity is called in both branches, so its work runs on every opening.
        // Its result only picks the entry when no activity was requested.
        if (showPageStartActivityId == ActivityId.None)
        {
            aId = Activity.CheckHasFinishedActivity();
        }
        else
        {
            Activity.CheckHasFinishedActivity();
        }

        // i ends as the 1-based position of the matching entry in the dictionary's enumeration, as
        // the entry count when nothing matches, or as 0 when aId is None. Past 5, the list scrolls
        // by 105 per extra position: the 8th entry gives MoveRelative(-315, 0, 0).
        int i = 0;

        if (aId != ActivityId.None)
        {
            foreach (ActivitySummaryItem item in activitySummaryItemList.Values)
            {
                ++i;
                if (item.ActivityId == aId)
                {
                    if (currentActivity != null)
                    {
                        currentActivity.Select(false);
                    }
                    currentActivity = item;
                    currentActivity.Select(true);
                    break;
                }
            }
        }
        activitySummaryScrollView.ResetPosition();
        if (i > 5)
        {
            if (i > activitySummaryItemList.Count)
            {
                i = activitySummaryItemList.Count;
            }
            activitySummaryScrollView.MoveRelative(new Vector3((-(i - 5) * 105), 0, 0));
        }
        // When aId matched no entry, the previous selection stays current, or the first entry that
        // RefreshActivityIconList selected.
        SwitchActivity();
    }

    #region ActivityIconList
    /// <summary>
    /// Builds the summary entries from the index config. allDataDirty makes this run only on the
    /// first opening, because running it again would call Add with keys already present.
    /// </summary>
    public void RefreshActivityIconList()
    {
        SLGSanGuo.DataClass.ActivityIndexDatas activityDatas = DataManager.GetActivityIndexDatas();
        foreach (SLGSanGuo.DataClass.ActivityIndexData data in activityDatas.list)
        {
            // The exchange-code entry is left out entirely while Constant.CDKEY_SWITCH is off.
            if (data.ID == (int)ActivityId.ExchangeCode && !Constant.CDKEY_SWITCH)
            {
                continue;
            }
            // Only Status 1 activities get an entry. A repeated ID among them makes the dictionary
            // Add throw.
            if (data.Status == 1)
            {
                ActivitySummaryItem item = AddActivitySummary();
                if (activityAtlas != null)
                {
                    foreach (UISprite sp in item.DynamicSprites)
                    {
                        sp.atlas = activityAtlas;
                    }
                }
                item.ActivityId = (ActivityId)data.ID;
                item.Event_OnClick += ActivitySummaryOnClick;
                activitySummaryItemList.Add(item.ActivityId, item);
                // The first entry built becomes the default selection when nothing is selected
                // yet.
                if (currentActivity == null)
                {
                    currentActivity = item;
                    currentActivity.Select(true);
                }
            }
        }
        // Reposition lays out the new children before the scroll view is reset to its start.
        activitySummaryGrid.Reposition();
        activitySummaryScrollView.ResetPosition();
    }

    public void ActivitySummaryOnClick(ActivitySummaryItem item)
    {
        // A selection exists here: the click comes from a built entry, and building the first
        // entry selects it.
        currentActivity.Select(false);
        currentActivity = item;
        currentActivity.Select(true);
        SwitchActivity();
    }
    #endregion

    /// <summary>
    /// 根据当前选中的活动类型切换页面
    /// </summary>
    public void SwitchActivity()
    {
        // The title text key is activity_name_ followed by the numeric ActivityId.
        titleLabel.text = LocalizationTool.GetText("activity_name_" + (int)currentActivity.ActivityId);
        // Everything is hidden first, so only the case below turns on its page and region. An
        // activity without a case leaves the detail area blank apart from the title.
        activityPageCommon.SetActive(false);
        activityPageDailyTask.SetActive(false);
        activityPageExchange.SetActive(false);
        activityPageAP.SetActive(false);
        activityPageGrowFund.SetActive(false);
        activityPageMonthCardPurchase.SetActive(false);
        loginRewardRegion.SetActive(false);
        monthCheckInRegion.SetActive(false);
        cityLevelUpRewardRegion.SetActive(false);
        heroLevelUpRewardRegion.SetActive(false);
        ybRewardRegion.SetActive(false);
        onlineRewardRegion.SetActive(false);

        switch (currentActivity.ActivityId)
        {
            case ActivityId.LoginReward:
                activityPageCommon.SetActive(true);
                loginRewardRegion.SetActive(true);
                // Most cases share this flow: when the activity's DataDirty flag is set, Activity
                // recomputes the status, the item list is built or refreshed, and the flag is
                // cleared. Otherwise only the atlas is re-applied to the existing items.
                if (Activity.DataDirty[(int)currentActivity.ActivityId])
                {
                    Activity.RefreshLoginRewardStatus();
                    RefreshLoginRewardItem();
                    Activity.SetDataDirty((int)currentActivity.ActivityId, false);
                }
                else
                {
                    RefreshLoginRewardItemAtlas();
                }
                break;
            case ActivityId.MonthCheckIn:
                activityPageCommon.SetActive(true);
                monthCheckInRegion.SetActive(true);
                if (Activity.DataDirty[(int)currentActivity.ActivityId])
                {
                    Activity.RefreshMonthCheckInStatus();
                    RefreshMonthCheckInItem();
                    Activity.SetDataDirty((int)currentActivity.ActivityId, false);
                }
                else
                {
                    RefreshMonthCheckInItemAtlas();
                }
                // Scrolls the check-in list by 130 for each checked-in day, so 3 days gives
                // MoveRelative(0, 390, 0).
                monthCardScrollView.ResetPosition();
                monthCardScrollView.MoveRelative(new Vector3(0, 130 * Player.MonthCheckInDays, 0));
                break;
            case ActivityId.DailyTask:
                activityPageDailyTask.SetActive(true);
                // The prompt count is one less than the number of daily task status entries, the
                // same threshold used for the box in RefreshDailyTaskItem and DailyTaskBoxOnClick.
                taskPromptLabel.text = string.Format(TextManager.GetText("activity_daily_task_prompt"), Activity.ActivityStatus[ActivityId.DailyTask].Values.Count - 1);
                if (Activity.DataDirty[(int)currentActivity.ActivityId])
                {
                    RefreshDailyTaskItem();
                    Activity.SetDataDirty((int)currentActivity.ActivityId, false);
                }
                else
                {
                    RefreshDailyTaskItemAtlas();
                }
                break;
            case ActivityId.ExchangeCode:
                activityPageExchange.SetActive(true);
                break;
            case ActivityId.ChiBaoZi:
                activityPageAP.SetActive(true);
                #region SetChiBaoZiBar
                // While the eating sequence runs, the bar is left alone, so reopening this page
                // does not reset BaoZiCount partway through the animation.
                if (!startBaoZi)
                {
                    if (Activity.EatBaoZiState == 1)
                    {
                        EnableEatBaoZi(true);
                    }
                    else
                    {
                        EnableEatBaoZi(false);
                    }
                }
                #endregion
                break;
            case ActivityId.CityLevelUp:
                activityPageCommon.SetActive(true);
                cityLevelUpRewardRegion.SetActive(true);
                if (Activity.DataDirty[(int)currentActivity.ActivityId])
                {
                    Activity.RefreshCityLevelUpStatus();
                    RefreshCityLevelUpRewardItem();
                    Activity.SetDataDirty((int)currentActivity.ActivityId, false);
                }
                else
                {
                    RefreshCityLevelUpRewardItemAtlas();
                }
                break;
            case ActivityId.GrowFund:
                activityPageGrowFund.SetActive(true);
                // The purchase panel shows only until the fund is bought. The VIP labels are
                // filled on every visit, whether or not the items are dirty.
                growFundBuyContent.SetActive(!Player.BoughtGrowFund);
                needVipLabel.text = string.Format(TextManager.GetText("activity_grow_fund_need_vip"), Constant.GROW_FUND_NEED_VIP_LEVEL);
                myVipLabel.text = string.Format(TextManager.GetText("activity_grow_fund_vip"), Player.Vip);
                if (Activity.DataDirty[(int)currentActivity.ActivityId])
                {
                    Activity.RefreshGrowFundStatus();
                    RefreshGrowFundItem();
                    Activity.SetDataDirty((int)currentActivity.ActivityId, false);
                }
                else
                {
                    RefreshGrowFundItemAtlas();
                }
                break;
            case ActivityId.HeroLevelUp:
                activityPageCommon.SetActive(true);
                heroLevelUpRewardRegion.SetActive(true);
                if (Activity.DataDirty[(int)currentActivity.ActivityId])
                {
                    Activity.RefreshHeroLevelUpStatus();
                    RefreshHeroLevelUpRewardItem();
                    Activity.SetDataDirty((int)currentActivity.ActivityId, false);
                }
                else
                {
                    RefreshHeroLevelUpRewardItemAtlas();
                }
                break;
            case ActivityId.OnlineReward:
                activityPageCommon.SetActive(true);
                onlineRewardRegion.SetActive(true);
                if (Activity.DataDirty[(int)currentActivity.ActivityId])
                {
                    Activity.RefreshOnlineRewardStatus();
                    RefreshOnlineRewardItem();
                    Activity.SetDataDirty((int)currentActivity.ActivityId, false);
                }
                else
                {
                    RefreshOnlineRewardItemAtlas();
                }
                break;
            case ActivityId.YBReward:
                activityPageCommon.SetActive(true);
                ybRewardRegion.SetActive(true);
                if (Activity.DataDirty[(int)currentActivity.ActivityId])
                {
                    // The first dirty visit allows RefreshYBRewardItem to build items. Before it,
                    // YuanBao events only recount the status.
                    neverEnterYBActivity = false;
                    RefreshYBRewardItem();
                    Activity.SetDataDirty((int)currentActivity.ActivityId, false);
                }
                else
                {
                    RefreshYBRewardItemAtlas();
                }
                break;
            case ActivityId.MonthCardGroupPurchase:
                // Shows the cached count at once, then the server reply may update it through
                // RequestPurchaseMonthCardCountFinish.
                SwitchToMonthCardPurchase();
                NetworkManager.GetMonthCardGroupPurchaseData(RequestPurchaseMonthCardCountFinish);
                break;
        }
    }

    void RequestPurchaseMonthCardCountFinish(JsonObject data)
    {
        // Replies without the OK code are ignored, and the cached count stays.
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("RequestPurchaseMonthCardCountFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            // When the count differs, the page is marked dirty so SwitchToMonthCardPurchase
            // rebuilds the items with the new count, now or when the page is next chosen.
            if (Activity.PurchaseMonthCardCount != Convert.ToInt32(data["cnt"]))
            {
                Activity.PurchaseMonthCardCount = Convert.ToInt32(data["cnt"]);
                Activity.SetDataDirty((int)ActivityId.MonthCardGroupPurchase, true);
                if (currentActivity.ActivityId == ActivityId.MonthCardGroupPurchase)
                    SwitchToMonthCardPurchase();
            }
        }
    }

    /// <summary>
    /// Shared by SwitchActivity and the count reply. It reads the dirty flag through
    /// currentActivity's id, so it belongs only to the time when the month-card activity is
    /// selected.
    /// </summary>
    void SwitchToMonthCardPurchase()
    {
        activityPageMonthCardPurchase.SetActive(true);
        monthCardPurchaseCountLabel.text = string.Format(TextManager.GetText("month_card_group_purchase_count"), Activity.PurchaseMonthCardCount);
        if (Activity.DataDirty[(int)currentActivity.ActivityId])
        {
            Activity.RefreshMonthCardGroupPurchaseStatus();
            RefreshMonthCardGroupPurchaseItem();
            Activity.SetDataDirty((int)currentActivity.ActivityId, false);
        }
        else
        {
            RefreshMonthCardGroupPurchaseItemAtlas();
        }
    }

    /// <summary>
    /// 接受指派的ActivityItem点击类型，进行分类处理
    /// </summary>
    /// <param name="item"></param>
    public void ItemOnClick(ActivityItem item)
    {
        // Kept for OnlineRewardFinishCallback, which reads the clicked item's data once the reply
        // arrives.
        currentActivityItem = item;
        switch (currentActivity.ActivityId)
        {
            case ActivityId.DailyTask:
                // Daily tasks are judged by progress (num reaching total), not by state. The job
                // id serves as both the item id and the status key.
                if (Activity.ActivityStatus[currentActivity.ActivityId][item.ItemId].num >= Activity.ActivityStatus[currentActivity.ActivityId][item.ItemId].total)
                {
                    NetworkManager.JobReward(item.ItemId, JobRewardRecvFinish);
                }
                else
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("task_unfinish"), string.Empty,
                                            ConfirmStyle.Yes
                                            , XiaoChanStyle.normal
                                            , null
                                            , null
                                            , string.Empty
                                            , string.Empty);
                }
                break;
            case ActivityId.LoginReward:
                if (Activity.ActivityStatus[currentActivity.ActivityId][item.ItemId].state == ActivityState.Finish)
                {
                    // Reward ids pack the activity and the item into one int as activityId * 10000
                    // + key. An activity id of 3 with day 7 would give 30007, which
                    // ActivityRewardFinish splits back with / and %. Keys must stay below 10000
                    // for this to round-trip.
                    NetworkManager.ActivityReward((int)currentActivity.ActivityId * 10000 + item.LoginRewardData.Day, ActivityRewardFinish);
                }
                else
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("login_not_enough"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
                }
                break;
            case ActivityId.MonthCheckIn:
                if (Activity.ActivityStatus[currentActivity.ActivityId][item.ItemId].state == ActivityState.Finish)
                {
                    // The check-in request carries no day. MonthCheckInFinish takes the claimed
                    // day to be the one after Player.MonthCheckInDays.
                    NetworkManager.MonthCheckIn(MonthCheckInFinish);
                }
                else
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("check_in_not_enough"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
                }
                break;
            // Exchange codes go through the text field and CDKeyExchangeButtonOnClick, not through
            // item clicks.
            case ActivityId.ExchangeCode:
                break;
            case ActivityId.CityLevelUp:
                if (Activity.ActivityStatus[currentActivity.ActivityId][item.CityLevelUpRewardData.Level].state == ActivityState.Finish)
                {
                    NetworkManager.ActivityReward((int)currentActivity.ActivityId * 10000 + item.CityLevelUpRewardData.Level, ActivityRewardFinish);
                }
                else
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("task_unfinish"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
                }
                break;
            case ActivityId.GrowFund:
                if (Activity.ActivityStatus[currentActivity.ActivityId][item.GrowFundData.Level].state == ActivityState.Finish)
                {
                    NetworkManager.ActivityReward((int)currentActivity.ActivityId * 10000 + item.GrowFundData.Level, ActivityRewardFinish);
                }
                else
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("task_unfinish"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
                }
                break;
            case ActivityId.HeroLevelUp:
                if (Activity.ActivityStatus[currentActivity.ActivityId][item.HeroLevelRewardData.ID].state == ActivityState.Finish)
                {
                    NetworkManager.ActivityReward((int)currentActivity.ActivityId * 10000 + item.HeroLevelRewardData.ID, ActivityRewardFinish);
                }
                else
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("task_unfinish"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
                }
                break;
            case ActivityId.OnlineReward:
                if (Activity.ActivityStatus[currentActivity.ActivityId][item.OnlineRewardData.ID].state == ActivityState.Finish)
                {
                    // The reply goes to the city UI's handler rather than to a method of this
                    // class.
                    NetworkManager.OnlineReward(UISystem.Instance.cityUI.OnlineRewardFinish);
                }
                else
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("task_unfinish"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
                }
                break;
            case ActivityId.YBReward:
                if (Activity.ActivityStatus[currentActivity.ActivityId][item.YBRewardData.ID].state == ActivityState.Finish)
                {
                    NetworkManager.ActivityReward((int)currentActivity.ActivityId * 10000 + item.YBRewardData.ID, ActivityRewardFinish);
                }
                else
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("task_unfinish"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
                }
                break;
            case ActivityId.MonthCardGroupPurchase:
                if (Activity.ActivityStatus[currentActivity.ActivityId][item.MonthCardGroupPurchaseData.ID].state == ActivityState.Finish)
                {
                    NetworkManager.ActivityReward((int)currentActivity.ActivityId * 10000 + item.MonthCardGroupPurchaseData.ID, ActivityRewardFinish);
                }
                else
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("task_unfinish"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
                }
                break;
        }
    }
    #region LoginRewardItem

    /// <summary>
    /// Creates one item per configured day the first time that day is seen. Days already present
    /// keep their item and data, and no finish state is refreshed here.
    /// </summary>
    public void RefreshLoginRewardItem()
    {
        SLGSanGuo.DataClass.LoginRewardDatas rewardDatas = DataManager.GetLoginRewardDatas();
        foreach (SLGSanGuo.DataClass.LoginRewardData data in rewardDatas.dict.Values)
        {
            if (!loginRewardItems.ContainsKey(data.Day))
            {
                ActivityItem item = AddCommonActivityItem(loginRewardTable.gameObject);
                item.ActId = ActivityId.LoginReward;
                item.ItemId = data.Day;
                item.LoginRewardData = data;
                loginRewardItems.Add(data.Day, item);
                item.Event_OnClick += ItemOnClick;
            }
        }
        loginRewardTable.Reposition();
        RefreshLoginRewardItemAtlas();
    }
    /// <summary>
    /// 刷新静态资源中的显示信息
    /// </summary>
    public void RefreshLoginRewardItemAtlas()
    {
        foreach (ActivityItem item in loginRewardItems.Values)
        {
            if (activityAtlas != null)
            {
                foreach (UISprite sp in item.DynamicSprites)
                {
                    sp.atlas = activityAtlas;
                }
            }
        }
    }
    #endregion
    #region MonthCheckInItem
    public void RefreshMonthCheckInItem()
    {
        // Only the days of the current month (Player.TodayMonthId) are shown. Items are keyed by
        // day alone, so an existing day keeps the data object it was built with.
        Dictionary<int, SLGSanGuo.DataClass.MonthCheckInData> dict = DataManager.GetOneMonthCheckInDatas(Player.TodayMonthId);
        foreach (SLGSanGuo.DataClass.MonthCheckInData data in dict.Values)
        {
            if (!monthCheckInItems.ContainsKey(data.Day))
            {
                ActivityItem item = AddCommonActivityItem(monthCheckInTable.gameObject);
                item.ActId = ActivityId.MonthCheckIn;
                item.ItemId = data.Day;
                item.MonthCheckInData = data;
                monthCheckInItems.Add(data.Day, item);
                item.Event_OnClick += ItemOnClick;
            }
        }
        monthCheckInTable.Reposition();
        RefreshMonthCheckInItemAtlas();
    }

    public void RefreshMonthCheckInItemAtlas()
    {
        foreach (ActivityItem item in monthCheckInItems.Values)
        {
            if (activityAtlas != null)
            {
                foreach (UISprite sp in item.DynamicSprites)
                {
                    sp.atlas = activityAtlas;
                }
            }
        }
    }
    #endregion
    #region DailyTaskItem
    public void RefreshDailyTaskItem()
    {
        // The status comes from the server list stored by InitTaskProgress. Config jobs the server
        // did not send get no item.
        Dictionary<int, ActivityProgress> taskDatas = Activity.ActivityStatus[ActivityId.DailyTask];
        SLGSanGuo.DataClass.DailyJobDatas jobDatas = DataManager.GetDailyJobDatas();
        foreach (SLGSanGuo.DataClass.DailyJobData data in jobDatas.dict.Values)
        {
            if (taskDatas.ContainsKey(data.JobId))
            {
                if (!dailyTaskItems.ContainsKey(data.JobId))
                {
                    ActivityItem item = AddCommonActivityItem(dailyTaskTable.gameObject);
                    item.ActId = ActivityId.DailyTask;
                    item.ItemId = data.JobId;
                    item.DailyTaskData = data;
                    // Progress is set only when the item is created. Later changes arrive through
                    // PushRefreshTaskProgress.
                    item.RefreshProgress(Activity.ActivityStatus[ActivityId.DailyTask][data.JobId].num);
                    dailyTaskItems.Add(data.JobId, item);
                    item.Event_OnClick += ItemOnClick;
                }
                // Runs for new and existing items alike, so each visit with a dirty flag updates
                // every listed task.
                dailyTaskItems[data.JobId].RefreshDailyTask();
            }
        }
        dailyTaskTable.Reposition();
        if (!Activity.DailyTaskBoxRecv)
        {
            int finishedTaskCount = 0;

            foreach (ActivityProgress ap in Activity.ActivityStatus[ActivityId.DailyTask].Values)
            {
                if (ap.state == ActivityState.Finish || ap.state == ActivityState.Received)
                {
                    finishedTaskCount++;
                }
            }

            // The box unlocks when the finished or received tasks reach one fewer than the status
            // entries. With 6 entries, 5 are enough. It then shakes and the label changes.
            if (finishedTaskCount >= Activity.ActivityStatus[ActivityId.DailyTask].Values.Count - 1)
            {
                boxClosed.GetComponent<UIShake>().StartShake(false);
                boxRewardLabel.text = LocalizationTool.GetText("gain_reward");
            }
        }
        else
        {
            // Once the box has been received, it shows open and its label is hidden.
            boxOpen.SetActive(true);
            boxRewardLabel.gameObject.SetActive(false);
        }
        RefreshDailyTaskItemAtlas();
    }
    /// <summary>
    /// 刷新静态资源中的显示信息
    /// </summary>
    public void RefreshDailyTaskItemAtlas()
    {
        foreach (ActivityItem item in dailyTaskItems.Values)
        {
            if (activityAtlas != null)
            {
                foreach (UISprite sp in item.DynamicSprites)
                {
                    sp.atlas = activityAtlas;
                }
            }
        }
    }
    #endregion
    #region OnlineRewardItem

    /// <summary>
    /// Assumes the clicked item was an online-reward item and that OnlineReward is still selected,
    /// because both the status key and the item come from currentActivity and currentActivityItem.
    /// </summary>
    public void OnlineRewardFinishCallback()
    {
        Activity.ActivityStatus[currentActivity.ActivityId][currentActivityItem.OnlineRewardData.ID].state = ActivityState.Received;
        Activity.CheckHasFinishedActivity();
        RefreshOnlineRewardItem();
    }

    public void RefreshOnlineRewardItem()
    {
        SLGSanGuo.DataClass.OnlineRewardDatas onlineRewardDatas = DataManager.GetOnlineRewardDatas();
        foreach (SLGSanGuo.DataClass.OnlineRewardData data in onlineRewardDatas.dict.Values)
        {
            if (!onlineRewardItems.ContainsKey(data.ID))
            {
                ActivityItem item = AddCommonActivityItem(onlineRewardTable.gameObject);
                item.ActId = ActivityId.OnlineReward;
                item.ItemId = data.ID;
                item.OnlineRewardData = data;
                onlineRewardItems.Add(data.ID, item);
                item.Event_OnClick += ItemOnClick;
            }
            else
            {
                // Existing online items re-read their data before their finish state is refreshed
                // below.
                onlineRewardItems[data.ID].RefreshOnlineRewardData();
            }
            // The finish state is refreshed for every configured entry, new or old.
            onlineRewardItems[data.ID].RefreshFinishState();
        }
        onlineRewardTable.Reposition();
        RefreshOnlineRewardItemAtlas();
    }
    /// <summary>
    /// 刷新静态资源中的显示信息
    /// </summary>
    public void RefreshOnlineRewardItemAtlas()
    {
        foreach (ActivityItem item in onlineRewardItems.Values)
        {
            if (activityAtlas != null)
            {
                foreach (UISprite sp in item.DynamicSprites)
                {
                    sp.atlas = activityAtlas;
                }
            }
        }
    }
    #endregion

    #region GrowFundItem

    /// <summary>
    /// Called from SwitchActivity, and again after a fund purchase, so the items show the bought
    /// state.
    /// </summary>
    public void RefreshGrowFundItem()
    {
        SLGSanGuo.DataClass.GrowFundDatas growFundDatas = DataManager.GetGrowFundDatas();
        foreach (SLGSanGuo.DataClass.GrowFundData data in growFundDatas.dict.Values)
        {
            if (!growFundItems.ContainsKey(data.Level))
            {
                ActivityItem item = AddCommonActivityItem(growFundTable.gameObject);
                item.ActId = ActivityId.GrowFund;
                item.ItemId = data.Level;
                item.GrowFundData = data;
                growFundItems.Add(data.Level, item);
                item.Event_OnClick += ItemOnClick;
            }
            growFundItems[data.Level].RefreshFinishState();
        }
        growFundTable.Reposition();
        RefreshGrowFundItemAtlas();
    }
    /// <summary>
    /// 刷新静态资源中的显示信息
    /// </summary>
    public void RefreshGrowFundItemAtlas()
    {
        foreach (ActivityItem item in growFundItems.Values)
        {
            if (activityAtlas != null)
            {
                foreach (UISprite sp in item.DynamicSprites)
                {
                    sp.atlas = activityAtlas;
                }
            }
        }
    }

    #endregion

    #region MonthCardGroupPurchaseItem

    /// <summary>
    /// The same build-or-refresh flow as the grow fund list, keyed by config ID, with the finish
    /// state refreshed on every entry.
    /// </summary>
    public void RefreshMonthCardGroupPurchaseItem()
    {
        SLGSanGuo.DataClass.MonthCardGroupPurchaseDatas monthCardPurchaseDatas = DataManager.GetMonthCardPurchaseDatas();
        foreach (SLGSanGuo.DataClass.MonthCardGroupPurchaseData data in monthCardPurchaseDatas.dict.Values)
        {
            if (!monthCardGroupPurchaseItems.ContainsKey(data.ID))
            {
                ActivityItem item = AddCommonActivityItem(monthCardGroupPurchaseTable.gameObject);
                item.ActId = ActivityId.MonthCardGroupPurchase;
                item.ItemId = data.ID;
                item.MonthCardGroupPurchaseData = data;
                monthCardGroupPurchaseItems.Add(data.ID, item);
                item.Event_OnClick += ItemOnClick;
            }
            monthCardGroupPurchaseItems[data.ID].RefreshFinishState();
        }
        monthCardGroupPurchaseTable.Reposition();
        RefreshMonthCardGroupPurchaseItemAtlas();
    }
    /// <summary>
    /// 刷新静态资源中的显示信息
    /// </summary>
    public void RefreshMonthCardGroupPurchaseItemAtlas()
    {
        foreach (ActivityItem item in monthCardGroupPurchaseItems.Values)
        {
            if (activityAtlas != null)
            {
                foreach (UISprite sp in item.DynamicSprites)
                {
                    sp.atlas = activityAtlas;
                }
            }
        }
    }

    #endregion

    #region CityLevelUpRewardItem

    /// <summary>
    /// Keyed by city level, which is also the status key and the suffix of the packed reward id.
    /// </summary>
    public void RefreshCityLevelUpRewardItem()
    {
        SLGSanGuo.DataClass.CityLevelUpRewardDatas cityLevelUpRewardDatas = DataManager.GetCityLevelUpRewardDatas();
        foreach (SLGSanGuo.DataClass.CityLevelUpRewardData data in cityLevelUpRewardDatas.dict.Values)
        {
            if (!cityLevelUpRewardItems.ContainsKey(data.Level))
            {
                ActivityItem item = AddCommonActivityItem(cityLevelUpRewardTable.gameObject);
                item.ActId = ActivityId.CityLevelUp;
                item.ItemId = data.Level;
                item.CityLevelUpRewardData = data;
                cityLevelUpRewardItems.Add(data.Level, item);
                item.Event_OnClick += ItemOnClick;
            }
            cityLevelUpRewardItems[data.Level].RefreshFinishState();
        }
        cityLevelUpRewardTable.Reposition();
        RefreshCityLevelUpRewardItemAtlas();
    }

    public void RefreshCityLevelUpRewardItemAtlas()
    {
        foreach (ActivityItem item in cityLevelUpRewardItems.Values)
        {
            if (activityAtlas != null)
            {
                foreach (UISprite sp in item.DynamicSprites)
                {
                    sp.atlas = activityAtlas;
                }
            }
        }
    }

    #endregion

    #region HeroLevelUpRewardItem

    /// <summary>
    /// Keyed by config ID. New and existing items both run RefreshHeroLevelUpRewardData.
    /// </summary>
    public void RefreshHeroLevelUpRewardItem()
    {
        SLGSanGuo.DataClass.HeroLevelRewardDatas heroLevelUpRewardDatas = DataManager.GetHeroLevelRewardDatas();
        foreach (SLGSanGuo.DataClass.HeroLevelRewardData data in heroLevelUpRewardDatas.dict.Values)
        {
            if (!heroLevelUpRewardItems.ContainsKey(data.ID))
            {
                ActivityItem item = AddCommonActivityItem(heroLevelUpRewardTable.gameObject);
                item.ActId = ActivityId.HeroLevelUp;
                item.ItemId = data.ID;
                item.HeroLevelRewardData = data;
                heroLevelUpRewardItems.Add(data.ID, item);
                item.Event_OnClick += ItemOnClick;
            }
            heroLevelUpRewardItems[data.ID].RefreshHeroLevelUpRewardData();
        }
        heroLevelUpRewardTable.Reposition();
        RefreshHeroLevelUpRewardItemAtlas();
    }

    public void RefreshHeroLevelUpRewardItemAtlas()
    {
        foreach (ActivityItem item in heroLevelUpRewardItems.Values)
        {
            if (activityAtlas != null)
            {
                foreach (UISprite sp in item.DynamicSprites)
                {
                    sp.atlas = activityAtlas;
                }
            }
        }
    }

    #endregion

    #region YBRewardItem

    /// <summary>
    /// Hooked to Player.Event_YuanBaoConsumed. The consumed amount accumulates in Activity.YBCut
    /// before the status recount. Init and SwitchActivity use the default of 0.
    /// </summary>
    public void RefreshYBRewardItem(int consumedYB = 0)
    {
        Activity.YBCut += consumedYB;
        Activity.RefreshYBRewardStatus();
        Activity.CheckHasFinishedActivity();
        // Until the YB page has been opened once, only the status is recounted and no items are
        // built.
        if (!neverEnterYBActivity)
        {
            SLGSanGuo.DataClass.YBRewardDatas ybRewardDatas = DataManager.GetYBRewardDatas();
            foreach (SLGSanGuo.DataClass.YBRewardData data in ybRewardDatas.dict.Values)
            {
                if (!ybRewardItems.ContainsKey(data.ID))
                {
                    ActivityItem item = AddCommonActivityItem(ybRewardTable.gameObject);
                    item.ActId = ActivityId.YBReward;
                    item.ItemId = data.ID;
                    item.YBRewardData = data;
                    ybRewardItems.Add(data.ID, item);
                    item.Event_OnClick += ItemOnClick;
                }
                else
                {
                    // Only existing items re-read their progress here. New items start from what
                    // they read when created.
                    ybRewardItems[data.ID].RefreshYBRewardProgress();
                }
            }
            ybRewardTable.Reposition();
        }
        RefreshYBRewardItemAtlas();
    }
    /// <summary>
    /// 刷新静态资源中的显示信息
    /// </summary>
    public void RefreshYBRewardItemAtlas()
    {
        foreach (ActivityItem item in ybRewardItems.Values)
        {
            if (activityAtlas != null)
            {
                foreach (UISprite sp in item.DynamicSprites)
                {
                    sp.atlas = activityAtlas;
                }
            }
        }
    }
    #endregion


    /// <summary>
    /// 加入到活动摘要中的公用活动预支类型
    /// </summary>
    /// <returns>The common activity item.</returns>
    public ActivityItem AddCommonActivityItem(GameObject gobj)
    {
        // NGUITools.AddChild instantiates the prefab as a child of gobj. The caller then fills the
        // ActivityItem fields and repositions the table.
        GameObject itemObj = NGUITools.AddChild(gobj, activityItemPrefab);
        ActivityItem item = itemObj.GetComponent<ActivityItem>();
        return item;
    }

    /// <summary>
    /// 添加活动摘要项
    /// </summary>
    /// <returns>The activity summary.</returns>
    public ActivitySummaryItem AddActivitySummary()
    {
        ActivitySummaryItem item;
        // A recycled entry is used before a new one is instantiated, and it only needs reparenting
        // under the grid.
        if (recycledActivitySummaryItemQueue.Count > 0)
        {
            item = recycledActivitySummaryItemQueue.Dequeue();
            item.transform.parent = activitySummaryGrid.transform;
        }
        else
        {
            GameObject itemObj = NGUITools.AddChild(activitySummaryGrid.gameObject, activitySummaryPrefab);
            item = itemObj.GetComponent<ActivitySummaryItem>();
        }
        return item;
    }

    Queue<ActivitySummaryItem> recycledActivitySummaryItemQueue = new Queue<ActivitySummaryItem>(4);
    #endregion

    #region NetJson

    /// <summary>
    /// Replaces all daily task status with the server list. isrecv 1 maps to Received and any other
    /// value to Start, and RefreshAllDailyTaskState then recomputes the states. A jobid repeated in
    /// the list makes Add throw.
    /// </summary>
    public void InitTaskProgress(JsonArray jobDatas)
    {
        if (!Activity.ActivityStatus.ContainsKey(ActivityId.DailyTask))
        {
            Activity.ActivityStatus.Add(ActivityId.DailyTask, new Dictionary<int, ActivityProgress>());
        }
        // The inner dictionary is cleared in place rather than replaced, so its entry under
        // DailyTask stays the same object.
        Activity.ActivityStatus[ActivityId.DailyTask].Clear();
        foreach (JsonObject job in jobDatas)
        {
            ActivityProgress ap = new ActivityProgress();

            ap.jobId = Convert.ToInt32(job["jobid"]);
            ap.num = Convert.ToInt32(job["num"]);
            ap.total = Convert.ToInt32(job["total"]);
            ap.state = Convert.ToInt32(job["isrecv"]) == 1 ? ActivityState.Received : ActivityState.Start;
            Activity.ActivityStatus[ActivityId.DailyTask].Add(Convert.ToInt32(job["jobid"]), ap);
        }
        Activity.RefreshAllDailyTaskState();
    }

    public void PushRefreshTaskProgress(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("RefreshTaskProgress --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            int jobId = Convert.ToInt32(data["jobid"]);
            int dataNum = Convert.ToInt32(data["num"]);
            // The job id must already be in the status table from InitTaskProgress, or this lookup
            // throws.
            Activity.ActivityStatus[ActivityId.DailyTask][jobId].num = dataNum;
            Activity.RefreshDailyTaskState(Activity.ActivityStatus[ActivityId.DailyTask][jobId]);
            if (dailyTaskItems.ContainsKey(jobId))
            {
                dailyTaskItems[jobId].RefreshProgress(dataNum);
            }
            // Marks the page dirty so that the next visit rebuilds the items and the box state.
            Activity.DataDirty[(int)ActivityId.DailyTask] = true;
        }
    }

    public void PushRefreshChiBaoZi(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("PushRefreshEatBread --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            int eatBread = Convert.ToInt32(data["eatbread_isopen"]);
            // Any value other than 1 closes the sequence.
            if (eatBread == 1)
            {
                Activity.EatBaoZiState = 1;
            }
            else
            {
                Activity.EatBaoZiState = 0;
            }
            RefreshChiBaoZi();
        }
    }
    /// <summary>
    /// Unlike SwitchActivity, this resets the bar even while the eating sequence is running.
    /// </summary>
    public void RefreshChiBaoZi()
    {
        #region SetChiBaoZiBar
        if (Activity.EatBaoZiState == 1)
        {
            EnableEatBaoZi(true);
        }
        else
        {
            EnableEatBaoZi(false);
        }
        #endregion
        Activity.RefreshAPRewardStatus();
        Activity.CheckHasFinishedActivity();
    }
    #endregion

    #region BaoZi FX

    public void EnableEatBaoZi(bool enable)
    {
        if (enable)
        {
            // Enabling shows the start button, activates all four BaoZi objects and sets the timer
            // for the first step. Disabling clears the objects and the timer.
            buttonStartEat.SetActive(true);
            girlEye.SetActive(false);
            heart.SetActive(false);
            BaoZiCount = 4;
            baoZiTimer = Bao_Zi_Interval;
        }
        else
        {
            buttonStartEat.SetActive(false);
            girlEye.SetActive(false);
            heart.SetActive(false);
            BaoZiCount = 0;
            baoZiTimer = 0;
        }
    }
    #endregion


    #region NetBack

    /// <summary>
    /// 刷新任务奖励完成
    /// </summary>
    public void JobRewardRecvFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("JobRewardRecvFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            // The server echoes jobid, which selects both the status entry and the item. That item
            // must already exist in dailyTaskItems.
            JsonObject reward = data["reward"] as JsonObject;
            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"),
                                         LocalizationTool.GetText("confirm"),
                                         ItemHelper.ReceiveItems(reward));
            Activity.ActivityStatus[ActivityId.DailyTask][Convert.ToInt32(data["jobid"])].state = ActivityState.Received;
            dailyTaskItems[Convert.ToInt32(data["jobid"])].RefreshFinishState();
            Activity.CheckHasFinishedActivity();
        }
    }

    public void ActivityRewardFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ActivityRewardFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            int actId = Convert.ToInt32(data["actid"]);
            JsonObject reward = data["reward"] as JsonObject;
            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"),
                                         LocalizationTool.GetText("confirm"),
                                         ItemHelper.ReceiveItems(reward));
            // Splits the id packed in ItemOnClick: 30007 gives activity 3 and key 7.
            ActivityId aId = (ActivityId)(actId / 10000) ;
            int id = actId % 10000;
            switch (aId)
            {
                case ActivityId.LoginReward:
                    Activity.ActivityStatus[aId][id].state = ActivityState.Received;
                    loginRewardItems[id].RefreshFinishState();
                    break;
                case ActivityId.CityLevelUp:
                    Activity.ActivityStatus[aId][id].state = ActivityState.Received;
                    cityLevelUpRewardItems[id].RefreshFinishState();
                    break;
                case ActivityId.HeroLevelUp:
                    Activity.ActivityStatus[aId][id].state = ActivityState.Received;
                    heroLevelUpRewardItems[id].RefreshFinishState();
                    break;
                case ActivityId.YBReward:
                    Activity.ActivityStatus[aId][id].state = ActivityState.Received;
                    ybRewardItems[id].RefreshFinishState();
                    break;
                case ActivityId.GrowFund:
                    Activity.ActivityStatus[aId][id].state = ActivityState.Received;
                    growFundItems[id].RefreshFinishState();
                    break;
                case ActivityId.MonthCardGroupPurchase:
                    Activity.ActivityStatus[aId][id].state = ActivityState.Received;
                    monthCardGroupPurchaseItems[id].RefreshFinishState();
                    break;
                // Other activities still show the reward dialog and recount finished activities,
                // but no item is updated here.
                default:
                    break;
            }
            Activity.CheckHasFinishedActivity();
        }
    }
    public void MonthCheckInFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("MonthCheckInFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            JsonObject reward = data["reward"] as JsonObject;
            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"),
                                         LocalizationTool.GetText("confirm"),
                                         ItemHelper.ReceiveItems(reward));
            // Days are incremented first, so the claimed day is the new count. With 4 days checked
            // in, day 5 is marked Received.
            Player.MonthCheckInDays++;
            Activity.ActivityStatus[ActivityId.MonthCheckIn][Player.MonthCheckInDays].state = ActivityState.Received;
            monthCheckInItems[Player.MonthCheckInDays].RefreshFinishState();
            Activity.CheckHasFinishedActivity();
        }
    }
    public void JobBoxRewardFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("JobBoxRewardFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            JsonObject reward = data["reward"] as JsonObject;
            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"),
                                         LocalizationTool.GetText("confirm"),
                                         ItemHelper.ReceiveItems(reward));
            Activity.DailyTaskBoxRecv = true;
            boxOpen.SetActive(true);
            boxRewardLabel.gameObject.SetActive(false);
            // Stops the shaking that RefreshDailyTaskItem started once the box shows open.
            boxClosed.GetComponent<UIShake>().StopShake();
            Activity.CheckHasFinishedActivity();
        }
    }

    public void CDKeyExchangeFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("CDKeyExchangeFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            JsonObject reward = data["reward"] as JsonObject;
            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"),
                                         LocalizationTool.GetText("confirm"),
                                         ItemHelper.ReceiveItems(reward));
            // The code field is cleared only on success, so a rejected code stays in place to be
            // corrected.
            exchangeCodeLabel.text = string.Empty;
        }
    }

    public void EatBaoZiFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("EatBaoZiFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            // The reply's bread value is added to AP through APFloat and shown as +value on the
            // change item.
            int ap = Convert.ToInt32(data["bread"]);
            Player.APFloat += ap;
            apChangeItem.changeNumberLabel.text = string.Format("+{0}", ap);
            apChangeItem.gameObject.SetActive(true);
            ActivitySummaryItemList[ActivityId.ChiBaoZi].ShowDot(false);
            Activity.RefreshAPRewardStatus();
            Activity.CheckHasFinishedActivity();
        }
    }

    #endregion


    #region CallBack

    public void DailyTaskBoxOnClick()
    {
        // Does nothing once the box has been received. Below the threshold, it previews the box
        // rewards from gift data instead of sending a request.
        if (!Activity.DailyTaskBoxRecv)
        {
            int finishedTaskCount = 0;
            foreach (ActivityProgress ap in Activity.ActivityStatus[ActivityId.DailyTask].Values)
            {
                if (ap.state == ActivityState.Finish || ap.state == ActivityState.Received)
                {
                    finishedTaskCount++;
                }
            }
            if (finishedTaskCount >= Activity.ActivityStatus[ActivityId.DailyTask].Values.Count - 1)
            {
                NetworkManager.JobBoxReward(JobBoxRewardFinish);
            }
            else
            {
                UISystem.ShowRewardDialog(LocalizationTool.GetText("finish_reward"),
                                             LocalizationTool.GetText("confirm"),
                                             ItemHelper.ConvertPairDataToRewardData(DataManager.GetGiftData(2001).RewardList));
            }
        }
    }

    public void BuyGrowFundOnClick()
    {
        NetworkManager.BuyGrowFund(BuyGrowFundFinish);
    }

    public void BuyGrowFundFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("BuyGrowFundFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            // The server sends the new diamond total, which replaces YuanBao instead of being
            // subtracted locally.
            Player.YuanBao = Convert.ToInt32(data["diamond"]);
            Player.BoughtGrowFund = true;
            growFundBuyContent.SetActive(!Player.BoughtGrowFund);
            // The dirty flag stays set after the direct refresh, so the next visit to the page
            // also runs Activity.RefreshGrowFundStatus.
            Activity.SetDataDirty((int)ActivityId.GrowFund, true);
            RefreshGrowFundItem();
            UISystem.Instance.cityUI.HideGrowFundButton();
        }

    }

    public void CDKeyExchangeButtonOnClick()
    {
        NetworkManager.CDKeyExchange(exchangeCodeLabel.text, CDKeyExchangeFinish);
    }

    public void CloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Closing passes changeVisibleCount 1 to the base class. Hiding does not go through the
        // atlas load.
        SetPageVisible(false, 0, 1);
    }

    public void EatBaoZiButtonOnClick()
    {
        // Only state 1 starts the sequence. The animation begins at once, without waiting for the
        // reply.
        if (Activity.EatBaoZiState == 1)
        {
            NetworkManager.EatBaoZi(EatBaoZiFinish);
            StartEatBaoZi();
        }
    }

    public void StartEatBaoZi()
    {
        startBaoZi = true;
        buttonStartEat.SetActive(false);
    }

    /// <summary>
    /// Each step of the sequence lasts about Bao_Zi_Interval seconds, and the object count starts
    /// at Bao_Zi_Count_Max.
    /// </summary>
    const float Bao_Zi_Interval = 0.5f;
    const int Bao_Zi_Count_Max = 4;
    float baoZiTimer = Bao_Zi_Interval;
    int baoZiCount = 0;
    public int BaoZiCount
    {
        get { return baoZiCount; }
        set
        {
            // Activates the first value objects and hides the rest up to Bao_Zi_Count_Max. A
            // negative value hides all of them, and a value above Bao_Zi_Count_Max indexes past
            // the fourth entry.
            baoZiCount = value;
            int i = 0;
            for (; i < baoZiCount; i++)
            {
                baoZis[i].SetActive(true);
            }

            for (; i < Bao_Zi_Count_Max; i++)
            {
                baoZis[i].SetActive(false);
            }
        }
    }
    /// <summary>
    /// startBaoZi is true while the eating sequence plays. neverEnterYBActivity stays true until
    /// the YB page's first dirty visit.
    /// </summary>
    bool startBaoZi = false;
    bool neverEnterYBActivity = true;
    public void Update()
    {
        // The sequence advances only while the page is shown, so closing the page partway through
        // pauses it.
        if (pageGameObject.activeSelf)
        {
            UpdateEatBaoZiFX();
        }
    }

    public void UpdateEatBaoZiFX()
    {
        // Timing after EnableEatBaoZi(true): a 0.5 s wait, then four removals each followed by
        // another 0.5 s, and the final branch after the last wait. The sequence takes about 2.5 s,
        // and each removal plays a button sound.
        if (Activity.EatBaoZiState == 1 && startBaoZi)
        {
            if (baoZiTimer > 0)
            {
                baoZiTimer -= Time.deltaTime;
            }
            else if (BaoZiCount > 0)
            {
                SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
                BaoZiCount--;
                baoZiTimer = Bao_Zi_Interval;
            }
            else
            {
                startBaoZi = false;
                // State 2 marks the sequence as done, so EatBaoZiButtonOnClick no longer starts it
                // and this method stops advancing.
                Activity.EatBaoZiState = 2;
                SoundSystem.Instance.PlayNPCSound(npcClipName.sound_npc_xiaochan_4);
                girlEye.SetActive(true);
                heart.SetActive(true);
                #region RewardSuccess
                Activity.RefreshAPRewardStatus();
                Activity.CheckHasFinishedActivity();
                #endregion
            }
        }
    }

    #endregion
    #region ResQuery

    /// <summary>
    /// Subscribed in Start to this UI's Event_QuitQueue.
    /// </summary>
    void HandleThisQuitQueue(BaseUI cityUI)
    {
        UnLoadAtlas();
    }

    public void LoadAtlas(bool justLoad = false)
    {
        // When a bundle is already held, this goes straight to AfterLoadAtlas. Otherwise
        // ArtResManager loads the bundle and BundleRequestFinished continues the opening.
        if (AssetBundle == null)
        {
            ArtResManager.LoadAtlasRes(ArtResManager.Activity_Res_Path, BundleRequestFinished);
        }
        else
        {
            AfterLoadAtlas();
        }
    }

    /// <summary>
    /// A failed load leaves the bundle null: the page opens without the atlas, and the next
    /// opening loads it again.
    /// </summary>
    void BundleRequestFinished(string error, string text, AssetBundle recieveBundle)
    {
        AssetBundle = recieveBundle;
        if (assetBundle != null)
        {
            // The atlas is taken from a GameObject named Activity inside the bundle, through its
            // UIAtlas component.
            activityAtlas = (assetBundle.Load("Activity", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
            SetSpriteAtlas(activityAtlas);
        }
        AfterLoadAtlas();
    }

    public void UnLoadAtlas()
    {
        // The sprites lose their atlas before the bundle is handed back to ArtResManager.
        // activityAtlas is dropped, so the item Atlas methods skip reassigning until a new atlas
        // is loaded.
        SetSpriteAtlas(null);
        if (AssetBundle != null)
        {
            ArtResManager.UnloadAtlasRes(ArtResManager.Activity_Res_Path, AssetBundle);
        }
        if (activityAtlas != null)
        {
            activityAtlas = null;
        }
    }

    public void SetSpriteAtlas(UIAtlas atlas)
    {
        // Covers only the fixed activityAtlasSprites. Summary entries and items get the atlas
        // through their own DynamicSprites loops.
        foreach (UISprite sprite in Sprites)
        {
            sprite.atlas = atlas;
        }
    }
    #endregion
}
