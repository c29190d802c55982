/*
 * Shows a city level-up panel listing the buildings and soldier types unlocked at a level along
 * with before and after caps, inside a scroll that unrolls and rolls up through position tweens.
 * ShowCityLevelUpContent fills the labels and item slots, then starts the expand tween. The
 * collapse button runs the collapse tween, which hides the page and raises Event_Page_Close only
 * if the panel was not opened as a preview. isLastOpenPreview carries that choice from opening to
 * closing. Tutorial steps advance when the open tween ends and when the page leaves the quit
 * queue.
 */
using UnityEngine;
using System;
using SLGSanGuo.DataClass;

public class CityLevelUpUI : BaseUI {
    public GameObject scrollTop;               //用來決定開啟及閉合的距離
    public GameObject scrollBottom;            //用來記錄開啟時的位置
    public UILabel titleLabel;
    public UILabel subCityMaxLabel;
    public UILabel heroSlotMaxlabel;
    public UILabel armySoldierMaxLabel;
    public SimpleBuildingItem[] buildingItems;
    public SimpleSoldierItem[] soldierItems;
    public UIGrid unlockBuildingGrid;
    public UIGrid unlockSoldierGrid;
    public UnityEngine.ParticleSystem vfxStar;        //升級特效
    [HideInInspector]
    public Action Event_Page_Close;
    /// <summary>
    /// Overwritten on every open and read only after the collapse tween finishes.
    /// </summary>
    bool isLastOpenPreview = true;

    void Start() {
        // Registers this panel with UISystem and starts it hidden; HandleThisQuitQueue then runs
        // whenever the page quits the queue.
        UISystem.Instance.cityLevelUpUI = this;
        pageGameObject.SetActive(false);
        Event_QuitQueue += HandleThisQuitQueue;

        // Passing true also finds labels on inactive children, so both headers get the white
        // outline even while hidden.
        UILabel[] uiLabels = unlockBuildingGrid.transform.parent.gameObject.GetComponentsInChildren<UILabel>(true);
        for (int i = 0; i < uiLabels.Length; i++) {
            if (uiLabels[i].gameObject.name == "Text_UnlockBuilding" ||
                uiLabels[i].gameObject.name == "Text_UnlockSoldier") {
                uiLabels[i].effectStyle = UILabel.Effect.Outline;
                uiLabels[i].effectColor = Color.white;
            }
        }
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0) {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible) {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_page_1);
        }
    }

    public void ShowCityLevelUpContent(int cityLevel, bool isPreview) {
        isLastOpenPreview = isPreview;
        SetPageVisible(true, 0, 0);

        // The caps compare two levels, e.g. opening level 3 shows level 2's limits on the left and
        // level 3's on the right.
        CityLevelData curData = DataManager.GetCityLevelData(cityLevel);
        CityLevelData lastData = DataManager.GetCityLevelData(cityLevel - 1);

        if (isPreview) {
            titleLabel.text = string.Format("{0}({1})", City.GetCityLevelNameText(cityLevel),
                LocalizationTool.GetText("preview"));
            vfxStar.gameObject.SetActive(false);
        }
        else {
            titleLabel.text = City.GetCityLevelNameText(cityLevel);
            vfxStar.gameObject.SetActive(true);
            vfxStar.Play();
        }

        int index = 0;

        //Building
        foreach (var item in buildingItems) {
            // Hide every slot first so slots filled by an earlier, longer unlock list don't stay
            // visible; the unlock list then fills slots from index 0 and needs no more entries
            // than buildingItems has.
            item.gameObject.SetActive(false);
        }
        foreach (int id in curData.UnlockBuildingArray) {
            buildingItems[index].Building = GameSystem.Buildings[(BuildingId)id];
            buildingItems[index].gameObject.SetActive(true);
            index++;
        }
        // Makes the grid lay out only the active slots again on its next update.
        unlockBuildingGrid.repositionNow = true;

        //Soldier
        index = 0;
        foreach (var item in soldierItems) {
            item.gameObject.SetActive(false);
        }
        foreach (int id in curData.UnlockSoldierArray) {
            soldierItems[index].Soldier = GameSystem.Soldiers[(SoldierId)id];
            soldierItems[index].gameObject.SetActive(true);
            index++;
        }
        unlockSoldierGrid.repositionNow = true;

        // The VIP SubPlus bonus is added to both sides, so it shifts both numbers but leaves their
        // difference unchanged.
        subCityMaxLabel.text = string.Format("{0} -> {1}",
           lastData.SubcityLimit + DataManager.GetVipData(Player.Vip).SubPlus,
           curData.SubcityLimit + DataManager.GetVipData(Player.Vip).SubPlus);
        heroSlotMaxlabel.text = string.Format("{0} -> {1}", lastData.DeployLimit, curData.DeployLimit);
        armySoldierMaxLabel.text = string.Format("{0} -> {1}", lastData.SoldierLimit, curData.SoldierLimit);

        PlayExpandAnimation();
    }

    private void PlayExpandAnimation() {
        gameObject.SetActive(true);

        // Snap the bottom roller to the top's height so the scroll starts closed before unrolling.
        scrollBottom.transform.localPosition = new Vector3(
            scrollBottom.transform.localPosition.x,
            scrollTop.transform.localPosition.y,
            scrollBottom.transform.localPosition.z
        );
        // The open target mirrors the top's y, e.g. top at y=200 sends the bottom to y=-200 over
        // one second.
        Vector3 position = scrollTop.transform.localPosition;
        position.y = -position.y;

        TweenPosition tween = TweenPosition.Begin(scrollBottom, 1f, position);
        tween.method = UITweener.Method.BounceOut;
        // Registered as one-shot, so reopening doesn't stack repeated tutorial callbacks.
        EventDelegate.Add(tween.onFinished, OnOpenAnimationFinished, true);
    }

    private void PlayCollapseAnimation() {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_page_3);

        gameObject.SetActive(true);
        // Tweening back to the top's own y rolls the scroll closed.
        Vector3 position = scrollTop.transform.localPosition;

        TweenPosition tween = TweenPosition.Begin(scrollBottom, 1f, position);
        tween.method = UITweener.Method.EaseInBack;
        // Both one-shot callbacks run in this order: hide the page, then decide whether to raise
        // Event_Page_Close.
        EventDelegate.Add(tween.onFinished, new EventDelegate.Callback(() => { SetPageVisible(false, 0, 0); }), true);
        EventDelegate.Add(tween.onFinished, OnCloseAnimationFinished, true);
    }

    public void ButtonCollapseOnClick() {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        PlayCollapseAnimation();
    }

    private void HandleThisQuitQueue(BaseUI cityUI) {
        // Only the two close-panel tutorial steps advance here.
        if (TutorialManager.CurrentIndex == TutorialManager.Index_CloseCityLevelUp ||
            TutorialManager.CurrentIndex == TutorialManager.Index_CloseCityLevelUpAgain) {
            TutorialManager.NextStep();
        }
    }

    private void OnOpenAnimationFinished() {
        // Only the two view-panel tutorial steps advance here, after the scroll has fully opened.
        if (TutorialManager.CurrentIndex == TutorialManager.Index_ViewCityLevelUp ||
            TutorialManager.CurrentIndex == TutorialManager.Index_ViewCityLevelUpAgain) {
            TutorialManager.NextStep();
        }
    }

    private void OnCloseAnimationFinished() {
        //關閉預覽時，不需要發送Server
        if (!isLastOpenPreview) {
            // The event may have no subscriber.
            if (Event_Page_Close != null) {
                Event_Page_Close();
            }
        }
    }
}
