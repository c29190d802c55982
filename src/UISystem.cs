/*
 * Holds one scene-wide UI controller, reached through the static Instance set in Awake, with
 * references to every page and dialog, a static page stack, and static shortcuts that fill one
 * shared dialog object and show it. Init must run after Awake. It binds localized labels, preloads
 * atlases with bundle replacements, initializes each page and wires hero and player events. Update
 * handles the Escape key and shows queued resource-change popups at least 0.4 seconds apart. Each
 * dialog kind has a single instance, so a second show call replaces whatever the first call set,
 * except where a visibility check skips setup. Every static helper dereferences instance, so none
 * may run before Awake.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GOLib.ExtendType;
using GOLib.Tool;

/// <summary>
/// UI系统脚本
/// </summary>
public class UISystem : MonoBehaviour
{
    #region static member
    /// <summary>
    /// 单例
    /// </summary>
    private static UISystem instance;
    /// <summary>
    /// 页面堆栈
    /// </summary>
    private static List<BaseUI> PAGE_STACK = new List<BaseUI>(20);
    /// <summary>
    /// 预载贴图字典
    /// </summary>
    public static Dictionary<StaticAtlasEnum, UIAtlas> staticAtlasDict = new Dictionary<StaticAtlasEnum, UIAtlas>();
    /// <summary>
    /// 预载贴图和路径对应字典
    /// </summary>
    public static Dictionary<StaticAtlasEnum, string> staticAtlasToPathDict = new Dictionary<StaticAtlasEnum, string>();
    /// <summary>
    /// 预载Font字典
    /// </summary>
    public static Dictionary<StaticFontEnum, UIFont> staticFontDict = new Dictionary<StaticFontEnum, UIFont>();
    /// <summary>
    /// 预载Font和路径对应字典
    /// </summary>
    public static Dictionary<StaticFontEnum, string> staticFontToPathDict = new Dictionary<StaticFontEnum, string>();
    /// <summary>
    /// Set to true only when loadedFont reaches staticFontDict.Count + 1: one completed callback
    /// for each font plus one for the login background texture. With three fonts, four successful
    /// callbacks are needed. loadedFont is never reset in this class, so the count carries over
    /// between calls.
    /// </summary>
    public static bool isFontLoaded = false;
    public static int loadedFont = 0;
    #endregion

    #region member
    public GameObject uiRoot;
    public BoxCollider2D fullScreenBlock;
    public GameObject broadcastBar;
    public UILabel broadcastLabel;
    public ArmyInfoUI armyInfoUI;
    public ArmyGroupUI armyGroupUI;
    public ArmyTrainingUI armyTrainingUI;
    public ArmyTrainChoosingUI armyTrainChoosingUI;
    public ArmyAcademyUI armyAcademyUI;
    public BattleUI battleUI;
    public BuildingUI buildingUI;
    public CityDetailUI cityDetailUI;
    public CityLevelUpUI cityLevelUpUI;
    public CityUI cityUI;
    public ExclusiveShopUI exclusiveShopUI;
    public FamilyUI familyUI;
    public HeroChoosingUI heroChoosingUI;
    public HeroUI heroUI;
    public HeroDetailUI heroDetailUI;
    public HeadIconChoosingUI headIconChoosingUI;
    public HeroTrainingUI heroTrainingUI;
    public InitialUI initialUI;
    public InputNameUI inputNameUI;
    public InputFamilyIconStringUI inputFamilyIconStringUI;
    public MainUI mainUI;
    public PopulationUI populationUI;
    public PreBattleUI preBattleUI;
    public MarketUI marketUI;
    public TutorialUI tutorialUI;
    public VassalsUI vassalsUI;
    public VipUI vipUI;
    public WorkShopUI workshopUI;
    public WorldMapUI worldMapUI;
    public RankingUI rankingUI;
    public PlayerInfoUI playerInfoUI;
    public MailUI mailUI;
    public RechargeUI rechargeUI;
    public GiftBagUI giftBagUI;
    public TaskUI taskUI;
    public ActivityUI activityUI;
    public TournamentUI tournamentUI;
    public AttackCityUI attackCityUI;
    public WorldChatUI worldChatUI;
    public SecretShopUI secretShopUI;
    public NoticeUI noticeUI;
    public RechargeActivityUI rechargeActivityUI;
    public RechargeActivity2UI rechargeActivity2UI;
    public FactionBattleUI factionBattleUI;
    public AutoDialog commonDlg;
    public SaveDialog saveDialog;
    public SaveDialog5Btn saveDialog5Btn;
    public AutoDialog networkTimeOutDialog;
    public AutoDialog versionUpdateDialog;
    public ResourceCostDialog diamondCostDialog;
    public ResourceCostDialog goldCostDialog;
    public ProtectDialog protectDialog;
    public DescDialog resourceDialog;
    public DescDialog workerDialog;
    public SoldierDescDialog soldierDescDialog;
    public HeroDescDialog heroDescDialog;
    public HelpTipDialog helpTipDialog;
    public HelpTipOnceDialog helpTipOnceDialog;
    public AutoDialog quitDialog;
    public DescDialog buildingDescDialog;
    public PropDialog propDialog;
    public SimplePlayerInfoDialog playerInfoDialog;
    public RewardDialog rewardDlg;
    public RewardHeroSoulDialog rewardHeroSoulDialog;
    public ProvicyDialog provicyDialog;
    public List<ResourceChangeItem> resourceChangeItemList;
    /// <summary>
    /// Seconds left before another resource-change popup may appear. ResourceChange sets it to 0.4
    /// and Update counts it down. While it is above zero, DisplayResourceChanged queues changes
    /// instead of showing them.
    /// </summary>
    private float resourceChangedIntervalTimer;
    private GameObject resourceChangeItemPrefab;
    private bool mIsLocalizationInited;
    /// <summary>
    /// FIFO of resource/amount pairs waiting for the interval timer. Update dequeues at most one
    /// pair each time the timer has run out, so three changes reported in the same frame appear
    /// about 0.4 s apart, in arrival order.
    /// </summary>
    private Queue<Pair<Resource, int>> cachedChangedResource = new Queue<Pair<Resource, int>>(10);

    /// <summary>
    /// Becomes true only at the end of the label-binding loop in Init, so it stays false for any
    /// caller that runs before Init.
    /// </summary>
    public bool IsLocalLizationInited { get { return mIsLocalizationInited; } }    
    /// <summary>
    /// Assigned in Start only when the instantiated quit prefab carries a QuitDialogView_MoreFun
    /// component. The Escape branch in Update reads it directly, so that quit path depends on Start
    /// having set it.
    /// </summary>
    private QuitDialogView_MoreFun moreFunQuitDialogView;

    /// <summary>
    /// 单例
    /// </summary>
    public static UISystem Instance { get { return instance; } }

    /// <summary>
    /// 全屏遮挡框
    /// </summary>
    public static bool BlockFullScreen
    {
        // Toggles only the collider's enabled flag on the singleton's block. It needs Awake to
        // have assigned instance and the inspector to have set fullScreenBlock.
        get { return instance.fullScreenBlock.enabled; }
        set { instance.fullScreenBlock.enabled = value; }
    }
    #endregion

    #region WX
    /// <summary>
    /// Returns the cached share icon as a Base64 string. It returns an empty string when no bytes
    /// are held, which is the case before GetWXIconTexture has read the cache file or finished a
    /// download.
    /// </summary>
    public string WXIconBytes
    {
        get
        {
            string wxIconBytes_String = String.Empty;
            if (wxIconBytes != null)
            { 
                wxIconBytes_String = System.Convert.ToBase64String(wxIconBytes);
            }
            return wxIconBytes_String;
        }
    }
    #endregion

    /// <summary>
    /// Builds the quit dialog from a prefab under Resources and places it under the same parent as
    /// quitDialog's page. It then points quitDialog's labels, background and buttons at the new
    /// view's parts, so later SetContent and button-text calls on quitDialog change the new view.
    /// The old page object stays in the hierarchy, but quitDialog no longer refers to it.
    /// </summary>
    private void Start()
    {
        //加载SDK特有的退出界面
        GameObject Prefab_QuitDialog = Resources.Load("Prefab/SdkSpecial/QuitDialog_MoreFun") as GameObject;
        if (quitDialog.pageGameObject != null)
        {
            //实例化一个新的dialog放在父结点中，原始物体不要放在UI根节点下面,直接在prefab上修改UI字体颜色
            Transform parent = quitDialog.pageGameObject.transform.parent;
            GameObject newDialog = NGUITools.AddChild(parent.gameObject, Prefab_QuitDialog);
            QuitDialogView_MoreFun dialog = newDialog.GetComponent<QuitDialogView_MoreFun>();
            if (dialog != null)
            {
                //将新的dialog中内容替换到原始quitDialog中
                quitDialog.titleLabel = dialog.titleLabel;
                quitDialog.contentLabel = dialog.contentLabel;
                quitDialog.yesButtonLabel = dialog.yesButtonLabel;
                quitDialog.noButtonLabel = dialog.noButtonLabel;
                quitDialog.menuBg = dialog.menuBackgroundSprite;
                quitDialog.yesButton = dialog.yesButtonObject;
                quitDialog.noButton = dialog.noButtonObject;
                // The prefab's cancel, quit and close actions forward to quitDialog's own
                // handlers. That way the confirm callback set in Update still runs through
                // quitDialog's usual logic.
                dialog.cancelAction = delegate
                {
                    quitDialog.NoButtonOnClick();
                };
                dialog.quitAction = delegate
                {
                    quitDialog.YesButtonOnClick();
                };
                dialog.closeAction = delegate
                {
                    quitDialog.CloseButtonOnClick();
                };
                //最后将原始quitDialog替换为新的quitDialog
                newDialog.SetActive(quitDialog.pageGameObject.activeSelf);
                quitDialog.pageGameObject = newDialog;
                moreFunQuitDialogView = dialog;
            }
        }
    }

    /// <summary>
    /// 从源Label同步属性到目标Label
    /// </summary>
    private void SyncLabelProperty(UILabel targetLabel, UILabel sourceLabel)
    {
        // Copies only overflow mode, font size and size. Text, font and colour of the target label
        // are left as they were.
        targetLabel.overflowMethod = sourceLabel.overflowMethod;
        targetLabel.fontSize = sourceLabel.fontSize;
        targetLabel.width = sourceLabel.width;
        targetLabel.height = sourceLabel.height;
    }

    #region 页面堆栈
    /// <summary>
    /// 压入一个界面到堆栈，并显示该页面。注：新的页面将被显示在底层页面的之前。
    /// </summary>
    /// <param name="newPage">压入的页面</param>
    public static void PushPage(BaseUI newPage)
    {
        // 将该页面移动到最顶层。
        if (PAGE_STACK.Contains(newPage))
        {
            // Removing and re-adding moves a page that is already stacked to the top, so each page
            // appears at most once when added through PushPage. Example: [A, B, C] with A pushed
            // becomes [B, C, A].
            PAGE_STACK.Remove(newPage);
        }
        PAGE_STACK.Add(newPage);

        // 显示该界面
        newPage.pageGameObject.SetActive(true);
        // Event_BeActive fires both here when a page is shown and in the pop methods when a page
        // is hidden. Listeners must check the page's state themselves. Event_EnterQueue fires only
        // on push.
        newPage.FireEvent(newPage.Event_BeActive);
        newPage.FireEvent(newPage.Event_EnterQueue);
    }

    /// <summary>
    /// 弹出堆栈顶层的页面。注意：调用方负责显示下一个页面。
    /// </summary>
    /// <returns></returns>
    public static BaseUI PopTopPage()
    {
        // On an empty stack this logs a warning and returns null, and no page is touched.
        if (PAGE_STACK.Count > 0)
        {
            BaseUI topPage = PAGE_STACK[PAGE_STACK.Count - 1];
            PAGE_STACK.RemoveAt(PAGE_STACK.Count - 1);

            // Only the popped page is hidden. The page now on top is not activated again here.
            topPage.pageGameObject.SetActive(false);
            topPage.FireEvent(topPage.Event_BeActive);
            topPage.FireEvent(topPage.Event_QuitQueue);

            return topPage;
        }
        Debug.LogWarning("Nothing to Pop in UI page stack!");
        return null;
    }

    /// <summary>
    /// 弹出堆栈顶层的指定的页面。注意：会导致present和newpresent界面上页面之间的隔离页面将消失。
    /// </summary>
    /// <param name="popPage">指定页面</param>
    /// <returns>弹出页面</returns>
    public static BaseUI PopPage(BaseUI popPage)
    {
        if (PAGE_STACK.Count > 0)
        {
            // Removes the page from whatever position it holds, not only the top, and pages
            // stacked above it stay where they are. A page not in the stack is only hidden, with
            // no events fired. If the stack is empty, the page is not hidden at all and the method
            // returns null.
            if (PAGE_STACK.Contains(popPage))
            {
                PAGE_STACK.Remove(popPage);
                popPage.pageGameObject.SetActive(false);
                popPage.FireEvent(popPage.Event_BeActive);
                popPage.FireEvent(popPage.Event_QuitQueue);
            }
            else
            {
                popPage.pageGameObject.SetActive(false);
            }

            return popPage;
        }
        return null;
    }

    /// <summary>
    /// 弹出界面直到某个界面
    /// </summary>
    /// <param name="stopPage"></param>
    /// <returns></returns>
    public static bool PopPageStopAt(BaseUI stopPage)
    {
        // Works in two phases. First it asks each page from the top down to stopPage through
        // Event_CanQuitQueue, combining the answers with &= so that every page is asked even after
        // one refuses. Only if all of them agree does it pop. Example: for [A, B, C] with stopPage
        // A, it asks C and B; if both agree, it pops C and then B, leaving A on top. If stopPage
        // is not stacked, the walk reaches index -1, GetPageAt returns null, and the loop breaks;
        // if every page agreed, the stack is then emptied.
        bool result = true;
        int i = 0;
        int pageIndex = PageCount - i - 1;
        BaseUI currentPage = GetPageAt(pageIndex);
        while (PAGE_STACK.Count > 0 && currentPage != stopPage)
        {
            //检查这个页面是否可以关闭,如果不可以,跳出
            if (currentPage == null)        
                break;
            result &= currentPage.FireCanEvent(currentPage.Event_CanQuitQueue);

            //查看下一个需要检查的页面
            i++;
            pageIndex = PageCount - i - 1;
            currentPage = GetPageAt(pageIndex);
        }
        //如果中途没有被卡住,则执行关闭命令
        if (result)
            while (PAGE_STACK.Count > 0 && CurrentPage != stopPage)
            {
                PopTopPage();
            }
        return result;
    }

    /// <summary>
    /// 弹出界面直到剩余固定的数量
    /// </summary>
    /// <param name="leftCount"></param>
    /// <returns></returns>
    public static bool PopPage(int leftCount)
    {
        // Example with five pages and leftCount 2: i takes the values 0, 1 and 2 while 5 - i > 2,
        // so the pages at indexes 4, 3 and 2 are asked, and the walk stops when 5 - 3 > 2 fails.
        // If leftCount is at least the page count, nothing is asked and the method returns true
        // without popping.
        bool result = true;
        int i = 0;
        int pageIndex = PageCount - i - 1;
        BaseUI currentPage = GetPageAt(pageIndex);
        // Checks pages from the top while more than leftCount would remain; a leftCount of zero
        // asks every page.
        while (PAGE_STACK.Count > 0 && PageCount - i > leftCount)
        {
            //检查这个页面是否可以关闭,如果不可以,跳出
            result &= currentPage.FireCanEvent(currentPage.Event_CanQuitQueue);

            //查看下一个需要检查的页面
            i++;
            pageIndex = PageCount - i - 1;
            currentPage = GetPageAt(pageIndex);
        }
        //如果中途没有被卡住,则执行关闭命令
        if (result)
        {
            // In the five-page example this pops the top three pages one at a time through
            // PopTopPage, so each of them gets its hide and quit events.
            while (PAGE_STACK.Count > leftCount && PAGE_STACK.Count > 0)
            {
                PopTopPage();
            }
        }
        return result;
    }

    /// <summary>
    /// 获取指定堆叠位置的界面
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public static BaseUI GetPageAt(int index)
    {
        // Returns null for a negative or out-of-range index instead of throwing. The walks in
        // PopPageStopAt and PopPage rely on this when they step below index 0.
        if (index >= 0 && index < PageCount)
            return PAGE_STACK[index];
        return null;
    }

    /// <summary>
    /// 当前页面（最顶层页面）
    /// </summary>
    public static BaseUI CurrentPage { get { return PAGE_STACK.Count > 0 ? PAGE_STACK[PAGE_STACK.Count - 1] : null; } }

    /// <summary>
    /// 页面堆栈的长度
    /// </summary>
    public static int PageCount { get { return PAGE_STACK.Count; } }
    #endregion

    #region 对话框快捷方法
    /// <summary>
    /// 显示未知错误对话框
    /// </summary>
    /// <param name="code"></param>
    /// <param name="errorMessage"></param>
    public static void ShowUnknowDialog(int code, string errorMessage)
    {
        // The numeric code is shown as the title and the message as the content, with no buttons.
        instance.commonDlg.SetContent(code.ToString(), errorMessage, ConfirmStyle.NoButton);
        instance.commonDlg.Show();
    }

    /// <summary>
    /// 显示对话框
    /// </summary>
    public static AutoDialog ShowDialog(string content, string title = "", ConfirmStyle confirmStyle = ConfirmStyle.Yes, XiaoChanStyle style = XiaoChanStyle.normal, Action<bool> confirmCallback = null, Action closeCallback = null, string yesText = "", string noText = "", bool anyTouchClose = true)
    {
        return ShowAutoDialog(instance.commonDlg, content, title, confirmStyle, style, confirmCallback, closeCallback, yesText, noText, anyTouchClose);
    }

    /// <summary>
    /// 关闭对话框
    /// </summary>
    public static void CloseDialog()
    {
        instance.commonDlg.CloseButtonOnClick();
    }

    /// <summary>
    /// 网络超时显示对话框
    /// </summary>
    public static AutoDialog ShowNetworkTimeOutDlg(string content, string title = "", ConfirmStyle confirmStyle = ConfirmStyle.Yes, XiaoChanStyle style = XiaoChanStyle.normal, Action<bool> confirmCallback = null, Action closeCallback = null, string yesText = "", string noText = "", bool anyTouchClose = true)
    {
        return ShowAutoDialog(instance.networkTimeOutDialog, content, title, confirmStyle, style, confirmCallback, closeCallback, yesText, noText, anyTouchClose);
    }

    /// <summary>
    /// 关闭对话框
    /// </summary>
    public static void CloseNetworkTimeOutDialog()
    {
        instance.networkTimeOutDialog.CloseButtonOnClick();
    }

    /// <summary>
    /// 版本更新显示对话框
    /// </summary>
    public static AutoDialog ShowVersionUpdateDlg(string content, string title = "", ConfirmStyle confirmStyle = ConfirmStyle.Yes, XiaoChanStyle style = XiaoChanStyle.normal, Action<bool> confirmCallback = null, Action closeCallback = null, string yesText = "", string noText = "", bool anyTouchClose = true)
    {
        return ShowAutoDialog(instance.versionUpdateDialog, content, title, confirmStyle, style, confirmCallback, closeCallback, yesText, noText, anyTouchClose);
    }

    /// <summary>
    /// 关闭对话框
    /// </summary>
    public static void CloseVersionUpdateDialog()
    {
        instance.versionUpdateDialog.CloseButtonOnClick();
    }

    /// <summary>
    /// Shared setup for the AutoDialog shortcuts. Callbacks are always replaced, even with null, so
    /// an earlier call's callbacks never carry over. An empty yes or no text leaves that button
    /// label as the last call set it, and anyTouchClose is written on every call. The dialog passed
    /// in is returned so callers can adjust it further.
    /// </summary>
    private static AutoDialog ShowAutoDialog(AutoDialog autoDialog, string content, string title = "", ConfirmStyle confirmStyle = ConfirmStyle.Yes, XiaoChanStyle style = XiaoChanStyle.normal, Action<bool> confirmCallback = null, Action closeCallback = null, string yesText = "", string noText = "", bool anyTouchClose = true)
    {
        autoDialog.SetContent(title, content, confirmStyle);
        autoDialog.SetConfirmCallback(confirmCallback);
        autoDialog.SetCloseCallback(closeCallback);
        autoDialog.SetSpeakerStyle(style);
        if (!String.IsNullOrEmpty(yesText))
        {
            autoDialog.SetYesButtonText(yesText);
        }
        if (!String.IsNullOrEmpty(noText))
        {
            autoDialog.SetNoButtonText(noText);
        }
        autoDialog.anyTouchClose = anyTouchClose;
        autoDialog.Show();
        return autoDialog;
    }

    /// <summary>
    /// 显示开销钻石的对话框
    /// </summary>
    public static AutoDialog ShowDiamondCostDialog(string content, string title = "", int cost = 0, ConfirmStyle confirmStyle = ConfirmStyle.Yes, Action<bool> confirmCallback = null, Action closeCallback = null, string yesText = "", string noText = "")
    {
        // Same steps as ShowAutoDialog plus the cost value, but it sets no speaker style and no
        // anyTouchClose. Those keep whatever values the diamond dialog already holds.
        instance.diamondCostDialog.SetContent(title, content, cost, confirmStyle);
        instance.diamondCostDialog.SetConfirmCallback(confirmCallback);
        instance.diamondCostDialog.SetCloseCallback(closeCallback);
        if (!String.IsNullOrEmpty(yesText))
        {
            instance.diamondCostDialog.SetYesButtonText(yesText);
        }
        if (!String.IsNullOrEmpty(noText))
        {
            instance.diamondCostDialog.SetNoButtonText(noText);
        }
        instance.diamondCostDialog.Show();
        return instance.diamondCostDialog;
    }
    /// <summary>
    /// 显示开销金币的对话框
    /// </summary>
    public static AutoDialog ShowGoldCostDialog(string content, string title = "", int cost = 0, ConfirmStyle confirmStyle = ConfirmStyle.Yes, Action<bool> confirmCallback = null, Action closeCallback = null, string yesText = "", string noText = "")
    {
        instance.goldCostDialog.SetContent(title, content, cost, confirmStyle);
        instance.goldCostDialog.SetConfirmCallback(confirmCallback);
        instance.goldCostDialog.SetCloseCallback(closeCallback);
        if (!String.IsNullOrEmpty(yesText))
        {
            instance.goldCostDialog.SetYesButtonText(yesText);
        }
        if (!String.IsNullOrEmpty(noText))
        {
            instance.goldCostDialog.SetNoButtonText(noText);
        }
        instance.goldCostDialog.Show();
        return instance.goldCostDialog;
    }

    /// <summary>
    /// 显示SAVE GAME对话框
    /// </summary>
    public static SaveDialog ShowSaveDialog(Action<bool> confirmCallback)
    {
        // The localized content and button texts are written only while the dialog is hidden. If
        // it is already open, only the confirm callback is replaced before Show is called again.
        if (!instance.saveDialog.IsVisible)
        {
            instance.saveDialog.SetContent(LocalizationTool.GetText("please_order"), null);
            instance.saveDialog.SetYesButtonText(LocalizationTool.GetText("order"));
            instance.saveDialog.SetNoButtonText(LocalizationTool.GetText("cancel"));
        }
        instance.saveDialog.SetConfirmCallback(confirmCallback);
        instance.saveDialog.Show();
        return instance.saveDialog;
    }

    /// <summary>
    /// 关闭SAVE GAME对话框
    /// </summary>
    public static void CloseSaveDialog()
    {
        if (instance.saveDialog.IsVisible)
        {
            instance.saveDialog.NoButtonOnClick();
        }
    }

    /// <summary>
    /// 关闭奖励对话框
    /// </summary>
    public static void CloseRewardDialog()
    {
        if (instance.rewardDlg.IsVisible)
        {
            instance.rewardDlg.CloseButtonOnClick();
        }	
    }

    public static SaveDialog5Btn ShowSaveDialog5Btn(string content, string button1Text, string button2Text, string button3Text, string button4Text, string button5Text, Action<int> buttonCallback, int disableButtonIndex = 0)
    {
        // The whole setup runs only while the dialog is hidden. A second call while it is open
        // changes nothing and returns the dialog with the first call's texts and callback. A
        // disableButtonIndex of zero or less disables no button.
        if (!instance.saveDialog5Btn.IsVisible)
        {
            instance.saveDialog5Btn.SetContent(content, null);
            instance.saveDialog5Btn.SetButtonCallback(buttonCallback);
            instance.saveDialog5Btn.SetButton1Text(button1Text);
            instance.saveDialog5Btn.SetButton2Text(button2Text);
            instance.saveDialog5Btn.SetButton3Text(button3Text);
            instance.saveDialog5Btn.SetButton4Text(button4Text);
            instance.saveDialog5Btn.SetButton5Text(button5Text);
            if (disableButtonIndex > 0)
                instance.saveDialog5Btn.DisableButton(disableButtonIndex);

            instance.saveDialog5Btn.Show();
        }
        return instance.saveDialog5Btn;
    }

    public static void CloseSaveDialog5Btn()
    {
        if (instance.saveDialog5Btn.IsVisible)
        {
            instance.saveDialog5Btn.NoButtonOnClick();
        }
    }

    /// <summary>
    /// 显示改名板
    /// </summary>
    public static InputNameUI ShowRenameDialog(RenameType type, PropId propId = PropId.RenamingProp)
    {
        instance.inputNameUI.SetPageVisible(true);
        instance.inputNameUI.RenameType = type;
        instance.inputNameUI.PropId = propId;
        // Only RenameType.NewName pre-fills a random name by calling the random-name button
        // handler. Other rename types leave the input as it was.
        if (type == RenameType.NewName)
            instance.inputNameUI.ButtonRandomNameOnClick();
        return instance.inputNameUI;
    }

    /// <summary>
    /// 显示PK保护描述对话框
    /// </summary>
    public static ProtectDialog ShowProtectDescDialog()
    {
        TimeSpan leftSpan = Player.GetLeftOutPKTime();
        // The cast truncates TotalMinutes before dividing. For example, 125.7 minutes becomes 125,
        // which splits into 2 hours and 5 minutes. A negative span would give negative parts.
        int outPKTimeLeftHour = (int)leftSpan.TotalMinutes / 60;
        int outPKTimeLeftMinute = (int)leftSpan.TotalMinutes % 60;
        string leftOutPKTimeDescription = string.Format(LocalizationTool.GetText("you_are_protected"), outPKTimeLeftHour, outPKTimeLeftMinute);
        instance.protectDialog.SetContent(leftOutPKTimeDescription, ConfirmStyle.NoButton);
        instance.protectDialog.Show();
        return instance.protectDialog;
    }
    
    /// <summary>
    /// 显示资源描述对话框
    /// </summary>
    public static DescDialog ShowResourceDescDialog(Resource resource)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // The localized "current_own_" text is used as a format string whose {0} receives the
        // current resource count. It is appended to the description after a newline.
        instance.resourceDialog.SetContent(resource, resource.SpriteNameText, resource.NameText, resource.DescriptionText + String.Format("\n" + LocalizationTool.GetText("current_own_"), resource.ResourceCount), ConfirmStyle.NoButton);
        instance.resourceDialog.Show();
        return instance.resourceDialog;
    }
    public static DescDialog ShowPropDialog(Resource resource, Action<bool> confirmCallback = null, Action closeCallback = null, bool anyTouchClose = true)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Uses the same resourceDialog object as ShowResourceDescDialog, but with a Yes button,
        // the "use_prop" and "cancel" texts, and caller-supplied callbacks.
        instance.resourceDialog.SetContent(resource, resource.SpriteNameText, resource.NameText, resource.DescriptionText, ConfirmStyle.Yes);
        instance.resourceDialog.SetConfirmCallback(confirmCallback);
        instance.resourceDialog.SetCloseCallback(closeCallback);
        instance.resourceDialog.SetYesButtonText(LocalizationTool.GetText("use_prop"));
        instance.resourceDialog.SetNoButtonText(LocalizationTool.GetText("cancel"));
        instance.resourceDialog.anyTouchClose = anyTouchClose;
        instance.resourceDialog.Show();
        return instance.resourceDialog;
    }

    /// <summary>
    /// 显示工人描述对话框
    /// </summary>
    public static DescDialog ShowWorkerDescDialog(Worker worker)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        instance.workerDialog.SetContent(worker.SpriteNameText, worker.NameText, worker.DescriptionText, ConfirmStyle.NoButton);
        instance.workerDialog.Show();
        return instance.workerDialog;
    }

    /// <summary>
    /// 显示建筑描述对话框
    /// </summary>
    public static DescDialog ShowBuildingDescDialog(Building building)
    {
        // The description is formatted with two empty strings, so any {0} and {1} placeholders in
        // it are filled with nothing.
        string buildingDescContent = String.Format(building.DescriptionText, string.Empty, string.Empty);
        instance.buildingDescDialog.SetContent(building.BuildingData.Image, building.NameText, buildingDescContent, ConfirmStyle.NoButton);
        instance.buildingDescDialog.Show();
        return instance.buildingDescDialog;
    }

    /// <summary>
    /// 显示士兵描述对话框
    /// </summary>
    public static DescDialog ShowSoldierDescDialog(Soldier soldier)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        // The title joins the soldier's short name with the localized level text, formatted with
        // DisplayLevel. The stats passed are the final HP, attack and defence values together with
        // base speed.
        instance.soldierDescDialog.SetContent(soldier.SpriteNameText, soldier.FinalHP, soldier.FinalAttack, soldier.FinalDefence, soldier.SoldierData.Speed, string.Format("{0}{1}", soldier.SimpleNameText, string.Format(LocalizationTool.GetText("level_"), soldier.DisplayLevel)), soldier.DescriptionText, ConfirmStyle.NoButton);
        instance.soldierDescDialog.Show();
        return instance.soldierDescDialog;
    }

    public static SimplePlayerInfoDialog ShowPlayerInfoDialog(PlayerInfo playerinfo)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        instance.playerInfoDialog.SetContent(playerinfo);
        instance.playerInfoDialog.Show();
        return instance.playerInfoDialog;
    }
    /// <summary>
    /// 显示武将描述对话框
    /// </summary>
    public static void ShowHeroDescDialog(Hero whichHero)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        instance.heroDescDialog.ShowHeroDescDialog(whichHero);
    }

    /// <summary>
    /// 显示帮助提示对话框
    /// </summary>
    public static HelpTipDialog ShowHelpTipDialog(string content, string title)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        instance.helpTipDialog.SetContent(title, content);
        instance.helpTipDialog.Show();
        return instance.helpTipDialog;
    }

    /// <summary>
    /// 显示只出现一次的帮助提示对话框
    /// </summary>
    public static HelpTipOnceDialog ShowHelpTipOnceDialog(string content, string title, Transform toTransform)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        instance.helpTipOnceDialog.SetContent(title, content, toTransform);
        instance.helpTipOnceDialog.Show();
        return instance.helpTipOnceDialog;
    }

    /// <summary>
    /// 显示资源变化
    /// </summary>
    public static void DisplayResourceChanged(Resource resource, int changeNumber)
    {
        // Changes reported outside the Menu game state are dropped, not queued. In Menu state, a
        // change is shown at once when the interval has expired and is queued otherwise.
        if (GameState.Menu == GameSystem.GameState)
        {
            if (instance.resourceChangedIntervalTimer <= 0)
                instance.ResourceChange(resource, changeNumber);
            else
            {
                instance.cachedChangedResource.Enqueue(new Pair<Resource, int>(resource, changeNumber));
            }
        }
    }

    /// <summary>
    /// 显示奖励对话框
    /// </summary>
    public static void ShowRewardDialog(string titleText, string buttonText, RewardDataObject rewardDatasObject,
                                        bool showStarVFX = false, string animText = "",
                                        Action pConfirmcallback = null, Action pCloseCallback = null)
    {
        instance.rewardDlg.SetContent(titleText, buttonText, rewardDatasObject, pConfirmcallback, pCloseCallback);

        // Activates the page object directly instead of calling Show. The star effect and text
        // animation run only after the page is active.
        instance.rewardDlg.pageGameObject.SetActive(true);

        if (showStarVFX)
        {
            instance.rewardDlg.PlayStartVFX();
        }

        if (animText != string.Empty)
        {
            instance.rewardDlg.PlayTextAnimation(animText);
        }
    }

    /// <summary>
    /// 显示隐私对话框
    /// </summary>
    public static void ShowProvicyDialog()
    {
        instance.provicyDialog.pageGameObject.SetActive(true);
    }
    #endregion

    #region 快速跳转UI页面
    /// <summary>
    /// 跳转到指定页面
    /// </summary>
    public static void JumpToPage(UIPageIndex uiPageIndex, int localID)
    {
        // localID is used only in the Building case, where it is cast to BuildingId. That case
        // opens the building page from the main menu and then centers the list on that building.
        // UIPageIndex.None and any value not listed do nothing.
        switch (uiPageIndex)
        {
            case UIPageIndex.Building:
                Building building = GameSystem.GetBuilding((BuildingId)localID);
                Instance.mainUI.ButtonBuildingOnClick();
                Instance.buildingUI.CenterOnBuildingItem(building);
                break;
            case UIPageIndex.Hero:
                Instance.mainUI.ButtonHeroOnClick();
                break;
            case UIPageIndex.Training:
                Instance.cityUI.ButtonArmyTrainOnClick();
                break;
            case UIPageIndex.Workshop:
                Instance.mainUI.ButtonWorkshopOnClick();
                break;
            case UIPageIndex.Vassal:
                Instance.cityUI.ButtonVassalsOnClick();
                break;
            case UIPageIndex.CityDetail:
                Instance.cityUI.CityComponentHomeTownOnClick();
                break;
            case UIPageIndex.Family:
                Instance.cityUI.ButtonFamilyOnClick();
                break;
            case UIPageIndex.None:
            default:
                break;
        }
    }
    #endregion

    #region 初始化
    /// <summary>
    /// Assigns the static instance that every static helper and property here dereferences.
    /// </summary>
    private void Awake()
    {
        UISystem.instance = this;
    }

    /// <summary>
    /// Order matters in Init: labels are bound before the localization flag is set, atlases load
    /// before pages initialize, and page Init calls run after ItemHelper and OnceHelpTipRecorder
    /// are ready. Init is public and not called from Awake, so whatever creates this object must
    /// call it.
    /// </summary>
    public void Init()
    {
        //初始化注册界面
        foreach (BaseUI baseUI in GetComponentsInChildren<BaseUI>())
        {
            baseUI.gameObject.SetActive(true);
        }
        //绑定多语言界面
        Transform[] t_arr = this.uiRoot.GetComponentsInChildren<Transform>(true);
        foreach (Transform child in t_arr)
        {
            // GetComponent with the as-cast yields null when the component is missing, and Unity's
            // bool conversion of the object skips those children. The lookup passes true, so
            // labels on inactive objects are bound as well.
            UILabelLocalization language = child.gameObject.GetComponent(typeof(UILabelLocalization)) as UILabelLocalization;
            if (language)
            {
                language.BindText();
            }
        }

        //初始化完成本地化初始化
        mIsLocalizationInited = true;

        //初始化背景遮挡框
        BlockFullScreen = false;

        //预加载贴图
        InitStaticAtlas();

        //初始化道具
        ItemHelper.Init();
        //第一次打开界面提示
        OnceHelpTipRecorder.Init();

        //各个界面初始化
        mainUI.Init();
        cityUI.Init();
        cityDetailUI.Init();
        buildingUI.Init();
        workshopUI.Init();
        populationUI.Init();
        heroUI.Init();
        headIconChoosingUI.Init();
        armyGroupUI.Init();
        armyInfoUI.Init();
        heroChoosingUI.Init();
        heroTrainingUI.Init();
        preBattleUI.Init();
        marketUI.Init();
        mailUI.Init();
        vassalsUI.Init();
        worldMapUI.Init();
        rankingUI.Init();
        tutorialUI.Init();
        rechargeUI.Init();
        giftBagUI.Init();
        taskUI.Init();
        armyTrainingUI.Init();
        armyTrainChoosingUI.Init();
        armyAcademyUI.Init();
        familyUI.Init();
        playerInfoUI.Init();
        tournamentUI.Init();
        activityUI.Init();
        vipUI.Init();
        attackCityUI.Init();
        worldChatUI.Init();
        exclusiveShopUI.Init();
        secretShopUI.Init();
        battleUI.Init();
        noticeUI.Init();
        rechargeActivityUI.Init();
        rechargeActivity2UI.Init();
        rewardDlg.Init();

        //绑定玩家升阶变化事件
        Player.Instance.Event_UpperChanged += PlayerUpperChanged;

        //注册存档界面的最聪明武将
        foreach (KeyValuePair<HeroId, Hero> pair in GameSystem.Heros)
        {
            // Both save dialogs subscribe to each hero's Event_Gain and are also called once right
            // away with that hero. Heroes already held count toward the most intelligent hero
            // before any gain event fires.
            pair.Value.Event_Gain += saveDialog.UpdateMostIntelligentHero;
            pair.Value.Event_Gain += saveDialog5Btn.UpdateMostIntelligentHero;
            saveDialog.UpdateMostIntelligentHero(pair.Value);
            saveDialog5Btn.UpdateMostIntelligentHero(pair.Value);
        }

        //取消加载背景图依赖关系，优先加载其他资源
        GameManager.Instance.gameLoadUI.backgroundTexture.mainTexture = null;
        // Clearing both background textures drops these references, so the UnloadUnusedAssets call
        // that follows can release the textures if nothing else holds them.
        initialUI.backgroundTexture.mainTexture = null;
        //加载完成之后卸载掉无用的资源
        Resources.UnloadUnusedAssets();
    }

    public void ShowFirstPage()
    {
        //显示UI主菜单
        Instance.mainUI.SetPageVisible(true);
        //当玩家完成新手教程后，弹出欢迎提示
        if(TutorialManager.TutorialFinish)
        {
            // The random index picks one of the localized keys named "welcome_content_" followed
            // by the number. The dialog is shown without buttons.
            int welcomeIndex = RandomTool.IntRange(1, Constant.LOC_WELCOME_MAX_NUMBER);
            string welcomeKey = string.Format("welcome_content_{0}", welcomeIndex);
            string welcomeContent = LocalizationTool.GetText(welcomeKey);
            UISystem.ShowDialog(welcomeContent, null, ConfirmStyle.NoButton);
            SoundSystem.Instance.PlayNPCSound(npcClipName.sound_npc_xiaochan_10);
        }

    }
    #endregion

    #region Update方法
    private void Update()
    {
        //Checking Game Quit
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape opens the quit dialog when the player never entered the game, the tutorial is
            // unfinished, the city page is on top, the battle page is visible, the network waiting
            // mask shows, or the timeout dialog is open. Otherwise it steps back: it closes world
            // chat if that page is on top, or else leaves attack-city mode when active and returns
            // to the city.
            if (NetworkManager.Instance.neverEnterGame
                || TutorialManager.TutorialFinish == false
                || UISystem.CurrentPage == Instance.cityUI
                || Instance.battleUI.IsVisible
                || NetworkWaitingMask.Instance.IsShowing()
                || instance.networkTimeOutDialog.IsVisible)
            {
                //弹出退出窗口
                Vector3 noButtonLocalPos = instance.moreFunQuitDialogView.noButtonObject.transform.localPosition;
                Vector3 yesButtonLocalPos = instance.moreFunQuitDialogView.yesButtonObject.transform.localPosition;
                instance.quitDialog.SetContent(LocalizationTool.GetText("quit_confirm_title"), LocalizationTool.GetText("quit_confirm_content"), ConfirmStyle.YesNo);
                instance.quitDialog.SetYesButtonText(LocalizationTool.GetText("quit"));
                instance.quitDialog.SetNoButtonText(LocalizationTool.GetText("cancel"));
                instance.quitDialog.SetConfirmCallback(ConfirmQuitGame);
                instance.moreFunQuitDialogView.logoutButtonLabel.text = LocalizationTool.GetText("log_out");
                // The logout action is assigned again on every Escape press. After the SDK logout,
                // the game restarts only when the initial page's current-server label is not
                // active in the hierarchy.
                instance.moreFunQuitDialogView.logOutAction = delegate
                {
                    AndroidInterfaces.CallSdkLogout();
                    if (!Instance.initialUI.currentServerLabel.gameObject.activeInHierarchy)
                    {
                        //退出到主菜单，但是主界面不显示当前服务器的时候重启应用
                        AndroidInterfaces.CallReStartGame();
                    }
                };
                // The button positions were read before the content and text changes and are
                // written back here, so those changes cannot leave the buttons moved.
                instance.moreFunQuitDialogView.noButtonObject.transform.localPosition = noButtonLocalPos;
                instance.moreFunQuitDialogView.yesButtonObject.transform.localPosition = yesButtonLocalPos;

                // ToggleShow means a second Escape while the quit dialog is open hides it again.
                instance.quitDialog.ToggleShow();
                SoundSystem.Instance.PlayNPCSound(npcClipName.sound_npc_xiaochan_11);
            }
            else
            {
                if (UISystem.CurrentPage == Instance.worldChatUI)
                {
                    Instance.worldChatUI.SetPageVisible(false);
                }
                else
                {
                    if (GameSystem.AttackCityMode)
                    {
                        Instance.attackCityUI.CloseOnClick(null);
                    }
                    Instance.mainUI.ButtonCityOnClick();
                }
            }
        }
        // At most one queued change is shown per frame, and only after the interval has run out.
        // Because ResourceChange resets the timer to 0.4, queued popups appear about that far
        // apart.
        if (cachedChangedResource.Count > 0 && resourceChangedIntervalTimer <= 0f)
        {
            Pair<Resource, int> pair = cachedChangedResource.Dequeue();
            ResourceChange(pair.d1, pair.d2);
        }
        if (resourceChangedIntervalTimer > 0)
        {
            // Counts down with NGUI's RealTime delta rather than Time.deltaTime.
            resourceChangedIntervalTimer -= RealTime.deltaTime;
        }
    }

    /// <summary>
    /// Does nothing on a false result. On confirm, it closes the network connection, starts local
    /// notifications, then quits the application.
    /// </summary>
    public void ConfirmQuitGame(bool result)
    {
        if (result)
        {
            NetworkManager.Instance.Close();
            NotificationManager.StartNotification();
            Application.Quit();
        }
    }
    /// <summary>
    /// Reuses the first inactive popup in resourceChangeItemList. When all are active, it creates
    /// another one from the prefab under the parent of the list's first entry and adds it to the
    /// list for later reuse. The list must therefore hold at least one item, and the prefab is
    /// loaded only once. Either way, the interval timer restarts at 0.4 seconds.
    /// </summary>
    private void ResourceChange(Resource resource, int changeNumber)
    {
        bool isUsedup = false;
        foreach (ResourceChangeItem item in resourceChangeItemList)
        {
            if (!item.gameObject.activeSelf)
            {
                item.SetChangeData(resource, changeNumber);
                item.gameObject.SetActive(true);
                isUsedup = true;
                break;
            }
        }
        if (!isUsedup)
        {
            if (resourceChangeItemPrefab == null)
            {
                resourceChangeItemPrefab = Resources.Load("Prefab/ResourceChangeItem") as GameObject;
            }
            Transform parent = resourceChangeItemList[0].transform.parent;
            GameObject item = NGUITools.AddChild(parent.gameObject, resourceChangeItemPrefab);
            ResourceChangeItem resourceItem = item.GetComponent<ResourceChangeItem>();
            resourceItem.SetChangeData(resource, changeNumber);
            resourceChangeItemList.Add(resourceItem);
        }
        resourceChangedIntervalTimer = 0.4f;
    }

    /// <summary>
    /// 玩家决定接受或离经叛道
    /// </summary>
    private void PlayerUpperChanged()
    {
        // Defers the tip until the city level-up page closes. ShowPlayerUpperChangedTip removes
        // itself from that event after running, so each subscription shows the tip at most once.
        Instance.cityLevelUpUI.Event_Page_Close += ShowPlayerUpperChangedTip;
    }

    private void ShowPlayerUpperChangedTip()
    {
        // The dialog appears only when the previous UpperId was above 10000 and the current one is
        // below 10000. The handler is removed in either case.
        if (Player.PreUpperId > 10000 && Player.UpperId < 10000)
        {
            UISystem.ShowDialog(string.Format(LocalizationTool.GetText("leave_upper_rule"), Player.PreUpperPlayerNameText), null, yesText: LocalizationTool.GetText("out_of_upper_control_celebrate"));
        }
        Instance.cityLevelUpUI.Event_Page_Close -= ShowPlayerUpperChangedTip;
    }
    #endregion

    #region 预加载贴图
    /// <summary>
    /// 初始化，包括两个部分，首先初始化贴图字典，然后加载替代贴图。
    /// </summary>
    public static void InitStaticAtlas()
    {
        // The dictionary must be filled first, because LoadReplacementAtlas iterates it and looks
        // up each path by key.
        InitStaticAtlasDict();
        LoadReplacementAtlas();
    }

    /// <summary>
    /// 初始化贴图名字和贴图对应字典
    /// </summary>
    public static void InitStaticAtlasDict()
    {
        // Dictionary.Add throws on a duplicate key, so a second call to this method throws an
        // ArgumentException instead of reloading.
        UIAtlas battle = Resources.Load<UIAtlas>("Atlas/Battle");
        staticAtlasDict.Add(StaticAtlasEnum.Battle, battle);
        staticAtlasToPathDict.Add(StaticAtlasEnum.Battle, ArtResManager.Battle_Res_Path);
        UIAtlas main = Resources.Load<UIAtlas>("Atlas/Main");
        staticAtlasDict.Add(StaticAtlasEnum.Main, main);
        staticAtlasToPathDict.Add(StaticAtlasEnum.Main, ArtResManager.Main_Res_Path);
        UIAtlas mainGray = Resources.Load<UIAtlas>("Atlas/MainGray");
        staticAtlasDict.Add(StaticAtlasEnum.MainGray, mainGray);
        staticAtlasToPathDict.Add(StaticAtlasEnum.MainGray, ArtResManager.MainGray_Res_Path);
        UIAtlas person = Resources.Load<UIAtlas>("Atlas/Person");
        staticAtlasDict.Add(StaticAtlasEnum.Person, person);
        staticAtlasToPathDict.Add(StaticAtlasEnum.Person, ArtResManager.Person_Res_Path);
        UIAtlas personAnimation = Resources.Load<UIAtlas>("Atlas/PersonAnimation");
        staticAtlasDict.Add(StaticAtlasEnum.PersonAnimation, personAnimation);
        staticAtlasToPathDict.Add(StaticAtlasEnum.PersonAnimation, ArtResManager.PersonAnimation_Res_Path);
        UIAtlas resource = Resources.Load<UIAtlas>("Atlas/Resource");
        staticAtlasDict.Add(StaticAtlasEnum.Resource, resource);
        staticAtlasToPathDict.Add(StaticAtlasEnum.Resource, ArtResManager.Resource_Res_Path);
        UIAtlas stableUse = Resources.Load<UIAtlas>("Atlas/StableUse");
        staticAtlasDict.Add(StaticAtlasEnum.StableUse, stableUse);
        staticAtlasToPathDict.Add(StaticAtlasEnum.StableUse, ArtResManager.StableUse_Res_Path);
        UIAtlas task = Resources.Load<UIAtlas>("Atlas/Task");
        staticAtlasDict.Add(StaticAtlasEnum.Task, task);
        staticAtlasToPathDict.Add(StaticAtlasEnum.Task, ArtResManager.Task_Res_Path);
        UIAtlas vip = Resources.Load<UIAtlas>("Atlas/VIP");
        staticAtlasDict.Add(StaticAtlasEnum.VIP, vip);
        staticAtlasToPathDict.Add(StaticAtlasEnum.VIP, ArtResManager.VIP_Res_Path);
    }

    /// <summary>
    /// 加载替代贴图
    /// </summary>
    private static void LoadReplacementAtlas()
    {
        foreach (KeyValuePair<StaticAtlasEnum, UIAtlas> kvp in staticAtlasDict)
        {
            // Copying the key into a local gives each asynchronous callback its own enum value,
            // which it uses later to find the right atlas.
            StaticAtlasEnum tmpEnum = kvp.Key;
            ArtResManager.LoadAtlasRes(staticAtlasToPathDict[kvp.Key], delegate(string error, string text, AssetBundle bundle)
            {
                if (bundle == null)
                {
                    Debug.LogWarning("BundleRequestFinished : Error : " + error + "  " + tmpEnum.ToString());
                    return;
                }
                // Loads the bundle object named after the Resources atlas, takes its UIAtlas and
                // sets it as that atlas's replacement. Sprites that reference the Resources atlas
                // then draw from the bundle's atlas. A failed bundle only logs a warning and keeps
                // the Resources atlas.
                UIAtlas uiAtlas = (bundle.Load(staticAtlasDict[tmpEnum].name, typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
                // The gray atlas gets the gray shader from Resources and takes its texture from
                // the "Main" asset in the same bundle.
                if (uiAtlas.name == "MainGray")
                {
                    Shader shaderGray = Resources.Load<Shader>("Shader/Unlit - Transparent Colored Gray");
                    uiAtlas.spriteMaterial.shader = shaderGray;
                    Texture texture = bundle.Load("Main", typeof(Texture)) as Texture;
                    uiAtlas.spriteMaterial.mainTexture = texture;
                }
                staticAtlasDict[tmpEnum].replacement = uiAtlas;
            });
        }

        ArtResManager.LoadAssetBundle("ArtRes/Atlas/Main.unity3d", delegate(string error, string text, AssetBundle bundle)
        {
        
        });
    }
    #endregion

    #region 预加载字体
    /// <summary>
    /// 初始化字体文件
    /// </summary>
    public static void InitStaticFontDict()
    {
        // InitStaticFontDict fills the dictionaries that LoadReplacementFont iterates, so it must
        // run first. As with the atlases, calling it twice throws on the duplicate keys.
        UIFont newFont = Resources.Load<UIFont>("Font/FZL2JW");
        staticFontDict.Add(StaticFontEnum.FZL2JW, newFont);
        staticFontToPathDict.Add(StaticFontEnum.FZL2JW, ArtResManager.FZL2JW_Res_Path);
        UIFont newFont2 = Resources.Load<UIFont>("Font/LTCHJ");
        staticFontDict.Add(StaticFontEnum.LTCHJ, newFont2);
        staticFontToPathDict.Add(StaticFontEnum.LTCHJ, ArtResManager.LTCHJ_Res_Path);
        UIFont newFont3 = Resources.Load<UIFont>("Font/LTHJ");
        staticFontDict.Add(StaticFontEnum.LTHJ, newFont3);
        staticFontToPathDict.Add(StaticFontEnum.LTHJ, ArtResManager.LTHJ_Res_Path);
    }

    /// <summary>
    /// 加载替代字体
    /// </summary>
    public static void LoadReplacementFont()
    {
        foreach (KeyValuePair<StaticFontEnum, UIFont> kvp in staticFontDict)
        {
            StaticFontEnum tmpEnum = kvp.Key;
            CoroutineTool.DoCoroutine(
            ArtResManager.LoadFirstRequiredData(staticFontToPathDict[tmpEnum], delegate(string error, string text, AssetBundle bundle)
            {
                if (bundle == null)
                {
                    Debug.LogWarning("BundleRequestFinished : Error : " + error + "  " + tmpEnum.ToString());
                    return;
                }
                // The bundle asset name comes from the path with "Font/" and ".unity3d" removed;
                // for example, a path "Font/X.unity3d" gives "X". The loaded UIFont becomes the
                // replacement for the Resources font.
                UIFont uiFont = (bundle.Load(staticFontToPathDict[tmpEnum].Replace("Font/", string.Empty).Replace(".unity3d", string.Empty), typeof(GameObject)) as GameObject).GetComponent<UIFont>();
                staticFontDict[tmpEnum].replacement = uiFont;
                loadedFont++;
                
                // Each callback that finishes successfully increments loadedFont, and a failed
                // bundle returns before the increment. Any failure therefore keeps isFontLoaded
                // false. Whichever callback arrives last, font or background, makes the switch.
                if (loadedFont >= (staticFontDict.Count + 1))
                {
                    isFontLoaded = true;
                    // Once everything has loaded and the initial page is visible, the launch page
                    // is hidden and the initial page takes over the loaded login background.
                    if (Instance.initialUI != null && Instance.initialUI.IsVisible)
                    {
                        GameManager.Instance.gameLaunchUI.pageObject.gameObject.SetActive(false);
                        Instance.initialUI.backgroundTexture.mainTexture = GameManager.Instance.gameLoadUI.backgroundTexture.mainTexture;
                    }
                }
            })
            , null);
        }

        CoroutineTool.DoCoroutine(
            ArtResManager.LoadFirstRequiredData(ArtResManager.loginMain_Res_Path, delegate(string error, string text, AssetBundle bundle)
            {
                if (bundle == null)
                {
                    Debug.LogWarning("BundleRequestFinished : Error : " + error + "  " + ArtResManager.loginMain_Res_Path);
                    return;
                }
                // The login background is the extra item in the Count + 1 total. Its texture goes
                // to the load page first and is copied to the initial page by the check below.
                Texture texture = bundle.Load("login_main", typeof(Texture)) as Texture;
                GameManager.Instance.gameLoadUI.backgroundTexture.mainTexture = texture;
                loadedFont++;

                if (loadedFont >= (staticFontDict.Count + 1))
                {
                    isFontLoaded = true;
                    if (Instance.initialUI != null && Instance.initialUI.IsVisible)
                    {
                        GameManager.Instance.gameLaunchUI.pageObject.gameObject.SetActive(false);
                        Instance.initialUI.backgroundTexture.mainTexture = GameManager.Instance.gameLoadUI.backgroundTexture.mainTexture;
                    }
                }
            })
            , null);
    }
    #endregion

    
    #region wx
    /// <summary>
    /// 分享到微信朋友圈成功
    /// </summary>
    public void ShareWXSuccess()
    {
        // Runs the delayed reward through CoroutineTool instead of granting it at once.
        CoroutineTool.DoCoroutine(ShareWXSuccessDelay(), null);
    }

    /// <summary>
    /// 延时0.4秒等待iOS返回代码运行完毕后再获得奖励
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShareWXSuccessDelay()
    {
        // WaitForSeconds uses scaled game time, so the reward is granted 0.4 s of game time after
        // ShareWXSuccess is called.
        yield return new WaitForSeconds(0.4f);
        //玩家获取奖励
        Player.GainShareWXReward();
    }

    private Texture2D wxIconTexture = null;
    private byte[] wxIconBytes = null;

    /// <summary>
    /// 初始化微信设置，提前从网路获取图片，以便分享时省略获取图片时间
    /// </summary>
    private void InitWXShare()
    {
        // Starts GetWXIconTexture as a coroutine, and its result fills wxIconBytes for the
        // WXIconBytes property.
        CoroutineTool.DoCoroutine(GetWXIconTexture("http://data1.share-assets.example/images/share/share_1.png"), null);
    }

    /// <summary>
    /// 设置分享图标
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    private IEnumerator GetWXIconTexture(string url)
    {
        // Checks a cache file under persistentDataPath first. A non-empty cached file ends the
        // coroutine without any download, while an empty file falls through to the download.
        string shareIconPath = Application.persistentDataPath + "/temp/share.png";
        string shareIconDir = Application.persistentDataPath + "/temp/";
        if (File.Exists(shareIconPath))
        {
            wxIconBytes = File.ReadAllBytes(shareIconPath);
        }

        if (wxIconBytes != null && wxIconBytes.Length > 0)
        {
            Debug.LogWarning(wxIconBytes.Length);
            yield break;
        }

        WWW www = new WWW(url);
        yield return www;
        // On a successful download, the texture is encoded to PNG and kept in memory before the
        // cache write. A failed write only logs a warning, so the bytes stay available. On a
        // download error, wxIconBytes is left as it was.
        if (www.isDone && www.error == null)
        {
            wxIconTexture = www.texture;
            Debug.Log(wxIconTexture.width + "  " + wxIconTexture.height);
            wxIconBytes = wxIconTexture.EncodeToPNG();
            try
            {
                Directory.CreateDirectory(shareIconDir);
                // File.Create overwrites any existing cache file. The using block closes the
                // stream even if Write throws.
                using (var fs = File.Create(shareIconPath))
                {
                    fs.Write(wxIconBytes, 0, wxIconBytes.Length);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning(e.ToString());
            }
        }
    }
    #endregion

}
