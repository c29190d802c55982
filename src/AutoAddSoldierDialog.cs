/*
 * Shows how many more soldiers of one type can be added and what that would use up, and redoes the
 * sum whenever its inputs change. SetContent picks the soldier from GameSystem.Soldiers and
 * subscribes to count events on its equipment, on the resources that equipment is made from, and
 * on the soldier itself. It then runs CheckRequirement. The event handlers only raise mNeedUpdate,
 * and Update does the recalculation on the next frame. CheckRequirement walks the requirements
 * from scarcest to most plentiful, lets a CondiEquipmentProducer cover shortfalls of producible
 * equipment, and then fills the equipment, resource, civilian and soldier labels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AutoAddSoldierDialog : FixedDialog
{
    public UISprite[] equipmentSpriteArray;
    public UILabel[] equipmentLabelArray;
    public UISprite[] resourceSpriteArray;
    public UILabel[] resourceLabelArray;

    public UISprite civillianSprite;
    public UILabel civillianLabel;

    public UISprite soldierSprite;
    public UILabel soldierCountLabel;

    /// <summary>
    /// Soldier being shown. It is null after SetContent receives an id that GameSystem.Soldiers
    /// lacks, and then no listeners are attached.
    /// </summary>
    Soldier mSoldier;
    /// <summary>
    /// mCurrentSoldierCount and mMaxSoldierCount are read once in SetContent; later
    /// CheckRequirement passes reuse these stored values.
    /// </summary>
    int mCurrentSoldierCount;
    int mMaxSoldierCount;
    /// <summary>
    /// Created on the first SetContent and reused afterwards. It is reset at the start of each
    /// CheckRequirement and then given one producible equipment at a time.
    /// </summary>
    CondiEquipmentProducer mCondiEquipmentProducer;
    /// <summary>
    /// Result of the last CheckRequirement: how many soldiers can be added, clamped to the free
    /// slots when an entry owns more than those slots.
    /// </summary>
    int mCanAddSoldierCount;
    private List<SoldierRequirement> requirementList = new List<SoldierRequirement>();

    /// <summary>
    /// Dirty flag. Event handlers set it, and Update clears it after recalculating.
    /// </summary>
    bool mNeedUpdate;
    /// <summary>
    /// Keeps Init from attaching the queue-quit handler more than once per dialog instance, however
    /// many times SetContent runs.
    /// </summary>
    bool mIsInited;
    public int CanAddSoldierCount
    {
        get { return mCanAddSoldierCount; }
    }
    public Soldier CurrentSoldier
    {
        get { return mSoldier; }
    }

    void Init()
    {
        if (!mIsInited)
        {
            // When the dialog leaves its queue, the listeners of the current soldier are removed,
            // so hidden dialogs stop reacting to resource changes.
            Event_QuitQueue += (a) =>
            {
                ClearEventListener();
            };
            mIsInited = true;
        }
    }
    public void SetContent(SoldierId whichId)
    {
        Init();
        // The previous soldier's listeners must be removed while mSoldier still points at it,
        // because ClearEventListener walks mSoldier's data.
        if (mSoldier != null)
        {
            ClearEventListener();
        }
        mSoldier = null;
        if (!GameSystem.Soldiers.ContainsKey(whichId))
        {
            return;
        }

        if (mCondiEquipmentProducer == null)
        {
            mCondiEquipmentProducer = new CondiEquipmentProducer();
        }

        mSoldier = GameSystem.Soldiers[whichId];
        AddEventListener();

        mCurrentSoldierCount = mSoldier.PopulationCount;
        mMaxSoldierCount = mSoldier.MaxSoldierCount;

        // A soldier already at its cap leaves the page unshown, but the listeners added above stay
        // attached.
        if (mCurrentSoldierCount >= mMaxSoldierCount)
        {
            return;
        }

        soldierSprite.spriteName = mSoldier.SpriteNameText;
        soldierSprite.MakePixelPerfect();
        // Labels are filled before the page becomes visible.
        CheckRequirement();
        SetPageVisible(true);
    }
    /// <summary>
    /// One input row for the limit calculation. type is 0 for equipment and
    /// ResourceManager.WORKER_ID for civilians; id is the ResourceId or WorkerId as an int;
    /// canProduce is set for equipment whose ResourceData lists resources it can be made from.
    /// </summary>
    private class SoldierRequirement
    {
        public int type;
        public int id;
        public int ownedCount;
        public bool canProduce;
    }

    /// <summary>
    /// Computes mCanAddSoldierCount and rewrites every row and label. Because the list is sorted by
    /// owned count, each entry's count is the limit once everything before it has been covered.
    /// </summary>
    void CheckRequirement()
    {
        int maxCanAddSoldier = mMaxSoldierCount - mCurrentSoldierCount;
        
        requirementList.Clear();
        for (int i = 0;i < mSoldier.SoldierData.ResourceList.Count ; ++i)
        {
            SoldierRequirement sr = new SoldierRequirement();
            sr.id = mSoldier.SoldierData.ResourceList[i];
            sr.ownedCount = GameSystem.Resources[(ResourceId)mSoldier.SoldierData.ResourceList[i]].ResourceCount;
            sr.type = 0;
            sr.canProduce = GameSystem.Resources[(ResourceId)mSoldier.SoldierData.ResourceList[i]].ResourceData.ConsumeResourceList.Count > 0;
            requirementList.Add(sr);
        }
        //add civilian into the requirement
        SoldierRequirement civilianReq = new SoldierRequirement();
        // The civilian row is never producible, so whenever it is reached the loop stops on it.
        civilianReq.id = Convert.ToInt32(WorkerId.Civilian);
        civilianReq.ownedCount = GameSystem.Workers[WorkerId.Civilian].PopulationCount;
        civilianReq.type = ResourceManager.WORKER_ID;
        civilianReq.canProduce = false;
        requirementList.Add(civilianReq);
        // Ascending by owned count. List.Sort is not stable, so entries with equal counts may come
        // in any order.
        requirementList.Sort(new Comparison<SoldierRequirement>(SortByResourceCountInc));

        // The producer starts each pass fresh. The ConsumingResourceList it builds during this
        // pass is what the resource row shows afterwards.
        mCondiEquipmentProducer.Reset();
        mCanAddSoldierCount = 0;
        if (requirementList.Count > 0)
        {
            //first is the less of the resources 
            for (int i = 0; i < requirementList.Count; i++)
            {
                // Example: with 2 of 10 soldiers there are 8 free slots. Say swords own 3 and are
                // producible, shields own 6 and are not, and civilians number 20. Swords set the
                // count to 3, and the slot to fill is 6-3=3. If the producer makes all 3, the
                // count becomes 6 and the next pass sets 6 from shields, then stops because
                // shields can't be produced. If it makes only 1, the count ends at 4 on swords.
                mCanAddSoldierCount = requirementList[i].ownedCount;

                // An entry that owns more than the free slots cannot be the limit, so every slot
                // can be filled: clamp and stop.
                if (mCanAddSoldierCount > maxCanAddSoldier)
                {
                    mCanAddSoldierCount = maxCanAddSoldier;
                    break;
                }

                // Only producible equipment can be topped up. Non-producible equipment or the
                // civilian row is a hard limit, and the else branch stops the loop there.
                if (requirementList[i].type == 0
                    && requirementList[i].canProduce)
                {
                    // The producer is asked for just enough to reach the next entry's count, or
                    // the free slots if those are fewer, because past that point the next entry
                    // becomes the limit. Example: count 3 with 8 free slots gives 3 when the next
                    // entry owns 6, and 8-3=5 when it owns 12.
                    int remainingSlotForCondiProducingEquipment = 0;
                    if (i + 1 < requirementList.Count)
                    {
                        if (requirementList[i + 1].ownedCount > maxCanAddSoldier)
                        {
                            remainingSlotForCondiProducingEquipment = maxCanAddSoldier - mCanAddSoldierCount;
                        }
                        else
                        {
                            remainingSlotForCondiProducingEquipment = requirementList[i + 1].ownedCount - mCanAddSoldierCount;
                        }
                    }
                    else
                    {
                        remainingSlotForCondiProducingEquipment = maxCanAddSoldier - mCanAddSoldierCount;
                        if (remainingSlotForCondiProducingEquipment < 0)
                        {
                            remainingSlotForCondiProducingEquipment = 0;
                        }
                    }

                    // The producer takes this equipment, and CondiProduce returns how many units
                    // it could make within the slot. Each producible entry in one pass is added to
                    // the same producer.
                    mCondiEquipmentProducer.TakeEquipment(GameSystem.Resources[(ResourceId)(requirementList[i].id)]);
                    int producedQty = mCondiEquipmentProducer.CondiProduce(remainingSlotForCondiProducingEquipment);
                    mCanAddSoldierCount += producedQty;

                    // Producing less than the slot makes this equipment the bottleneck, so the
                    // count stops here. Filling the whole slot lets the next entry set the limit.
                    if (producedQty < remainingSlotForCondiProducingEquipment)
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
        }
        else
        {
            mCanAddSoldierCount = maxCanAddSoldier;
        }

        int j = 0;
        //show basic equipment asset required
        for (j = 0; j < mSoldier.SoldierData.ResourceList.Count; j++)
        {
            // The sprite and label arrays are indexed together and need at least as many slots as
            // the soldier's ResourceList. Slots past that are hidden below.
            equipmentSpriteArray[j].gameObject.SetActive(true);
            equipmentSpriteArray[j].spriteName = GameSystem.Resources[ (ResourceId)(mSoldier.SoldierData.ResourceList[j])].SpriteNameText;
            equipmentSpriteArray[j].MakePixelPerfect();

            equipmentLabelArray[j].gameObject.SetActive(true);
            int owned = GameSystem.Resources[ (ResourceId)(mSoldier.SoldierData.ResourceList[j])].ResourceCount;
            // Shows the units of this equipment the batch would use, the smaller of the addable
            // count and the owned count. Example: 6 to add with 3 owned shows 3.
            equipmentLabelArray[j].text = (mCanAddSoldierCount < owned) ? mCanAddSoldierCount.ToString() : owned.ToString();
        }
        for (; j < equipmentSpriteArray.Length; j++)
        {
            equipmentSpriteArray[j].gameObject.SetActive(false);
            equipmentLabelArray[j].gameObject.SetActive(false);
        }
        //end basic equipment asset

        //show cond produced resource required
        j = 0;
        // The resource row lists what the producer would consume to make the missing equipment,
        // with each resource's condiConsumedCount.
        for (; j < mCondiEquipmentProducer.ConsumingResourceList.Count; j++)
        {
            resourceSpriteArray[j].gameObject.SetActive(true);
            resourceSpriteArray[j].spriteName = GameSystem.Resources[mCondiEquipmentProducer.ConsumingResourceList[j].resourceId].SpriteNameText;
            resourceSpriteArray[j].MakePixelPerfect();

            resourceLabelArray[j].gameObject.SetActive(true);
            resourceLabelArray[j].text = (mCondiEquipmentProducer.ConsumingResourceList[j].condiConsumedCount).ToString();
        }
        for (; j < resourceSpriteArray.Length; j++)
        {
            resourceSpriteArray[j].gameObject.SetActive(false);
            resourceLabelArray[j].gameObject.SetActive(false);
        }
        //end cond produced resource required

        int civilianOwned = GameSystem.Workers[WorkerId.Civilian].PopulationCount;
        // Same minimum rule as the equipment labels, applied to civilians.
        civillianLabel.text = (mCanAddSoldierCount < civilianOwned) ? mCanAddSoldierCount.ToString() : civilianOwned.ToString();
        soldierCountLabel.text = mCanAddSoldierCount.ToString();
        
    }

    /// <summary>
    /// Hooks NeedUpdateRequirement to count changes of each equipment the soldier needs, of each
    /// resource named by the d1 field of that equipment's ConsumeResourceList, and to the soldier's
    /// cap and population events.
    /// </summary>
    void AddEventListener()
    {
        if (mSoldier != null)
        {
            for (int i = 0; i < mSoldier.SoldierData.ResourceList.Count; i++)
            {
                Resource resAsset = GameSystem.Resources[ (ResourceId)(mSoldier.SoldierData.ResourceList[i])];
                resAsset.Event_CountChanged += NeedUpdateRequirement;

                for (int j = 0; j < resAsset.ResourceData.ConsumeResourceList.Count; j++)
                {
                    Resource upperLevelResAsset = GameSystem.Resources[ (ResourceId)(resAsset.ResourceData.ConsumeResourceList[j].d1)];
                    upperLevelResAsset.Event_CountChanged += NeedUpdateRequirement;
                }
            }

            mSoldier.Event_HeroMaxCount_Changed += NeedUpdateRequirement;
            mSoldier.Event_PopulationCountChanged_NoParameter += NeedUpdateRequirement;
        }
    }
    /// <summary>
    /// Removes exactly the set AddEventListener added, found by walking the same soldier data, so
    /// it must run before mSoldier changes.
    /// </summary>
    void ClearEventListener()
    {
        if (mSoldier != null)
        {
            for (int i = 0; i < mSoldier.SoldierData.ResourceList.Count; i++)
            {
                Resource resAsset = GameSystem.Resources[(ResourceId)(mSoldier.SoldierData.ResourceList[i])];
                resAsset.Event_CountChanged -= NeedUpdateRequirement;

                for (int j = 0; j < resAsset.ResourceData.ConsumeResourceList.Count; j++)
                {
                    Resource upperLevelResAsset = GameSystem.Resources[(ResourceId)(resAsset.ResourceData.ConsumeResourceList[j].d1)];
                    upperLevelResAsset.Event_CountChanged -= NeedUpdateRequirement;
                }
            }

            mSoldier.Event_HeroMaxCount_Changed -= NeedUpdateRequirement;
            mSoldier.Event_PopulationCountChanged_NoParameter -= NeedUpdateRequirement;
        }
    }

    /// <summary>
    /// Adapter for events that pass a Resource; the argument is not used.
    /// </summary>
    void NeedUpdateRequirement(Resource a)
    {
        NeedUpdateRequirement();
    }

    /// <summary>
    /// Only marks the dialog dirty. The work is deferred to Update.
    /// </summary>
    void NeedUpdateRequirement()
    {
        mNeedUpdate = true;
    }

    /// <summary>
    /// Recalculates at most once per frame, however many change events came in.
    /// </summary>
    void Update()
    {
        if (mNeedUpdate)
        {
            CheckRequirement();
            mNeedUpdate = false;
        }
    }

    /// <summary>
    /// Ascending comparator: 3 owned against 6 owned returns -3, so the scarcer entry sorts first.
    /// </summary>
    int SortByResourceCountInc(SoldierRequirement a, SoldierRequirement b)
    {
        return a.ownedCount - b.ownedCount;
    }
}
