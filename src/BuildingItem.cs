/*
 * Shows one building as a UI item: its image, a title with its level, a description with hero
 * skill bonuses, and a hammer while it upgrades. Assigning Building unsubscribes from the previous
 * building, refreshes the view, and subscribes to the new building's build, level, hero and
 * produce impact events. For the House it also subscribes to the player's VIP level. HeroChanged
 * moves level-up subscriptions onto the building's current heroes so skill bonuses stay current.
 * For the army training house, hero training house and army academy, the setter also adds a
 * UIButton that opens the matching page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class BuildingItem : MonoBehaviour
{
    public UISprite image;
    public GameObject hammerRot;
    public UILabel titleLabel;
    public UILabel descriptionLabel;
    public BuildingLevelUpVFX buildingLevelUpVFX;
    public UISprite[] dynamicSprites;
    Building building;
	/// <summary>
	/// Heroes whose Event_LevelChanged this item is subscribed to. HeroChanged uses it to
	/// unsubscribe exactly those heroes when the building's hero list changes.
	/// </summary>
	List<Hero> heroForEventList = new List<Hero>();

    public Building Building
    {
        get { return building; }
        set
        {
            // Handlers are removed before the field is replaced. Removing
            // Event_ProduceImpact_Changed when it was never added does nothing, since removing an
            // absent delegate from a C# event is a no-op.
            if (building != null)
            {
                building.Event_BuildStart -= BuildingBuildStart;
                building.Event_LevelChanged -= BuildingLevelChanged;
                building.Event_Heros_Changed -= HeroChanged;
                building.Event_ProduceImpact_Changed -= OnImpactChanged;
                if(building.Id == BuildingId.House)
                    Player.Instance.Event_VipLevelChanged -= Vipchanged;
                // The button a training or academy building added goes with that building.
                UIButton oldButton = GetComponent<UIButton>();
                if (oldButton != null)
                    Destroy(oldButton);
            }
            // Assigning null stops after the cleanup above, leaving the item with no
            // subscriptions.
            building = value;
            if (building != null)
            {
                // Refresh runs before subscribing, so the view is current before any event
                // arrives.
                Refresh();
                building.Event_BuildStart += BuildingBuildStart;
                building.Event_LevelChanged += BuildingLevelChanged;
                building.Event_Heros_Changed += HeroChanged;
                if (building.Id == BuildingId.House)
                    Player.Instance.Event_VipLevelChanged += Vipchanged;
				// HeroChanged ignores its argument. This call attaches the hero level listeners
				// and writes the description.
				HeroChanged(null);
                // Only buildings whose BuildingData.Type is 0 listen for produce impact changes,
                // although the removal above is unconditional.
                if (building.BuildingData.Type == 0)
                {
                    building.Event_ProduceImpact_Changed += OnImpactChanged;
                }

                // A UIButton is added each time one of these buildings is assigned; the previous
                // building's button was removed above.
                if (building.Id == BuildingId.ArmyTrainHouse)
                {
                    UIButton uiButton = gameObject.AddComponent<UIButton>();
                    uiButton.tweenTarget = image.gameObject;
                    // The handler reads the Building property at click time, so it acts on
                    // whichever building is assigned then. Upgrade is tested before level, so a
                    // level-0 building under construction shows the construction message, not the
                    // not-built one.
                    EventDelegate.Add(uiButton.onClick, delegate ()
                    {
                        if (Building.Level > 0 && Building.BuildState != BuildState.Upgrade)
                        {
                            UISystem.Instance.armyTrainingUI.SetPageVisible(true);
                        }
                        else if (Building.BuildState == BuildState.Upgrade)
                        {
                            UISystem.ShowDialog(LocalizationTool.GetText("unavailable_in_construction"));
                        }
                        else if (Building.Level <= 0)
                        {
                            UISystem.ShowDialog(LocalizationTool.GetText("unavailable_not_built"));
                        }
                    });
                }
                else if (building.Id == BuildingId.HeroTrainHouse)
                {
                    UIButton uiButton = gameObject.AddComponent<UIButton>();
                    uiButton.tweenTarget = image.gameObject;
                    // Same checks as the army training house; this one opens heroTrainingUI.
                    EventDelegate.Add(uiButton.onClick, delegate ()
                    {
                        if (Building.Level > 0 && Building.BuildState != BuildState.Upgrade)
                        {
                            UISystem.Instance.heroTrainingUI.SetPageVisible(true);
                        }
                        else if (Building.BuildState == BuildState.Upgrade)
                        {
                            UISystem.ShowDialog(LocalizationTool.GetText("unavailable_in_construction"));
                        }
                        else if (Building.Level <= 0)
                        {
                            UISystem.ShowDialog(LocalizationTool.GetText("unavailable_not_built"));
                        }
                    });
                }
                else if (building.Id == BuildingId.ArmyAcademy)
                {
                    UIButton uiButton = gameObject.AddComponent<UIButton>();
                    uiButton.tweenTarget = image.gameObject;
                    // Same checks again; this one opens armyAcademyUI.
                    EventDelegate.Add(uiButton.onClick, delegate ()
                    {
                        if (Building.Level > 0 && Building.BuildState != BuildState.Upgrade)
                        {
                            UISystem.Instance.armyAcademyUI.SetPageVisible(true);
                        }
                        else if (Building.BuildState == BuildState.Upgrade)
                        {
                            UISystem.ShowDialog(LocalizationTool.GetText("unavailable_in_construction"));
                        }
                        else if (Building.Level <= 0)
                        {
                            UISystem.ShowDialog(LocalizationTool.GetText("unavailable_not_built"));
                        }
                    });
                }
            }
        }
    }

    private void Start()
    {
        // The image is made pixel perfect in the callback, after the building atlas has been
        // supplied for dynamicSprites.
        DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Building, gameObject, dynamicSprites, ()=> {
            image.MakePixelPerfect();
        });

        // English channels lay the title out horizontally from a fixed left position. This matches
        // RefreshBuildingName, which stacks the name's characters only on other channels.
        if (NetworkManager.GetChannelName().Contains("english"))
        {
            titleLabel.pivot = UIWidget.Pivot.Left;
            titleLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
            titleLabel.transform.localPosition = new Vector3(-200, 96, 0);
            descriptionLabel.transform.localPosition = new Vector3(-233, -165, 0);
        }
    }

    void SetHammerVisible(bool visible)
    {
        hammerRot.SetActive(visible);
    }
    /// <summary>
    /// This requires building to be non-null.
    /// </summary>
    public void Refresh()
    {
        image.spriteName = building.BuildingData.Image;
        image.MakePixelPerfect();

        RefreshBuildingName();
        UpdateDescription();
        // The hammer is visible exactly while BuildState is Upgrade.
        if (building.BuildState == BuildState.Upgrade)
        {
            SetHammerVisible(true);
        }
        else
        {
            SetHammerVisible(false);
        }
    }

    void RefreshBuildingName()
    {
        string text = null;
        // Outside English channels, each character is followed by a newline so the name reads top
        // to bottom. For example, "ABC" becomes "A\nB\nC\n".
        if (!NetworkManager.GetChannelName().Contains("english"))
        {
            StringBuilder verticalName = new StringBuilder();
            for (int i = 0; i < building.NameText.Length; i++)
            {
                verticalName.Append(building.NameText[i]);
                verticalName.Append('\n');
            }
            text = verticalName.ToString();
        }
        else
        {
            text = building.NameText;
        }

        // Level 0 shows the name alone. Otherwise the localized "level_" format receives the level
        // as {0} and is appended after a space.
        if (building.Level == 0)
        {
            titleLabel.text = text;
        }
        else
        {
            titleLabel.text = string.Format("{0} {1}", text, string.Format(LocalizationTool.GetText("level_"), building.Level));
        }
    }

    void BuildingBuildStart(Building building)
    {
        // Build start only shows the hammer. The level-change handler below hides it and redraws
        // the name and description, since both depend on the level.
        SetHammerVisible(true);
    }

    void BuildingLevelChanged(Building building)
    {
        SetHammerVisible(false);
        RefreshBuildingName();
        UpdateDescription();
    }

    /// <summary>
    /// VIP level feeds the House description's second argument, so a change redraws the
    /// description.
    /// </summary>
    void Vipchanged()
    {
        UpdateDescription();
    }

    void HeroChanged(Hero whichHero)
    {
        UpdateDescription();

		// Every hero tracked earlier is unsubscribed before the current list is subscribed. A hero
		// that stays therefore holds one subscription, and a hero that leaves no longer triggers
		// updates.
		for (int i = 0;i < heroForEventList.Count ; ++i){
			heroForEventList[i].Event_LevelChanged -= OnHeroLevelUp;
		}
		heroForEventList.Clear ();

		for (int i = 0;i < Building.Heros.Count ; ++i){
			Building.Heros[i].Event_LevelChanged += OnHeroLevelUp;
			heroForEventList.Add (Building.Heros[i]);
		}
    }

    public void LevelUpAnimation()
    {
        buildingLevelUpVFX.Play();
    }

    /// <summary>
    /// 更新建筑物说明
    /// </summary>
    void UpdateDescription()
    {
        // Arguments are chosen by building kind: worker-type buildings first, then by
        // BuildingLevelData.Effect, then by Id for the two training houses, and anything else gets
        // empty strings. string.Format ignores unused arguments but throws FormatException if
        // DescriptionText refers to an index beyond those passed.
        string text = string.Empty;

        if (building.BuildingData.Type == ResourceManager.WORKER_ID)
        {
            // Worker buildings blank all three placeholders.
            text = string.Format(Building.DescriptionText, string.Empty, string.Empty, string.Empty);
        }
        else if (Building.BuildingLevelData.Effect == ConstString.HOUSE_CONTAINER)
        {
            // Hero bonus sum: for each hero whose skillImpactedBuildingIdList contains the House
            // id, each unlocked skill adds EffectValue1 when Effect1 is 25 and EffectValue2 when
            // Effect2 is 25, so one skill can count twice. Every branch below repeats this loop
            // with its own building id and effect code.
            int heroBonusPopulation = 0;
            for (int i = 0; i < Building.Heros.Count; i++)
            {
                if (Building.Heros[i].skillImpactedBuildingIdList.Contains(Convert.ToInt32(BuildingId.House)))
                {
                    for (int j = 0; j < Building.Heros[i].heroSkillList.Count; j++)
                    {
                        HeroSkill heroSkill = Building.Heros[i].heroSkillList[j];
                        if (heroSkill.IsLocked)
                        {
                            continue;
                        }

                        if (heroSkill.skillData.Effect1 == 25)
                        {
                            heroBonusPopulation += Convert.ToInt32(heroSkill.skillData.EffectValue1);
                        }

                        if (heroSkill.skillData.Effect2 == 25)
                        {
                            heroBonusPopulation += Convert.ToInt32(heroSkill.skillData.EffectValue2);
                        }
                    }
                }
            }

            // The third argument appears only when the bonus is positive. For example, a bonus of
            // 8 gives "([6699fa]+8[-])" in NGUI colour markup, and with no bonus the bracket
            // disappears entirely.
            text = string.Format(
                Building.DescriptionText,
                GameSystem.TotalPopulationLimit,
                1 + DataManager.GetVipData(Player.Vip).PeoplePlus,
                heroBonusPopulation > 0 ? string.Format("([6699fa]+{0}[-])", heroBonusPopulation) : string.Empty);
        }
        else if (Building.BuildingLevelData.Effect == ConstString.MEDICAL_HOUSE)
        {
            // Same sum with effect code 26 and the MedicalHouse id.
            float heroBonusRate = 0f;
            for (int i = 0; i < Building.Heros.Count; i++)
            {
                if (Building.Heros[i].skillImpactedBuildingIdList.Contains(Convert.ToInt32(BuildingId.MedicalHouse)))
                {
                    for (int j = 0; j < Building.Heros[i].heroSkillList.Count; j++)
                    {
                        HeroSkill heroSkill = Building.Heros[i].heroSkillList[j];
                        if (heroSkill.IsLocked)
                        {
                            continue;
                        }

                        if (heroSkill.skillData.Effect1 == 26)
                        {
                            heroBonusRate += heroSkill.skillData.EffectValue1;
                        }

                        if (heroSkill.skillData.Effect2 == 26)
                        {
                            heroBonusRate += heroSkill.skillData.EffectValue2;
                        }
                    }
                }
            }
            if (Building.Level > 0)
            {
                // Fractions are shown as whole percents: EffectValue 0.15 gives "15%", and a hero
                // rate of 0.05 gives "([6699fa]+5%[-])". At level 0 both arguments are empty.
                text = string.Format(
                    Building.DescriptionText,
                    string.Format("{0:0}%", Building.BuildingLevelData.EffectValue * 100),
                    heroBonusRate > 0 ? string.Format("([6699fa]+{0:0}%[-])", heroBonusRate * 100) : string.Empty);
            }
            else
            {
                text = string.Format(
                    Building.DescriptionText,
                    string.Empty,
                    string.Empty);
            }
        }
        else if (Building.BuildingLevelData.Effect == ConstString.TOWER)
        {
            // Tower branch: effect code 36, percent display as for the medical house, and a single
            // empty argument at level 0.
            float heroBonusRate = 0f;
            for (int i = 0; i < Building.Heros.Count; i++)
            {
                if (Building.Heros[i].skillImpactedBuildingIdList.Contains(Convert.ToInt32(BuildingId.Tower)))
                {
                    for (int j = 0; j < Building.Heros[i].heroSkillList.Count; j++)
                    {
                        HeroSkill heroSkill = Building.Heros[i].heroSkillList[j];
                        if (heroSkill.IsLocked)
                        {
                            continue;
                        }

                        if (heroSkill.skillData.Effect1 == 36)
                        {
                            heroBonusRate += heroSkill.skillData.EffectValue1;
                        }

                        if (heroSkill.skillData.Effect2 == 36)
                        {
                            heroBonusRate += heroSkill.skillData.EffectValue2;
                        }
                    }
                }
            }

            if (Building.Level > 0)
            {
                text = string.Format(
                    Building.DescriptionText,
                    string.Format("{0:0}%", Building.BuildingLevelData.EffectValue * 100),
                    heroBonusRate > 0 ? string.Format("([6699fa]+{0:0}%[-])", heroBonusRate * 100) : string.Empty);
            }
            else
            {
                text = string.Format(
                    Building.DescriptionText,
                    string.Empty);
            }
        }
        else if (Building.BuildingLevelData.Effect == ConstString.WALL)
        {
            // Wall branch: effect code 37, with the same display as the tower.
            float heroBonusRate = 0f;
            for (int i = 0; i < Building.Heros.Count; i++)
            {
                if (Building.Heros[i].skillImpactedBuildingIdList.Contains(Convert.ToInt32(BuildingId.Wall)))
                {
                    for (int j = 0; j < Building.Heros[i].heroSkillList.Count; j++)
                    {
                        HeroSkill heroSkill = Building.Heros[i].heroSkillList[j];
                        if (heroSkill.IsLocked)
                        {
                            continue;
                        }

                        if (heroSkill.skillData.Effect1 == 37)
                        {
                            heroBonusRate += heroSkill.skillData.EffectValue1;
                        }

                        if (heroSkill.skillData.Effect2 == 37)
                        {
                            heroBonusRate += heroSkill.skillData.EffectValue2;
                        }
                    }
                }
            }

            if (Building.Level > 0)
            {
                text = string.Format(
                    Building.DescriptionText,
                    string.Format("{0:0}%", Building.BuildingLevelData.EffectValue * 100),
                    heroBonusRate > 0 ? string.Format("([6699fa]+{0:0}%[-])", heroBonusRate * 100) : string.Empty);
            }
            else
            {
                text = string.Format(
                    Building.DescriptionText,
                    string.Empty);
            }
        }

        else if (Building.BuildingLevelData.Effect == ConstString.STORE_HOUSE)
        {
            // Store house branch: effect code 35.
            float heroBonusRate = 0f;
            for (int i = 0; i < Building.Heros.Count; i++)
            {
                if (Building.Heros[i].skillImpactedBuildingIdList.Contains(Convert.ToInt32(BuildingId.StoreHouse)))
                {
                    for (int j = 0; j < Building.Heros[i].heroSkillList.Count; j++)
                    {
                        HeroSkill heroSkill = Building.Heros[i].heroSkillList[j];
                        if (heroSkill.IsLocked)
                        {
                            continue;
                        }

                        if (heroSkill.skillData.Effect1 == 35)
                        {
                            heroBonusRate += heroSkill.skillData.EffectValue1;
                        }

                        if (heroSkill.skillData.Effect2 == 35)
                        {
                            heroBonusRate += heroSkill.skillData.EffectValue2;
                        }
                    }
                }
            }

            if (Building.Level > 0)
            {
                // EffectValue is shown as a raw number, and the hero rate is turned into an
                // absolute amount. For example, EffectValue 1000 with rate 0.1 gives
                // "([6699fa]+100[-])".
                text = string.Format(
                    Building.DescriptionText,
                    Building.BuildingLevelData.EffectValue,
                    heroBonusRate > 0 ? string.Format("([6699fa]+{0:0}[-])", heroBonusRate * Building.BuildingLevelData.EffectValue) : string.Empty);
            }
            else
            {
                text = string.Format(
                    Building.DescriptionText,
                    string.Empty);
            }
        }

        else if (Building.BuildingLevelData.Effect == ConstString.POST_HOUSE)
        {
            // Post house branch: effect code 40, with percent display as for the medical house.
            float heroBonusRate = 0f;
            for (int i = 0; i < Building.Heros.Count; i++)
            {
                if (Building.Heros[i].skillImpactedBuildingIdList.Contains(Convert.ToInt32(BuildingId.PostHouse)))
                {
                    for (int j = 0; j < Building.Heros[i].heroSkillList.Count; j++)
                    {
                        HeroSkill heroSkill = Building.Heros[i].heroSkillList[j];
                        if (heroSkill.IsLocked)
                        {
                            continue;
                        }

                        if (heroSkill.skillData.Effect1 == 40)
                        {
                            heroBonusRate += heroSkill.skillData.EffectValue1;
                        }

                        if (heroSkill.skillData.Effect2 == 40)
                        {
                            heroBonusRate += heroSkill.skillData.EffectValue2;
                        }
                    }
                }
            }

            if (Building.Level > 0)
            {
                text = string.Format(
                    Building.DescriptionText,
                    string.Format("{0:0}%", Building.BuildingLevelData.EffectValue * 100),
                    heroBonusRate > 0 ? string.Format("([6699fa]+{0:0}%[-])", heroBonusRate * 100) : string.Empty);
            }
            else
            {
                text = string.Format(
                    Building.DescriptionText,
                    string.Empty);
            }
        }
        else if (Building.Id == BuildingId.ArmyTrainHouse)
        {
            // Matched by Id, so this branch is reached only when Effect matched none of the cases
            // above. The hero sum uses effect code 38.
            float heroBonusRate = 0f;
            for (int i = 0; i < Building.Heros.Count; i++)
            {
                if (Building.Heros[i].skillImpactedBuildingIdList.Contains(Convert.ToInt32(BuildingId.ArmyTrainHouse)))
                {
                    for (int j = 0; j < Building.Heros[i].heroSkillList.Count; j++)
                    {
                        HeroSkill heroSkill = Building.Heros[i].heroSkillList[j];
                        if (heroSkill.IsLocked)
                        {
                            continue;
                        }

                        if (heroSkill.skillData.Effect1 == 38)
                        {
                            heroBonusRate += heroSkill.skillData.EffectValue1;
                        }

                        if (heroSkill.skillData.Effect2 == 38)
                        {
                            heroBonusRate += heroSkill.skillData.EffectValue2;
                        }
                    }
                }
            }

            if (Building.Level > 0)
            {
                // A single argument: the localized "reduce_training_consuming_" text filled with
                // the coloured percent. For example, rate 0.2 puts "[6699fa]20%[-]" into that
                // text; with no bonus the argument is empty.
                text = string.Format(
                    Building.DescriptionText,
                    heroBonusRate > 0 ? string.Format(LocalizationTool.GetText("reduce_training_consuming_"), string.Format("[6699fa]{0:0}%[-]", heroBonusRate * 100)) : string.Empty);
            }
            else
            {
                text = string.Format(
                    Building.DescriptionText,
                    string.Empty);
            }
        }
        else if (Building.Id == BuildingId.HeroTrainHouse)
        {
            // Hero training house: effect code 39, with the same one-argument display as the army
            // training house.
            float heroBonusRate = 0f;
            for (int i = 0; i < Building.Heros.Count; i++)
            {
                if (Building.Heros[i].skillImpactedBuildingIdList.Contains(Convert.ToInt32(BuildingId.HeroTrainHouse)))
                {
                    for (int j = 0; j < Building.Heros[i].heroSkillList.Count; j++)
                    {
                        HeroSkill heroSkill = Building.Heros[i].heroSkillList[j];
                        if (heroSkill.IsLocked)
                        {
                            continue;
                        }

                        if (heroSkill.skillData.Effect1 == 39)
                        {
                            heroBonusRate += heroSkill.skillData.EffectValue1;
                        }

                        if (heroSkill.skillData.Effect2 == 39)
                        {
                            heroBonusRate += heroSkill.skillData.EffectValue2;
                        }
                    }
                }
            }

            if (Building.Level > 0)
            {
                text = string.Format(
                    Building.DescriptionText,
                    heroBonusRate > 0 ? string.Format(LocalizationTool.GetText("reduce_training_consuming_"), string.Format("[6699fa]{0:0}%[-]", heroBonusRate * 100)) : string.Empty);
            }
            else
            {
                text = string.Format(
                    Building.DescriptionText,
                    string.Empty);
            }
        }
        else
        {
            // Any other building blanks three placeholders.
            text = string.Format(
                Building.DescriptionText,
                string.Empty, string.Empty, string.Empty);
        }

        // The label is written once, after exactly one branch has built the text.
        descriptionLabel.text = text;
    }

    void OnHeroLevelUp(Hero whichHero)
    {
        UpdateDescription();
    }

    /// <summary>
    /// Produce impact changes only redraw the description. Only Type 0 buildings subscribe to this
    /// handler.
    /// </summary>
    void OnImpactChanged()
    {
        UpdateDescription();
    }
}
