using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJson;
using UI;
using GOLib.ExtendType;
using SLGSanGuo.DataClass;

public class GiftBagUI : BaseUI, IDynamicUIRes
{
    public GameObject giftBagPage;
    public GameObject monthCardPage;
    public UISprite[] atlasSprites;
	public UILabel titleLabel;
    public UILabel titleLabelMonthCard;
    public UILabel titleLabelMonthCard2;
	public UILabel priceLabel;
    public UILabel priceLabelMonthCard;
    public UILabel priceLabelMonthCard2;
	public UIGrid itemList;
    public UIGrid monthCard2ItemList;
	public GameObject buyObj;
	public GameObject redButton;
	public GameObject grayButton;
	public UILabel buyLabel;
    public UILabel gainLabel;
    public GameObject buyObjMonthCard;
    public GameObject redButtonMonthCard;
    public GameObject grayButtonMonthCard;
    public UILabel buyLabelMonthCard;
    public UILabel gainLabelMonthCard;
    public GameObject buyObjMonthCard2;
    public GameObject redButtonMonthCard2;
    public GameObject grayButtonMonthCard2;
    public UILabel buyLabelMonthCard2;
    public UILabel gainLabelMonthCard2;
    public UILabel monthCardDaysLabel;
    public UILabel monthCardDaysLabel2;
    public Transform recycle;

    static private int payRechargeId = 0;
	private int rechargeId;

	private NewRechargeData rechargeData;
    private NewRechargeData rechargeDataMonthCard2;
	private GiftData giftData;
	private List<GiftBagItem> giftBagItemList = new List<GiftBagItem>(4);
	private Queue<GiftBagItem> recycledGiftBagItemQueue = new Queue<GiftBagItem>(4);
	private GameObject giftDataItemPrefab;

	private bool visible;
	private int popStackCount;
	private int changeVisibleCount;

	private AssetBundle assetBundle;
    public AssetBundle AssetBundle { get { return assetBundle; } set { assetBundle = value; } }
	private UIAtlas activityAtlas;
	public UISprite[] Sprites{ get { return atlasSprites; } }
    public int RechargeId { get { return rechargeId; } set { rechargeId = value; } }

	void Start ()
	{
		UISystem.Instance.giftBagUI = this;
		pageGameObject.SetActive(false);
		Event_QuitQueue += HandleThisQuitQueue;

        if (NetworkManager.GetChannelName().Contains("english"))
        {
            titleLabel.spacingX = 0;
            
            monthCardDaysLabel.transform.localPosition = new Vector3(129, -112, 0);
            monthCardDaysLabel.color = Color.white;
            monthCardDaysLabel.effectStyle = UILabel.Effect.Outline;
            monthCardDaysLabel.effectColor = Constant.ColorByteToFloat(50, 50, 50, 255);

            monthCardDaysLabel2.transform.localPosition = new Vector3(129, -123, 0);
            monthCardDaysLabel2.color = Color.white;
            monthCardDaysLabel2.effectStyle = UILabel.Effect.Outline;
            monthCardDaysLabel2.effectColor = Constant.ColorByteToFloat(50, 50, 50, 255);
        }
	}

	override public void SetPageVisible(bool visible, int popStackCount=0, int changeVisibleCount=0)
	{
		this.visible = visible;
		this.popStackCount = popStackCount;
		this.changeVisibleCount = changeVisibleCount;

		if(visible)
		{
			CurrentGift();

            if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID)
            {
                LoadAtlas();
            }
            else
            {
                base.SetPageVisible(visible, popStackCount, changeVisibleCount);
                
                RefreshGiftData();
            }
		}
		else
		{
			base.SetPageVisible(visible, popStackCount, changeVisibleCount);
		}
	}

	private void AfterLoadAtlas()
	{
		base.SetPageVisible(visible, popStackCount, changeVisibleCount);

		RefreshGiftData();
	}

	public void Init()
	{
		if(giftDataItemPrefab==null)
		{
            giftDataItemPrefab = Resources.Load("Prefab/GiftBagItem") as GameObject;
		}

        if (rechargeDataMonthCard2 == null)
        {
            rechargeDataMonthCard2 = DataManager.GetNewRechargeData(Constant.MONTH_CARD_RECHARGE_ID2);
        }

        buyLabel.text = LocalizationTool.GetText("buy");
        buyLabelMonthCard.text = LocalizationTool.GetText("buy");
        buyLabelMonthCard2.text = LocalizationTool.GetText("buy");

        Player.Instance.Event_MonthCardDaysChanged += MonthCardDaysChanged;
        Player.Instance.Event_SuperMonthCardDaysChanged += SuperMonthCardDaysChanged;
	}

	public void CurrentGift()
	{
		if(rechargeData==null || rechargeData.ID!=RechargeId)
		{
			rechargeData = DataManager.GetNewRechargeData(RechargeId);
		}
        
        giftData = DataManager.GetGiftData(rechargeData.Gifts);

        if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID)
        {
            monthCardPage.SetActive(true);
            giftBagPage.SetActive(false);
        }
        else
        {
            monthCardPage.SetActive(false);
            giftBagPage.SetActive(true);
        }
	}

	public void RefreshGiftData()
	{
		CurrentGift();

		RemoveAllGiftBagItems();

#if UNITY_ANDROID
        if (NetworkManager.channel == "a-morefun")
        {
            if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID)
            {
                priceLabelMonthCard.text = rechargeData.PriceName;
                priceLabelMonthCard2.text = rechargeDataMonthCard2.PriceName;
            }
            else
            {
                priceLabel.text = rechargeData.PriceName;
            }
        }
        else if (NetworkManager.channel.Contains("morefun-"))
        {
            if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID)
            {
                priceLabelMonthCard.text = rechargeData.PriceName;
                priceLabelMonthCard2.text = rechargeDataMonthCard2.PriceName;
            }
            else
            {
                priceLabel.text = rechargeData.PriceName;
            }
        }
        else
        {
            if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID)
            {
                priceLabelMonthCard.text = rechargeData.PriceName;
                priceLabelMonthCard2.text = rechargeDataMonthCard2.PriceName;
            }
            else
            {
                priceLabel.text = rechargeData.PriceName;
            }
        }
#else
        {
			if(rechargeData.ID==Constant.MONTH_CARD_RECHARGE_ID)
			{
				priceLabelMonthCard.text = rechargeData.PriceName;
                priceLabelMonthCard2.text = rechargeDataMonthCard2.PriceName;
			}else
			{
				priceLabel.text = rechargeData.PriceName;
			}  
        }
#endif
		if(giftData!=null)
		{
			titleLabel.text = LocalizationTool.GetText(string.Format("gift_name_{0}", giftData.ID));

            foreach (Pair<int, Pair<int, int>> pair in giftData.RewardList)
            {
                GiftBagItem bagItem = AddGiftItem(itemList);
                bagItem.Init(pair.d2.d1, (ItemType)pair.d1, pair.d2.d2);
                giftBagItemList.Add(bagItem);
            }
			itemList.Reposition();
		}

        if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID)
        {
            GiftData giftData2 = DataManager.GetGiftData(rechargeDataMonthCard2.DailyGiftID);
            foreach (Pair<int, Pair<int, int>> pair in giftData2.RewardList)
            {
                GiftBagItem bagItem = AddGiftItem(monthCard2ItemList);
                bagItem.Init(pair.d2.d1, (ItemType)pair.d1, pair.d2.d2);
                giftBagItemList.Add(bagItem);
            }

            monthCard2ItemList.Reposition();
        }

		RefreshConfirmButton();

        if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID)
        {
            titleLabelMonthCard.text = LocalizationTool.GetText("month_card");
            titleLabelMonthCard2.text = LocalizationTool.GetText("month_card2");
            monthCardDaysLabel.text = string.Format(LocalizationTool.GetText("month_card_days"), Player.MonthCardDays);
            monthCardDaysLabel2.text = string.Format(LocalizationTool.GetText("month_card_days"), Player.SuperMonthCardDays);
        }
	}

	public GiftBagItem AddGiftItem (UIGrid pGrid)
	{
		GiftBagItem item;
		if(recycledGiftBagItemQueue.Count>0)
		{
			item = recycledGiftBagItemQueue.Dequeue();
			item.transform.parent = pGrid.transform;
		}
		else
		{
			GameObject obj = NGUITools.AddChild(pGrid.gameObject, giftDataItemPrefab);
			item = obj.GetComponent<GiftBagItem>();
		}
		item.transform.localScale = new Vector3(1, 1, 1);
		return item;
	}

	public void RemoveAllGiftBagItems()
	{
		foreach(GiftBagItem item in giftBagItemList)
		{
			recycledGiftBagItemQueue.Enqueue(item);
			item.transform.parent = recycle;
		}
		giftBagItemList.Clear();
	}

	public void BuyOnClick()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		if(Player.PayGiftIds.ContainsKey(rechargeData.ID))
		{
			if(!Player.PayGiftIds[rechargeData.ID])
			{
				NetworkManager.PayGiftRecv(rechargeData.ID, PayGiftRecvFinish);
			}
		}
		else
		{
            payRechargeId = rechargeData.ID;
            NetworkManager.Instance.PayStart(rechargeData.Price, rechargeData.ID, PayStartFinish);
		}
	}

    public void BuyMonthCardOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID && Player.MonthCardDays > 0)
        {
            if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID)
            {
                if (Player.MonthCardRecv)//已领取
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("has_gain"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
                }
                else
                {
                    NetworkManager.MonthCardRecv(MonthCardRecvFinish); 
                } 
            }
        }
        else
        {
            payRechargeId = rechargeData.ID;
            NetworkManager.Instance.PayStart(rechargeData.Price, rechargeData.ID, PayStartFinish);
        }
    }

    public void BuyMonthCard2OnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID && Player.SuperMonthCardDays > 0)
        {
            if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID)
            {
                if (Player.SuperMonthCardRecv)//已领取
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("has_gain"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
                }
                else
                {
                    NetworkManager.SuperMonthCardRecv(SuperMonthCardRecvFinish);
                }
            }
        }
        else
        {
            payRechargeId = rechargeDataMonthCard2.ID;
            NetworkManager.Instance.PayStart(rechargeDataMonthCard2.Price, rechargeDataMonthCard2.ID, PayStartFinish);
        }
    }
    
    private void PayStartFinish(JsonObject data)
    {
        int code = System.Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("PayStartFinish --------------- with code:{0} data:{1}", code, data));

        if (NetworkManager.CODE_OK == code)
        {
            NewRechargeData rechData = rechargeData;
            if (payRechargeId == Constant.MONTH_CARD_RECHARGE_ID2)
            {
                rechData = rechargeDataMonthCard2;
            }

            string orderGo = data["orderGo"].ToString();
            string payNotify = string.Empty;
            if (data.ContainsKey("agame_pay_notify"))
            {
                payNotify = data["agame_pay_notify"].ToString();
            }
            string storeName = IAPManager.Recharge2IAPMap[rechData.ID.ToString()];
            IAPManager.iapIdToOrderGoDict[storeName] = orderGo;
            IAPManager.GetInstance().StartPurchase(rechData);
#if UNITY_ANDROID
            AndroidInterfaces.CallSdkPay(Player.UID.ToString(), rechData.Name, rechData.Price, orderGo, rechData.ProductId);
#endif
        }
    }

    public void PaySuccessFinish(JsonObject data)
    {
        int code = System.Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("PaySuccessFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            JsonObject detail = data["detail"] as JsonObject;
            int payId = System.Convert.ToInt32(detail["payid"]);
            if (Player.IsGiftBagRechargeId(payId))
            {
                if (!Player.PayGiftIds.ContainsKey(payId))//已经领取的不需要更新状态
                {
                    Player.PayGiftIds.Add(payId, false);
                }
            }
            RefreshConfirmButton();
        }
    }

    private void MonthCardRecvFinish(JsonObject data)
    {
        int code = System.Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("MonthCardRecvFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            Player.YuanBao += System.Convert.ToInt32(data["diamond"]);
            if (Player.SuperMonthCardRecv || Player.SuperMonthCardDays <= 0)
            {
                SetPageVisible(false, 0, 0);

                UISystem.Instance.cityUI.ShowMonthCardDot(false);
            }
            
            UISystem.ShowDialog(string.Format(LocalizationTool.GetText("gain_month_card_diamond"), System.Convert.ToInt32(data["diamond"])), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, string.Empty, 
                string.Empty, true);
            Player.MonthCardRecv = true;
            RefreshConfirmButton();
        }
    }

    private void SuperMonthCardRecvFinish(JsonObject data)
    {
        int code = System.Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("SuperMonthCardRecvFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            if (Player.MonthCardRecv || Player.MonthCardDays <= 0)
            {
                SetPageVisible(false, 0, 0);

                UISystem.Instance.cityUI.ShowMonthCardDot(false);
            }
            
            Player.SuperMonthCardRecv = true;

            JsonObject reward = data["reward"] as JsonObject;
            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"), ItemHelper.ReceiveItems(reward, false, false), false,
                             string.Empty, null, null);
            RefreshConfirmButton();
        }
    }

    private void PayGiftRecvFinish(JsonObject data)
    {
        int code = System.Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("PayGiftRecvFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            Player.PayGiftIds[rechargeData.ID] = true;
			if(data.ContainsKey("reward"))
			{
				JsonObject itemData = data["reward"] as JsonObject;
                RewardDataObject rewardResult = ItemHelper.ReceiveItems(itemData, false, false);
				UISystem.ShowDialog(LocalizationTool.GetText("receive_gift_success"), string.Empty, ConfirmStyle.NoButton, XiaoChanStyle.auto, null, ()=>{UISystem.Instance.rewardDlg.ShowHeroConvertToHeroSoulTip(rewardResult.convertedHeroSoulList);}, string.Empty, string.Empty, true);
			}
            if (Player.IsGiftBagRechargeId(rechargeData.ID))
            {
                UISystem.Instance.cityUI.CheckGiftBagButton();
            }
            SetPageVisible(false, 0, 0);
        }
    }

	public void BlackOnClick()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press); 
		SetPageVisible(false, 0, 0);
	}

	public void RefreshConfirmButton ()
	{
		if(rechargeData==null)return;

        if (Player.PayGiftIds.ContainsKey(rechargeData.ID) && !Player.PayGiftIds[rechargeData.ID] && rechargeData.ID != Constant.MONTH_CARD_RECHARGE_ID)
		{
			buyObj.SetActive(false);
			redButton.SetActive(true);
			grayButton.SetActive(false);
			gainLabel.gameObject.SetActive(true);
			gainLabel.text = LocalizationTool.GetText("gain");
		}
		else
		{
			redButton.SetActive(true);
            redButtonMonthCard.SetActive(true);
            redButtonMonthCard2.SetActive(true);
			grayButton.SetActive(false);
            grayButtonMonthCard.SetActive(false);
            grayButtonMonthCard2.SetActive(false);
            
            if (rechargeData.ID == Constant.MONTH_CARD_RECHARGE_ID)
            {
                if (Player.MonthCardDays > 0)
                {
                    buyObjMonthCard.SetActive(false);
                    gainLabelMonthCard.gameObject.SetActive(true);
                    gainLabelMonthCard.text = LocalizationTool.GetText("gain");
                    if (Player.MonthCardRecv)//已领取
                    {
                        redButtonMonthCard.SetActive(false);
                        grayButtonMonthCard.SetActive(true);

                        if (Player.SuperMonthCardRecv)
                        {
                            UISystem.Instance.cityUI.ShowMonthCardDot(false);
                        }
                    }
                    else //未领取
                    {
                        UISystem.Instance.cityUI.ShowMonthCardDot(true);
                    }
                }
                else
                {
                    gainLabelMonthCard.text = LocalizationTool.GetText("buy");
                    buyObjMonthCard.SetActive(true);
                    gainLabelMonthCard.gameObject.SetActive(false);
                }

                if (Player.SuperMonthCardDays > 0)
                {
                    buyObjMonthCard2.SetActive(false);
                    gainLabelMonthCard2.gameObject.SetActive(true);
                    gainLabelMonthCard2.text = LocalizationTool.GetText("gain");
                    if (Player.SuperMonthCardRecv)//已领取
                    {
                        redButtonMonthCard2.SetActive(false);
                        grayButtonMonthCard2.SetActive(true);

                        if (Player.MonthCardRecv)
                        {
                            UISystem.Instance.cityUI.ShowMonthCardDot(false);
                        }
                    }
                    else //未领取
                    {
                        UISystem.Instance.cityUI.ShowMonthCardDot(true);
                    }
                }
                else
                {
                    gainLabelMonthCard2.text = LocalizationTool.GetText("buy");
                    buyObjMonthCard2.SetActive(true);
                    gainLabelMonthCard2.gameObject.SetActive(false);
                }
            }
            else
            {
                buyObj.SetActive(true);
                gainLabel.gameObject.SetActive(false);
            }
		}
	}

    public void MonthCardDaysChanged()
    {
        monthCardDaysLabel.text = string.Format(LocalizationTool.GetText("month_card_days"), Player.MonthCardDays);
    }

    public void SuperMonthCardDaysChanged()
    {
        monthCardDaysLabel2.text = string.Format(LocalizationTool.GetText("month_card_days"), Player.SuperMonthCardDays);
    }

    private void HandleThisQuitQueue(BaseUI cityUI)
	{
		UnLoadAtlas();
	}

	public void LoadAtlas(bool justLoad = false)
	{
		if(AssetBundle == null)
		{
			ArtResManager.LoadAtlasRes(ArtResManager.LessUsed_Res_Path, BundleRequestFinished);
		}
		else
		{
			AfterLoadAtlas();
		}
	}

	void BundleRequestFinished(string error, string text, AssetBundle recieveBundle)
	{
		AssetBundle = recieveBundle;
		if(assetBundle != null)
		{
			activityAtlas = (assetBundle.Load("LessUsed", typeof(GameObject)) as GameObject).GetComponent<UIAtlas>();
			SetSpriteAtlas(activityAtlas);
		}

		AfterLoadAtlas();
	}

	public void UnLoadAtlas()
	{
		SetSpriteAtlas(null);
		
		if(AssetBundle != null)
		{
			ArtResManager.UnloadAtlasRes(ArtResManager.LessUsed_Res_Path, AssetBundle, true);
		}

		if(activityAtlas!=null)
		{
			activityAtlas = null;
		}
	}

	public void SetSpriteAtlas(UIAtlas atlas)
	{
		foreach(UISprite sprite in Sprites)
		{
			sprite.atlas = atlas;
		}
	}
}
