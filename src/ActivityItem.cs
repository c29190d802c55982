/*
 * Draws one activity row and its claim button. Each data property keeps its record and fills the
 * title and reward icons through Show, which ends in RefreshFinishState. That call looks up the
 * row's entry in Activity.ActivityStatus by ActId and ItemId, so those two must be set before the
 * data for the first state to be right. Some rows add a progress figure: online time counted down
 * each frame in Update, top hero level, YBCut against NeedYB, or month-card buyers. Clicks are
 * passed on to Event_OnClick subscribers.
 */
using System;
using System.Collections.Generic;
using SLGSanGuo.DataClass;
using UnityEngine;

// One row of an activity page: what it asks, its rewards, its progress and its claim button.
public class ActivityItem : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel progressLabel;
    public UILabel buttonLabel;
    public UISprite buttonSprite;
    public GameObject receivedMark;
    public UISprite[] rewardIcons;
    /// <summary>
    /// Paired with rewardIcons by index; Show walks rewardIcons' length, so this array needs at
    /// least as many slots.
    /// </summary>
    public UILabel[] rewardLabels;
    public UISprite[] dynamicSprites;
    public event Action<ActivityItem> Event_OnClick;

    LoginRewardData loginRewardData;
    OnlineRewardData onlineRewardData;
    GrowFundData growFundData;
    /// <summary>
    /// When set, every RefreshFinishState also shows the buyer count against this row's Count.
    /// </summary>
    MonthCardGroupPurchaseData monthCardGroupPurchaseData;
    CityLevelUpRewardData cityLevelUpRewardData;
    HeroLevelRewardData heroLevelRewardData;
    YBRewardData ybRewardData;

    public ActivityId ActId { get; set; }
    public int ItemId { get; set; }

    public UISprite[] DynamicSprites
    {
        get { return dynamicSprites; }
    }

    public LoginRewardData LoginRewardData
    {
        get { return loginRewardData; }
        set
        {
            loginRewardData = value;
            Show(Text("activity_login_day", value.Day), value.RewardList);
        }
    }

    /// <summary>
    /// Check-in and daily-task records are shown but not kept.
    /// </summary>
    public MonthCheckInData MonthCheckInData
    {
        set { Show(Text("activity_check_in_day", value.Day), value.RewardList); }
    }

    public DailyJobData DailyTaskData
    {
        set { Show(LocalizationTool.GetText(value.Name), value.RewardList); }
    }

    public OnlineRewardData OnlineRewardData
    {
        get { return onlineRewardData; }
        set
        {
            onlineRewardData = value;
            // Time is in seconds and the title shows whole minutes: 90 shows as 1.
            Show(Text("activity_online_minutes", value.Time / 60), value.RewardList);
            RefreshOnlineRewardData();
        }
    }

    public GrowFundData GrowFundData
    {
        get { return growFundData; }
        set
        {
            growFundData = value;
            Show(Text("activity_city_level", value.Level), value.RewardList);
        }
    }

    public MonthCardGroupPurchaseData MonthCardGroupPurchaseData
    {
        get { return monthCardGroupPurchaseData; }
        set
        {
            monthCardGroupPurchaseData = value;
            Show(Text("activity_month_card_buyers", value.Count), value.RewardList);
        }
    }

    public CityLevelUpRewardData CityLevelUpRewardData
    {
        get { return cityLevelUpRewardData; }
        set
        {
            cityLevelUpRewardData = value;
            Show(Text("activity_city_level", value.Level), value.RewardList);
        }
    }

    public HeroLevelRewardData HeroLevelRewardData
    {
        get { return heroLevelRewardData; }
        set
        {
            heroLevelRewardData = value;
            Show(Text("activity_hero_level", value.Level), value.RewardList);
            RefreshHeroLevelUpRewardData();
        }
    }

    public YBRewardData YBRewardData
    {
        get { return ybRewardData; }
        set
        {
            ybRewardData = value;
            Show(Text("activity_yb_cost", value.NeedYB), value.RewardList);
            RefreshYBRewardProgress();
        }
    }

    ActivityProgress Progress
    {
        get
        {
            Dictionary<int, ActivityProgress> status;
            ActivityProgress ap;
            if (Activity.ActivityStatus.TryGetValue(ActId, out status) && status.TryGetValue(ItemId, out ap))
            {
                return ap;
            }
            return null;
        }
    }

    /// <summary>
    /// The localized text is a format pattern; the number fills its {0}.
    /// </summary>
    static string Text(string key, int value)
    {
        return string.Format(LocalizationTool.GetText(key), value);
    }

    /// <summary>
    /// Each reward is an item type, an id passed to ItemIcon.SpriteName, and a count shown as x3.
    /// Slots past the list's length, or all slots for a null list, are hidden.
    /// </summary>
    void Show(string title, List<Pair<int, Pair<int, int>>> rewards)
    {
        titleLabel.text = title;
        for (int i = 0; i < rewardIcons.Length; i++)
        {
            bool shown = rewards != null && i < rewards.Count;
            rewardIcons[i].gameObject.SetActive(shown);
            rewardLabels[i].gameObject.SetActive(shown);
            if (shown)
            {
                rewardIcons[i].spriteName = ItemIcon.SpriteName((ItemType)rewards[i].d1, rewards[i].d2.d1);
                rewardLabels[i].text = string.Format("x{0}", rewards[i].d2.d2);
            }
        }
        // Progress is hidden by default; rows with a figure turn it back on afterwards, and a
        // month-card row does so at once in RefreshFinishState.
        progressLabel.gameObject.SetActive(false);
        RefreshFinishState();
    }

    void SetProgress(int num, int total)
    {
        progressLabel.gameObject.SetActive(true);
        // The shown count is capped at the goal: 7 of 5 prints 5/5.
        progressLabel.text = string.Format("{0}/{1}", Math.Min(num, total), total);
    }

    // Claimable rows get the claim button, claimed rows the received mark; a month-card row also
    // its count of buyers.
    public void RefreshFinishState()
    {
        if (monthCardGroupPurchaseData != null)
            SetProgress(Activity.PurchaseMonthCardCount, monthCardGroupPurchaseData.Count);
        ActivityProgress ap = Progress;
        // A row with no entry yet counts as Start.
        ActivityState state = ap == null ? ActivityState.Start : ap.state;
        receivedMark.SetActive(state == ActivityState.Received);
        buttonSprite.gameObject.SetActive(state != ActivityState.Received);
        buttonSprite.spriteName = state == ActivityState.Finish ? "button_red" : "button_gray";
        // Finish gives the red button with gain and Start the gray one with unfinished; a Received
        // row hides the button and shows the mark instead.
        buttonLabel.text = LocalizationTool.GetText(state == ActivityState.Finish ? "gain" : state == ActivityState.Received ? "receive" : "unfinished");
    }

    public void RefreshProgress(int num)
    {
        ActivityProgress ap = Progress;
        SetProgress(num, ap == null ? 0 : ap.total);
    }

    public void RefreshDailyTask()
    {
        RefreshProgress(Progress.num);
        RefreshFinishState();
    }

    // Shows the online time still needed.
    public void RefreshOnlineRewardData()
    {
        // With Time 600 and OnlineSeconds 475, 125 seconds are left and the label reads 02:05; at
        // zero or below the label is hidden and emptied.
        int left = onlineRewardData.Time - Player.OnlineSeconds;
        progressLabel.gameObject.SetActive(left > 0);
        progressLabel.text = left > 0 ? string.Format("{0:00}:{1:00}", left / 60, left % 60) : string.Empty;
    }

    public void RefreshHeroLevelUpRewardData()
    {
        // Same top-level rule as Activity.RefreshHeroLevelUpStatus: gained heroes only, 0 when
        // none.
        int topLevel = 0;
        foreach (Hero hero in GameSystem.Heros.Values)
        {
            if (hero.IsGained)
            {
                topLevel = Math.Max(topLevel, hero.Level);
            }
        }
        SetProgress(topLevel, heroLevelRewardData.Level);
        RefreshFinishState();
    }

    public void RefreshYBRewardProgress()
    {
        SetProgress(Activity.YBCut, ybRewardData.NeedYB);
        RefreshFinishState();
    }

    // The online countdown runs while shown; at zero the row becomes claimable.
    void Update()
    {
        // The label is visible only while time is left, so Update does nothing for this row once
        // the countdown has hidden it.
        if (onlineRewardData != null && progressLabel.gameObject.activeSelf)
        {
            RefreshOnlineRewardData();
            // On the frame the countdown ends, the online entries are recomputed, this row's
            // button follows and the activity dots are updated.
            if (!progressLabel.gameObject.activeSelf)
            {
                Activity.RefreshOnlineRewardStatus();
                RefreshFinishState();
                Activity.CheckHasFinishedActivity();
            }
        }
    }

    public void OnClick()
    {
        // With no subscriber a click does nothing.
        if (Event_OnClick != null)
        {
            Event_OnClick(this);
        }
    }
}
