/*
 * A Unity list item that shows one soldier type's troop storage (either the invasion storage or
 * the attack-city prepared storage) with its name, level, troop count, a row of troop sprites,
 * hero portraits and a selection token. Reset binds the item to a soldier, subscribes to the
 * soldier and storage change events, and redraws everything through UpdateAll. After that, the
 * individual update methods refresh only their part. Clicking the token adds or removes the
 * soldier in GameSystem.NewPkSoldiers, which maps each selected soldier to a battle position, and
 * then tells the active screen to refresh.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ArmyGroupItem : MonoBehaviour
{
	public UISprite tokenImageSprite;
	public UILabel numLabel;
	public UILabel soldierNameLabel;
	public UILabel soldierNumberLabel;
	public UILabel soldierLevelLabel;
	public UISprite soldierIcon;
	public UISprite[] soldierImageSprites=new UISprite[10];
	public UITexture[] heroTextures=new UITexture[4];
	public UIGrid gridUp;
	public UIGrid gridDown;
	public TweenPosition bodyPositionTween ;
	
	private Soldier soldier;
	private BaseSoldierStorage soldierStorage;
    public BaseSoldierStorage SoldierStorage
    {
        get { return soldierStorage; }
    }
	public Soldier Soldier {
		get { return soldier; }
	}
	
	public string NumLabel {
		get { return numLabel.text; }
		set { numLabel.text = value; }
	}
	
	protected void Start()
	{
		
	}
	
	/// <summary>
	/// Handlers on the previous storage and soldier are removed first, so a reused item neither
	/// fires twice nor keeps redrawing for an old soldier. Passing null only detaches the item and
	/// leaves the widgets unchanged.
	/// </summary>
	public void Reset(Soldier pSoldier,int usedType=0) //if usedType==0 forUpnext, if usedType==1 forAttackCity
    {	
		if (soldierStorage != null) {
			soldierStorage.Event_IsSelected_Changed -= SelectedStateUpdate;
			soldierStorage.Event_Heros_Changed -= HerosAndTotalFightingPowerUpdate;
			soldierStorage.Event_PopulationCountChanged -= SoldierNumberUpdate;
		}
		if (soldier != null) {
			soldier.Event_Level_Changed -= SoldierLevelUpdate;
			soldier.Event_MaxSoldierCount_Changed -= SoldierNumberUpdate;
			soldier.Event_ELevel_Changed-=UpdateAll;
		}
		
		soldier = pSoldier;
        
		if (pSoldier != null) {
		    if(usedType==0)
			{
				soldierStorage = soldier.InvadeSoldierStorage;
			}
		    else if(usedType==1)
			{
				soldierStorage = soldier.AttackCityPreparedSoldierStorage;
			}
			
			if (soldierStorage != null) {
				soldierStorage.Event_IsSelected_Changed += SelectedStateUpdate;
				soldierStorage.Event_Heros_Changed += HerosAndTotalFightingPowerUpdate;
				soldierStorage.Event_PopulationCountChanged += SoldierNumberUpdate;
			}
			
			soldier.Event_Level_Changed += SoldierLevelUpdate;
			soldier.Event_MaxSoldierCount_Changed += SoldierNumberUpdate;
			soldier.Event_ELevel_Changed+=UpdateAll;
			
			UpdateAll();
		}
	}
	
	public void SelectedStateUpdate()
	{
		numLabel.gameObject.SetActive(soldierStorage.IsSelected);
		tokenImageSprite.gameObject.SetActive(soldierStorage.IsSelected);
	}
	
	public void ClearSelectState()
	{
		numLabel.text = "0";
		soldierStorage.IsSelected = false;
	}
	
	public void SoldierNameUpdate()
	{
		soldierNameLabel.text = Soldier.SimpleNameText;
		if (soldier.SoldierData != null) {
			soldierIcon.spriteName = string.Format ("soldier_type_{0}", soldier.SoldierData.ArmyType);
		}
	}
	
	/// <summary>
	/// The empty label at zero or fewer troops also hides every troop sprite, because
	/// soldierSpriteCount stays 0.
	/// </summary>
	public void SoldierNumberUpdate()
	{
		if (SoldierStorage.PopulationCount <= 0) {
			soldierNumberLabel.text = string.Empty;
		} else {
			soldierNumberLabel.text = string.Format("{0}/{1}", SoldierStorage.PopulationCount, SoldierStorage.MaxSoldierCount);
		}
		
		// adjust soldier sprite number
		int soldierSpriteCount = 0;
		// This step maps the troop count to between 1 and 10 sprites. For example, 45 gives
		// 45/20+1 = 3, 100 gives 5, 260 gives 5+160/80 = 7, and 600 gives 11, which is clamped to
		// 10.
		if (SoldierStorage.PopulationCount > 0 && SoldierStorage.PopulationCount < 100) {
			soldierSpriteCount = SoldierStorage.PopulationCount / 20 + 1;
		} else if (SoldierStorage.PopulationCount >= 100) {
			soldierSpriteCount = 5 + (SoldierStorage.PopulationCount - 100) / 80;
			if (soldierSpriteCount > 10) {
				soldierSpriteCount = 10;
			}
		}
		
		// The loops share i, so the first soldierSpriteCount sprites are shown and the rest of the
		// ten are hidden.
		int i = 0;
		for (; i < soldierSpriteCount; i++) {
			soldierImageSprites[i].gameObject.SetActive(true);
		}
		for (; i < 10; i++) {
			soldierImageSprites[i].gameObject.SetActive(false);
		}
	}
	
	public void SoldierImageUpdate()
	{
		for(int i=0;i<soldierImageSprites.Length;i++)
		{
			soldierImageSprites[i].spriteName=Soldier.SpriteNameText;
		}
		// Every sprite uses the same name, so the first sprite's atlas entry sizes all of them.
		// The width keeps the aspect ratio at a height of 53. For example, a 40x80 atlas sprite
		// gives 40*53/80 = 26 after integer division.
		UISpriteData atlasSprite = soldierImageSprites[0].GetAtlasSprite();
		if (atlasSprite != null) {
			int fixedHeight = 53;
			int widthByFixHeight = atlasSprite.width * fixedHeight / atlasSprite.height;
			
			for(int i=0;i<soldierImageSprites.Length;i++)
			{
				soldierImageSprites[i].height = fixedHeight;
				soldierImageSprites[i].width = widthByFixHeight;
			}
		}
	}
	
	public void SoldierLevelUpdate()
	{
		soldierLevelLabel.text=string.Format(LocalizationTool.GetText("level_"),Soldier.DisplayLevel.ToString());
	}
	
	public void HerosImageUpdate(Hero whichHero)
	{	
		// The three loops share i. Slots up to the hero count are filled, then slots up to
		// HeroMaxCount are hidden, then slots up to 4 are hidden.
		int i=0;
		for(i=0; i < soldierStorage.Heros.Count; i++)
		{
			ArtResManager.LoadHeroImage(soldierStorage.Heros[i].SpriteNameText,heroTextures[i],false);
			
			heroTextures[i].gameObject.SetActive(true);
		}
	
		for(; i < Soldier.HeroMaxCount; i++)
				heroTextures[i].gameObject.SetActive(false);
		
		for(; i < 4; i++)//英雄团支持最大个数未达状态
				heroTextures[i].gameObject.SetActive(false);
		
	}
	
	public void TokenOnClick()
	{
		if (!TutorialManager.TutorialFinish)
			return;
		
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		
		// Selecting a soldier raises the shared ArmyBattlePos counter, which stops at 5, and
		// stores the new value as this soldier's position. Selecting is refused once NewPkSoldiers
		// holds PK_ARMY_MAX_COUNT entries.
		if (!soldierStorage.IsSelected) {
			if(GameSystem.NewPkSoldiers.Count<Constant.PK_ARMY_MAX_COUNT) {
				if (GameSystem.ArmyBattlePos<5) {
					GameSystem.ArmyBattlePos++;
				}
				GameSystem.NewPkSoldiers.Add(Soldier.Id,GameSystem.ArmyBattlePos);
				soldierStorage.IsSelected = !soldierStorage.IsSelected;
			}
		    else
		    {
				UISystem.ShowDialog(LocalizationTool.GetText("army_exceed_limit"));
			}
		} else {
			// The position is read before Remove, because it is still needed to close the gap. For
			// example, with positions 1, 2 and 3, removing 2 makes the counter 2 and moves the
			// soldier at 3 down to 2.
			int removedPos=GameSystem.NewPkSoldiers[Soldier.Id];
			GameSystem.NewPkSoldiers.Remove(Soldier.Id);
			if (GameSystem.ArmyBattlePos>0) {
				GameSystem.ArmyBattlePos--;
			}
			if (removedPos<5) {
				AdjustArmyBattlePos(removedPos);
			}
			soldierStorage.IsSelected = !soldierStorage.IsSelected;
		}
		
		if (GameSystem.AttackCityMode) {
			UISystem.Instance.attackCityUI.RefreshArmyBattlePos();
			UISystem.Instance.attackCityUI.UpdateSaveDialogStateForPkArmys();
		} else {
			UISystem.Instance.armyGroupUI.RefreshArmyBattlePos();
			UISystem.Instance.armyGroupUI.UpdateSaveDialogStateForPkArmys();
		}
	}
	
	public void AdjustArmyBattlePos(int removedPos)
	{
		// Keys are collected first and decremented in a second pass, so no entry is written while
		// the dictionary is being enumerated.
		List<SoldierId> adjustList = new List<SoldierId>();
		foreach (KeyValuePair<SoldierId, int> pair in GameSystem.NewPkSoldiers)
		{
			if (pair.Value > removedPos) {
				adjustList.Add(pair.Key);
			}
		}
		foreach (SoldierId item in adjustList) {
			GameSystem.NewPkSoldiers[item] -= 1;
		}
	}
	
	public void ButtonEnterArmyInfoOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		
		// In attack-city mode the send-troops bar is hidden before the info page opens. This
		// branch passes 0, and the other branch passes 1.
		if(GameSystem.AttackCityMode)
			{
			    UISystem.Instance.attackCityUI.ShowPageBottomArmyPageSendTroopsBar(false);
			    UISystem.Instance.armyInfoUI.EnterMeFromArmyGroupItem(this,0);
			}
		else
			UISystem.Instance.armyInfoUI.EnterMeFromArmyGroupItem(this,1);
		
		if (TutorialManager.CurrentIndex == TutorialManager.Index_GotoZhuanJia)
			TutorialManager.NextStep();
	}
	
	public void HerosAndTotalFightingPowerUpdate(Hero whichHero)
	{
		HerosImageUpdate(null);
	}
	
	public void UpdateAll()
	{
		SelectedStateUpdate();
		SoldierNameUpdate();
		SoldierNumberUpdate();
		SoldierImageUpdate();
		SoldierLevelUpdate();
		HerosImageUpdate(null);
	}
	
	public void FadeInAnimation(float delay){
		// The tween restarts from its start pose each time, so the item slides in again even if it
		// was shown before.
		bodyPositionTween.ResetToBeginning();
		bodyPositionTween.delay=delay;
		bodyPositionTween.PlayForward();
	}

}
