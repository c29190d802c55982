using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

public class CityUI : BaseUI
{
    public GameObject giftBagButton;
    public GameObject growFundButton;
    public GameObject monthCardDot;
    public GameObject mailDot;

    public override void Init()
    {
        CheckGiftBagButton();
        growFundButton.SetActive(!Player.BoughtGrowFund);
        // The dot shows when either card has days left and its reward has not been received.
        ShowMonthCardDot((Player.MonthCardDays > 0 && !Player.MonthCardRecv) || (Player.SuperMonthCardDays > 0 && !Player.SuperMonthCardRecv));
        // Removed first so that repeated Init calls leave a single handler.
        City.Event_LevelUp -= ShowCityLevelUp;
        City.Event_LevelUp += ShowCityLevelUp;
        UISystem.Instance.mailUI.Event_HasUnreadMail -= ShowMailDot;
        UISystem.Instance.mailUI.Event_HasUnreadMail += ShowMailDot;
    }

    void ShowMailDot(bool show)
    {
        mailDot.SetActive(show);
    }

    static void ShowCityLevelUp(int level)
    {
        UISystem.Instance.cityLevelUpUI.ShowCityLevelUpContent(level, false);
    }

    public void ShowMonthCardDot(bool show)
    {
        monthCardDot.SetActive(show);
    }

    public void HideGrowFundButton()
    {
        growFundButton.SetActive(false);
    }

    // The gift-bag button stays while a gift bag is left to buy or claim.
    public void CheckGiftBagButton()
    {
        // 0 stands for none, so 0 cannot serve as a gift-bag recharge id.
        giftBagButton.SetActive(FirstUnclaimedGiftBagId() != 0);
    }

    // The lowest gift-bag recharge id whose gift is not claimed yet, 0 when none is left.
    int FirstUnclaimedGiftBagId()
    {
        List<int> ids = new List<int>(DataManager.GetNewRechargeDatas().dict.Keys);
        // Dictionary key order is not defined, so sorting is what makes the lowest id come first.
        ids.Sort();
        foreach (int id in ids)
        {
            // An id counts as claimed only when it is present with true. A missing or false entry
            // means it is still open.
            if (Player.IsGiftBagRechargeId(id) && !(Player.PayGiftIds.ContainsKey(id) && Player.PayGiftIds[id]))
            {
                return id;
            }
        }
        return 0;
    }

    public void GiftBagButtonOnClick()
    {
        int id = FirstUnclaimedGiftBagId();
        if (id != 0)
        {
            ShowGiftBag(id);
        }
    }

    public void MonthCardButtonOnClick()
    {
        ShowGiftBag(Constant.MONTH_CARD_RECHARGE_ID);
    }

    void ShowGiftBag(int rechargeId)
    {
        UISystem.Instance.giftBagUI.RechargeId = rechargeId;
        UISystem.Instance.giftBagUI.SetPageVisible(true);
    }

    public void ButtonArmyTrainOnClick()
    {
        UISystem.Instance.armyTrainingUI.SetPageVisible(true);
    }

    public void ButtonVassalsOnClick()
    {
        UISystem.Instance.vassalsUI.SetPageVisible(true);
    }

    public void ButtonFamilyOnClick()
    {
        UISystem.Instance.familyUI.SetPageVisible(true);
    }

    public void ButtonMailOnClick()
    {
        UISystem.Instance.mailUI.SetPageVisible(true);
    }

    public void ButtonActivityOnClick()
    {
        UISystem.Instance.activityUI.ShowPage();
    }

    public void CityComponentHomeTownOnClick()
    {
        UISystem.Instance.cityDetailUI.SetPageVisible(true);
    }

    // Reply of NetworkManager.OnlineReward (claimed from the activity page): shows the reward, then
    // the activity page marks the entry received.
    public void OnlineRewardFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("OnlineRewardFinish --------------- with code:{0} data:{1}", code, data));
        // Other codes are only logged, and the page stays as it was.
        if (NetworkManager.CODE_OK == code)
        {
            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"),
                                      ItemHelper.ReceiveItems(data["reward"] as JsonObject));
            // Called after the reward dialog is shown.
            ActivityUI.instance.OnlineRewardFinishCallback();
        }
    }
}
