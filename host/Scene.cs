// Stands in for the game's Unity scenes and prefabs: the first scene's root objects, the levels and prefab paths.
using System;
using UnityEngine;

public static class Scene
{
    public static void Build()
    {
        Engine.RegisterLevel("InitialUIScene", () =>
        {
            AddRoot(typeof(InitialUI));
            // The server label sits on the login page.
            Nest(InitialUI.Instance.pageGameObject, InitialUI.Instance.currentServerLabel);
        });
        foreach (string level in SceneManager.GameLevels)
        {
            Engine.RegisterLevel(level, () => new GameObject(level));
        }

        Engine.RegisterPrefab("Prefab/ActivitySummaryItem", typeof(ActivitySummaryItem));
        Engine.RegisterPrefab("Prefab/ActivityItem", typeof(ActivityItem));
        Engine.RegisterPrefab("Prefab/ArmyGroupItem", typeof(ArmyGroupItem));
        Engine.RegisterPrefab("Prefab/BattleArmyItem", typeof(BattleArmyItem), typeof(BattleFieldArmyInfo));
        Engine.RegisterPrefab("Prefab/BuildingItem", typeof(BuildingItem));
        Engine.RegisterPrefab("Prefab/GiftBagItem", typeof(GiftBagItem));
        Engine.RegisterPrefab("Prefab/MailItem", typeof(MailItem));
        Engine.RegisterPrefab("Prefab/MailAttachmentItem", typeof(MailAttachmentItem));
        Engine.RegisterPrefab("Prefab/ResourceChangeItem", typeof(ResourceChangeItem));
        Engine.RegisterPrefab("Prefab/SdkSpecial/QuitDialog_MoreFun", typeof(QuitDialogView_MoreFun));

        // The first scene's root objects, UISystem before GameManager.
        AddRoot(typeof(NetworkManager));
        AddRoot(typeof(NetworkWaitingMask));
        AddRoot(typeof(IAPManager));
        AddRoot(typeof(SoundSystem));
        AddRoot(typeof(SceneManager));
        AddRoot(typeof(UISystem));
        BuildMailUI(UISystem.Instance.mailUI);
        BuildActivityUI(UISystem.Instance.activityUI);
        // The resource popup waits hidden for its first change.
        UISystem.Instance.resourceChangeItemList[0].gameObject.SetActive(false);
        // The mail button's unread mark, hidden until the mailbox finds unread mail.
        Nest(UISystem.Instance.cityUI.mailDot, Label("MailDotLabel", "New mail"));
        UISystem.Instance.cityUI.mailDot.SetActive(false);
        // The battle page's bow sits on the page.
        UISystem.Instance.battleUI.bowAnimation.transform.parent = UISystem.Instance.battleUI.pageGameObject.transform;
        AddRoot(typeof(GameManager));
        // The launch page's health notice, as its prefab carries it: the text data is not loaded yet when it shows.
        GameObject launchPage = GameManager.Instance.gameLaunchUI.pageObject;
        Nest(launchPage, Label("HealthyTitleLabel", "Health notice"), Label("HealthyNoteLabel", "Play in moderation: too much gaming harms your health."));

        // The login page lives in its own level (InitialUIScene), so UISystem's scene has none.
        UnityEngine.Object.Destroy(UISystem.Instance.initialUI.gameObject);
        UISystem.Instance.initialUI = null;

        // A dialog's button labels sit on their buttons.
        foreach (AutoDialog d in Engine.FindAll<AutoDialog>())
        {
            Nest(d.yesButton, d.yesButtonLabel);
            Nest(d.noButton, d.noButtonLabel);
        }

        // GiftBagUI's gift-bag and month-card pages hold their own labels and buttons.
        GiftBagUI g = UISystem.Instance.giftBagUI;
        Nest(g.buyObj, g.buyLabel);
        Nest(g.buyObjMonthCard, g.buyLabelMonthCard);
        Nest(g.buyObjMonthCard2, g.buyLabelMonthCard2);
        Nest(g.giftBagPage, g.titleLabel, g.priceLabel, g.itemList, g.buyObj, g.redButton, g.grayButton, g.gainLabel);
        Nest(g.monthCardPage, g.titleLabelMonthCard, g.titleLabelMonthCard2, g.priceLabelMonthCard, g.priceLabelMonthCard2,
             g.monthCard2ItemList, g.buyObjMonthCard, g.redButtonMonthCard, g.grayButtonMonthCard, g.gainLabelMonthCard,
             g.buyObjMonthCard2, g.redButtonMonthCard2, g.grayButtonMonthCard2, g.gainLabelMonthCard2, g.monthCardDaysLabel, g.monthCardDaysLabel2);
    }

    static void Nest(GameObject parent, params object[] children)
    {
        foreach (object child in children)
        {
            (child is Component ? ((Component)child).gameObject : (GameObject)child).transform.parent = parent.transform;
        }
    }

    // MailUI's prefab: the list and the detail widgets under their pages, the recycle bin hidden.
    static void BuildMailUI(MailUI ui)
    {
        Nest(ui.attachmentRegion, ui.attachmentScrollView, ui.attachmentGrid, ui.arrowIndicatorItem);
        Nest(ui.mailListPage, ui.tabAll, ui.tabSystem, ui.tabBattleInfo, ui.tabAnnounce, ui.mailListScrollView, ui.mailTable, ui.noMailContent);
        Nest(ui.mailDetailPage, ui.mailTitleLabel, ui.mailContentScrollView, ui.mailContentLabel, ui.mailContentDragCollider,
            ui.confirmButtonLabel, ui.attachmentRegion, ui.hasGot, ui.hasGotVFX);
        Nest(ui.pageGameObject, ui.mailListPage, ui.mailDetailPage);
        ui.recycle.gameObject.SetActive(false);
    }

    // ActivityUI's prefab: each activity's rows inside its region and page, the pages inside the window.
    static void BuildActivityUI(ActivityUI a)
    {
        Nest(a.loginRewardRegion, a.loginRewardTable);
        Nest(a.monthCheckInRegion, a.monthCheckInTable, a.monthCardScrollView);
        Nest(a.cityLevelUpRewardRegion, a.cityLevelUpRewardTable);
        Nest(a.heroLevelUpRewardRegion, a.heroLevelUpRewardTable);
        Nest(a.ybRewardRegion, a.ybRewardTable);
        Nest(a.onlineRewardRegion, a.onlineRewardTable);
        Nest(a.activityPageCommon, a.loginRewardRegion, a.monthCheckInRegion, a.cityLevelUpRewardRegion, a.heroLevelUpRewardRegion, a.ybRewardRegion, a.onlineRewardRegion);
        Nest(a.growFundBuyContent, a.needVipLabel, a.myVipLabel);
        Nest(a.activityPageGrowFund, a.growFundBuyContent, a.growFundTable);
        Nest(a.activityPageMonthCardPurchase, a.monthCardGroupPurchaseTable, a.monthCardPurchaseCountLabel);
        Nest(a.activityPageDailyTask, a.boxClosed, a.boxOpen, a.dailyTaskTable, a.taskPromptLabel, a.boxRewardLabel);
        Nest(a.activityPageExchange, a.exchangeCodeLabel);
        Nest(a.activityPageAP, a.baoZis[0], a.baoZis[1], a.baoZis[2], a.baoZis[3], a.girlEye, a.heart, a.buttonStartEat, a.apLabel, a.apChangeItem);
        Nest(a.pageGameObject, a.activitySummaryGrid, a.activitySummaryScrollView, a.titleLabel, a.activityPageCommon, a.activityPageDailyTask,
             a.activityPageExchange, a.activityPageAP, a.activityPageMonthCardPurchase, a.activityPageGrowFund);
        a.boxClosed.AddComponent<UIShake>();
        a.boxOpen.SetActive(false);
        a.apChangeItem.gameObject.SetActive(false);
    }

    static UILabel Label(string name, string text)
    {
        UILabel label = new GameObject(name).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    static void AddRoot(Type script)
    {
        new GameObject(script.Name).AddComponent(script);
    }
}
