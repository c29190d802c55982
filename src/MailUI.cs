/*
 * Shows the player's mail as a tabbed list page plus a detail page, backed by mailDataList, which
 * is filled from the server. Making the page visible requests the list. RequestMailListFinish
 * rebuilds mailDataList, counts unread mail, and forces SwitchTab(All), which rebuilds the visible
 * MailItem rows for that tab. Clicking a row fills the detail page. Confirm or close then sends a
 * read or replay request, and its callback updates the read state, UnreadCount and
 * Event_HasUnreadMail. Rows and attachment items are pooled: removed ones are parked under recycle
 * and queued, and the Add methods reuse them before creating new ones from the prefabs loaded in
 * Start.
 */
using UnityEngine;
using System.Collections;
using SimpleJson;
using System;
using System.Collections.Generic;

public class MailUI : BaseUI
{
	/// <summary>
	/// RefreshMailList maps mail type 1 to System, 2 to BattleInfo and 3 to Announce, and All shows
	/// all three; None is never displayed and only forces the next SwitchTab to run.
	/// </summary>
	public enum MailTab{
		None = -1,
		All = 0,
		System = 1,
		BattleInfo = 2,
		Announce = 3,
	}
	
	/// <summary>
	/// Number of unread mails from the last list load; the read and replay callbacks lower it by
	/// one per mail they mark read.
	/// </summary>
	private int unreadCount;
	public int UnreadCount {
		get{ 
			return unreadCount;
		}
		set {
			unreadCount = value;
		}
	}

	/// <summary>
	/// Raised with true when unread mail exists and with false once the count falls to zero or
	/// below; it is skipped while null.
	/// </summary>
	public System.Action<bool> Event_HasUnreadMail;
	public GameObject mailListPage;
	public GameObject mailDetailPage;
	public GameObject noMailContent;
	
	#region Mail Tab/UI Components
	public GameObject tabAll;
	public GameObject tabSystem;
	public GameObject tabBattleInfo;
	public GameObject tabAnnounce;
	public UITable mailTable;
	public UIScrollView mailListScrollView;
	public UILabel mailTitleLabel;
	public UILabel mailContentLabel;
	public UIScrollView mailContentScrollView;
	public BoxCollider2D mailContentDragCollider;
	public UILabel confirmButtonLabel;
	public GameObject attachmentRegion;
	public UIGrid attachmentGrid;
	public GameObject hasGot;
	/// <summary>
	/// Parent that holds pooled rows and attachment items while they are not in use.
	/// </summary>
	public Transform recycle;
	public ArrowIndicatorItem arrowIndicatorItem;
	#endregion
	
	public HasGotVFX hasGotVFX;
	public UIScrollView attachmentScrollView;
	
	private GameObject mailItemPrefab;
	private GameObject mailAttachmentItemPrefab;

	private List<MailAttachmentItem> attachmentItemList = new List<MailAttachmentItem>(4);
	private Queue<MailAttachmentItem> recycledMailAttachmentItemQueue = new Queue<MailAttachmentItem>(4);
	private List<MailItem> mailItemList = new List<MailItem>(10);
	private Queue<MailItem> recycledMailItemQueue = new Queue<MailItem>(10);
	private List<MailData> mailDataList = new List<MailData>(10);

	/// <summary>
	/// Starts true and is cleared after a successful list load.
	/// </summary>
	private bool dataDirty = true;
	public bool DataDirty {
		get {
			return dataDirty;
		} set {
			dataDirty = value;
		}
	}

	/// <summary>
	/// Because None never matches a real tab, resetting to it makes the next SwitchTab call rebuild
	/// even when it is given the same tab.
	/// </summary>
	private MailTab currentTab = MailTab.None;
	/// <summary>
	/// Row whose detail is open; it is null after a list rebuild or after its mail is removed, and
	/// the confirm, close and server callbacks read it.
	/// </summary>
	private MailItem currentMailItem;

	public static MailUI instance = null;

	public bool showPkLog;
	
	void Awake(){
	}

	// Use this for initialization
	void Start ()
	{
		// Registers with UISystem and hides the page, loads each prefab once, then forces a first
		// build of the All tab from whatever mailDataList holds.
		UISystem.Instance.mailUI = this;
		
		pageGameObject.SetActive(false);
		if(mailItemPrefab == null)
		{
			mailItemPrefab = Resources.Load("Prefab/MailItem") as GameObject;
		}
		
		if(mailAttachmentItemPrefab == null)
		{
			mailAttachmentItemPrefab = Resources.Load("Prefab/MailAttachmentItem") as GameObject;
		}
		
		this.currentTab = MailUI.MailTab.None;
		this.SwitchTab(MailTab.All);
	}
	
	public void Init()
	{
		// These handlers and the sort are attached on every call, so Init should run once or the
		// VFX callbacks fire repeatedly.
		hasGotVFX.OnFinished += OnHasGotAnimationFinished;
		hasGotVFX.OnBufferTimeFinished += OnHasGotAnimationBufferTimeFinished;
		mailTable.sorting = UITable.Sorting.Custom;
		mailTable.onCustomSort = SortMailByTimeAndRead;
		
		if(NetworkManager.GetChannelName().Contains("english")){
			UILabelLocalization[] labels = attachmentRegion.GetComponentsInChildren<UILabelLocalization>(true);
			if(labels != null){
				for(int i = 0; i < labels.Length; i++){
					if(labels[i].localizeKey == "attachment"){
						
						Vector3 temp = labels[i].transform.localPosition;
						// On english channels the label with key "attachment" is moved 30 units to
						// the right.
						temp.x = temp.x + 30;
						labels[i].transform.localPosition = temp;
						break;
					}
				}
			}
		}
	}
	
	public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
	{
		base.SetPageVisible(visible, popStackCount, changeVisibleCount);

		if(visible)
		{
			// Marks All as current until the reply arrives; RequestMailListFinish resets the tab
			// to None and rebuilds All anyway.
			currentTab = MailUI.MailTab.All;
			SwitchPage(true);
			NetworkManager.RequestMailList(RequestMailListFinish);
		}
	}

	public void SwitchPage(bool showMailList)
	{
		mailListPage.SetActive(showMailList);
		mailDetailPage.SetActive(!showMailList);
		
		if (!showMailList)
		{
			attachmentGrid.Reposition();
		}
	}

	public void SwitchTab(MailTab tab)
	{
		// Returns at once for the same tab, so callers that need a rebuild first set currentTab to
		// None, as Start and RequestMailListFinish do.
		if( tab == currentTab){
			return;
		}
		
		currentTab = tab;
		switch(tab)
		{
			case MailTab.All:
			{
				// Only the System and BattleInfo tab objects are toggled; All and Announce leave
				// both of them off.
				tabSystem.SetActive(false);
                tabBattleInfo.SetActive(false);
				RefreshMailList (tab);
				break;
			}
			case MailTab.System:
			{
				tabSystem.SetActive(true);
				tabBattleInfo.SetActive(false);
				RefreshMailList (tab);
				break;
			}
			case MailTab.BattleInfo:
			{
				tabSystem.SetActive(false);
                tabBattleInfo.SetActive(true);
				RefreshMailList (tab);
				break;
			}
			case MailTab.Announce:
			{
				tabSystem.SetActive(false);
                tabBattleInfo.SetActive(false);
				RefreshMailList (tab);
				break;
			}
			default:
			{
				break;
			}
		}   
	}

	public void RefreshMailList(MailTab tab)
	{
		int mailItemCountToAdd = 0;
		currentMailItem = null;
		RemoveAllMailItems();
		
		foreach(MailData mailData in mailDataList)
		{
			// For example, a type 2 mail shows on All and BattleInfo only, and a mail with any
			// type other than 1 to 3 shows on no tab.
			bool showOnCurrentTab = (mailData.type == 1 && (tab == MailTab.All || tab == MailTab.System)) || 
									(mailData.type == 2 && (tab == MailTab.All || tab == MailTab.BattleInfo)) || 
									(mailData.type == 3 && (tab == MailTab.All || tab == MailTab.Announce));
			if(showOnCurrentTab){
				MailItem mailItem = AddMailItem();
				mailItem.MailData = mailData;
				// Removing the handler before adding it keeps a recycled row from holding it
				// twice.
				mailItem.Event_OnClick -= MailItemOnClick;
				mailItem.Event_OnClick += MailItemOnClick;
				mailItemCountToAdd ++;
			}
		}
		
		if(mailItemList.Count <= 0){
			noMailContent.SetActive(true);
		}else{
			noMailContent.SetActive(false);
		}
		
		mailTable.Reposition();
		mailListScrollView.ResetPosition();
	}
	
	public MailItem AddMailItem()
	{
		MailItem retItem;
		if(recycledMailItemQueue.Count > 0)
		{	
			retItem = recycledMailItemQueue.Dequeue();
			// A recycled row is moved back from recycle under the table.
			retItem.transform.parent = mailTable.transform;
		}
		else
		{
			GameObject mailItemObj = NGUITools.AddChild(mailTable.gameObject, mailItemPrefab);
			retItem = mailItemObj.GetComponent<MailItem>();
		}
		
		mailItemList.Add(retItem);
		return retItem;
	}
	
	public void RemoveAllMailItems()
	{
		foreach(MailItem mailItem in mailItemList)
		{
			// Rows keep their objects and handlers; only their parent changes, so AddMailItem can
			// reuse them.
			recycledMailItemQueue.Enqueue(mailItem);
			mailItem.transform.parent = recycle;
		}
		
		mailItemList.Clear();
	}
	
	public void RemoveMailItem(MailItem removedItem)
	{
		foreach(MailItem mailItem in mailItemList)
		{
			if(mailItem == removedItem)
			{
				recycledMailItemQueue.Enqueue(mailItem);
				mailItem.transform.parent = recycle;
				// The list changes inside the foreach, which works only because the loop breaks
				// right after; an item that is not in the list is ignored.
				mailItemList.Remove(mailItem);
				mailListScrollView.ResetPosition();
				break;
			}
		}
	}
	
	public void RefreshMailDetail(MailData mailData)
	{
		mailTitleLabel.text = mailData.title;
		attachmentScrollView.ResetPosition();
		if (mailData.hasAttachment)
		{
			attachmentRegion.SetActive(true);
			// Relies on mailRewards holding a type array whenever hasAttachment is true; more than
			// 4 entries turn both arrows on, and 4 or fewer turn them off.
			if((mailData.mailRewards["type"] as JsonArray).Count > 4){
				arrowIndicatorItem.UpdateArrow(true, true);
			}else{
				arrowIndicatorItem.UpdateArrow(false, false);
			}
			
			// With attachments, the content area is clipped to height 290 centred at -45 to leave
			// room for the attachment region; the drag collider gets the same centre and height so
			// dragging matches the visible text.
			var newClipRegion = mailContentScrollView.GetComponent<UIPanel>().baseClipRegion;
			newClipRegion.y = -45;
			newClipRegion.w = 290;
			mailContentScrollView.GetComponent<UIPanel>().baseClipRegion = newClipRegion;
			
			var newCenter = mailContentDragCollider.center;
			newCenter.y = -45;
			mailContentDragCollider.center = newCenter;
			
			var newSize = mailContentDragCollider.size;
			newSize.y = 290;
			mailContentDragCollider.size = newSize;
			
		}
		else
		{
			attachmentRegion.SetActive(false);
			// Without attachments, the content area gets the full height 460 centred at -120, and
			// the collider follows it.
			var newClipRegion = mailContentScrollView.GetComponent<UIPanel>().baseClipRegion;
			newClipRegion.y = -120;
			newClipRegion.w = 460;
			mailContentScrollView.GetComponent<UIPanel>().baseClipRegion = newClipRegion;
			
			var newCenter = mailContentDragCollider.center;
			newCenter.y = -120;
			mailContentDragCollider.center = newCenter;
			
			var newSize = mailContentDragCollider.size;
			newSize.y = 460;
			mailContentDragCollider.size = newSize;
			
		}
		mailContentLabel.text = mailData.content;
		mailContentScrollView.ResetPosition();
		
		RemoveAllAttachmentItems();
		// type, id and num are parallel arrays read at the same index, so id and num must be at
		// least as long as type.
		if( mailData.mailRewards != null && mailData.mailRewards.ContainsKey("type")){
			JsonArray attachmentType = mailData.mailRewards["type"] as JsonArray;
			JsonArray attachmentId = mailData.mailRewards["id"] as JsonArray;
			JsonArray attachmentCount = mailData.mailRewards["num"] as JsonArray;
			for (int i = 0; i < attachmentType.Count; i++)
	        {
	            MailAttachmentItem attachmentItem = AddAttachmentItem();
	            attachmentItem.Reset(Convert.ToInt32(attachmentId[i]), (ItemType)Convert.ToInt32(attachmentType[i]), Convert.ToInt32(attachmentCount[i]), false);
	        }
			
			attachmentGrid.Reposition();
		}
		
		// Priority: an unread mail with attachments shows "gain", then a battle mail shows the
		// replay label, and everything else shows "confirm".
		if (!mailData.read && mailData.hasAttachment)
		{
			confirmButtonLabel.text = LocalizationTool.GetText("gain");
		}
        else if (mailData.type == 2)
        {
            confirmButtonLabel.text = LocalizationTool.GetText("replay_pkLog");
        }
		else
		{
			confirmButtonLabel.text = LocalizationTool.GetText("confirm");
		}
		
		
		// The claimed marker shows only for read mails with attachments.
		if (mailData.read && mailData.hasAttachment)
		{
			hasGot.SetActive(true);
		}
		else
		{
			hasGot.SetActive(false);
		}
	}
	
	public MailAttachmentItem AddAttachmentItem()
	{
		MailAttachmentItem retItem;
		// Same pooling as AddMailItem: reuse a parked item if one exists, otherwise create one
		// from the prefab.
		if(recycledMailAttachmentItemQueue.Count > 0)
		{	
			retItem = recycledMailAttachmentItemQueue.Dequeue();
			retItem.transform.parent = attachmentGrid.transform;
		}
		else
		{
			GameObject newItemObj = NGUITools.AddChild(attachmentGrid.gameObject, mailAttachmentItemPrefab);
			retItem = newItemObj.GetComponent<MailAttachmentItem>();
		}
		
		attachmentItemList.Add(retItem);
		return retItem;
	}
	
	public void RemoveAllAttachmentItems()
	{
		foreach(MailAttachmentItem mailItem in attachmentItemList)
		{
			recycledMailAttachmentItemQueue.Enqueue(mailItem);
			mailItem.transform.parent = recycle;
		}
		
		attachmentItemList.Clear();
	}
	
	public void RequestMailListFinish(JsonObject data)
	{
		int code = System.Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("RequestMailListFinish --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code)
		{
			JsonArray jsonMails = data["mails"] as JsonArray;
			mailDataList.Clear();
			
			UnreadCount = 0;
			foreach (JsonObject jsonObj in jsonMails)
			{
				MailData mailData = new MailData();
				mailData.Id = Convert.ToInt32(jsonObj["mid"]);
				mailData.title = jsonObj["title"].ToString();
				mailData.content = jsonObj["content"].ToString();
				mailData.from = jsonObj["from"].ToString();
				mailData.type = Convert.ToInt32(jsonObj["type"]);
				mailData.begin = Convert.ToInt64(jsonObj["begin"]);
				// State 2 means read, and hasAttach 1 means the mail carries attachments.
				mailData.read = Convert.ToInt32(jsonObj["state"]) == 2;
				mailData.hasAttachment = Convert.ToInt32(jsonObj["hasAttach"]) == 1;
				// The reward field holds a reward object for attachment mails but a replay id for
				// battle mails without attachments.
				if (mailData.hasAttachment)
				{
					JsonObject rewards = jsonObj["reward"] as JsonObject;
					mailData.mailRewards = rewards;
				}
                else if (mailData.type == 2)
                {
                    mailData.pkLogId = Convert.ToInt32(jsonObj["reward"]);
                }
                
				// Read system mails with attachments are dropped, matching ReadMailFinish, which
				// removes them once claimed; being read, they add nothing to UnreadCount.
				bool delete = mailData.type == 1 && mailData.hasAttachment && mailData.read;
				if (!delete)
				{
					mailDataList.Add(mailData);
				}
				
				if (!mailData.read)
				{
					UnreadCount++;
				}
			}
			
			// Only true is raised here; a list with no unread mail sends no event.
			if (UnreadCount > 0 && Event_HasUnreadMail != null)
			{
				Event_HasUnreadMail(true);
			}
			
			// Resetting to None forces the rebuild even if All was already current.
			this.currentTab = MailTab.None;
			this.SwitchTab(MailTab.All);
			DataDirty = false;
		}
	}
	
	public int CheckUnreadMail()
	{
		// Recounts from mailDataList only, and unlike the load callback it raises the event with
		// false as well as true.
		UnreadCount = 0;
		foreach (MailData mailData in mailDataList)
		{
			if (!mailData.read)
			{
				UnreadCount++;
			}
		}
		
		if (Event_HasUnreadMail != null)
		{
			Event_HasUnreadMail(UnreadCount > 0);
		}
		
		return UnreadCount;
	}

	#region Callbacks
	public void ConfirmButtonOnClick()
    {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		
		// Battle mails always request a replay and other unread mails request a read; a read mail,
		// or no open mail, just returns to the list. After a read, the list page comes back
		// through the VFX callbacks.
		if(currentMailItem != null){
            if (currentMailItem.MailData.type == 2)
            {
                NetworkManager.PvpReplay(currentMailItem.MailData.pkLogId, currentMailItem.MailData.Id, PvpReplayFinish);
                return;
            }
            else if (!currentMailItem.MailData.read )
            {
				NetworkManager.ReadMail(currentMailItem.MailData.Id, ReadMailFinish);
				return;
			}
           
		}
		
		SwitchPage(true);
    }
	
	public void CloseOnClick()
    {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		
		if(mailDetailPage.activeSelf){
			// Closing the detail marks an unread mail read only when it has no attachments; mails
			// with attachments stay unread until confirm claims them.
			if(currentMailItem != null && !currentMailItem.MailData.read && !currentMailItem.MailData.hasAttachment)
			{
				NetworkManager.ReadMail(currentMailItem.MailData.Id, ReadMailFinish);
			}else{
				SwitchPage(true);
			}
		}else{
			// Closing from the list page hides the whole mail UI.
			SetPageVisible(false, 0, 1);
		}
    }
	
	public void ReadMailFinish(JsonObject data)
	{
		int code = System.Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("ReadMailFinish --------------- with code:{0} data:{1}", code, data));
		
		if (NetworkManager.CODE_OK == code)
		{
			// Assumes currentMailItem is still the mail the request was sent for.
			currentMailItem.MailData.read = true;
			currentMailItem.RefreshReadState();
			if( data.ContainsKey("reward")){
				JsonObject obj = data["reward"] as JsonObject;
				ItemHelper.ReceiveItems(obj, true, true);
			}

			// Announcements and claimed system mails are removed from both the data and the rows,
			// and currentMailItem is cleared, so the attachment-icon step below skips them.
			if (currentMailItem.MailData.type == 3 || (currentMailItem.MailData.type == 1 && currentMailItem.MailData.hasAttachment))
			{
				mailDataList.Remove(currentMailItem.MailData);
				this.RemoveMailItem(currentMailItem);
				this.mailTable.repositionNow = true;
                this.currentMailItem = null;
			}
			
			// The VFX plays after every successful read, with or without a reward.
			hasGotVFX.PlayAnimation();

            // Lowered once per successful read; going from 1 to 0 raises false.
            UnreadCount--;
			if (UnreadCount <= 0 && Event_HasUnreadMail != null)
			{
				Event_HasUnreadMail(false);
			}

            // Hides the row's attachment icon for a read mail with attachments whose row was kept.
            if (currentMailItem != null && currentMailItem.MailData.read && currentMailItem.MailData.hasAttachment)
            {
                currentMailItem.attachmentIcon.SetActive(false);
            }
		}
	}

    public void PvpReplayFinish(JsonObject data)
    {
        int code = System.Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("PvpReplayFinish --------------- with code:{0} data:{1}", code, data));

        if (NetworkManager.CODE_OK == code)
        {
            // Captured before read is set, so replaying an already read mail does not lower the
            // count.
            bool wasUnread = !currentMailItem.MailData.read;
            currentMailItem.MailData.read = true;
            
            currentMailItem.RefreshReadState();

            // Hides the mail and city UIs, then starts the replay as an Invade battle in which the
            // player is not the attacker, feeding the server reply to the pre-battle UI before the
            // battle UI is shown.
            SetPageVisible(false, 0, 1);

            UISystem.Instance.cityUI.SetPageVisible(false, 0, 0);
            showPkLog = true;
            BattleManager.iAmAttacker = false;
            UISystem.Instance.preBattleUI.BattleType = BattleType.Invade;
            UISystem.Instance.preBattleUI.FightCallback(data);
            UISystem.Instance.battleUI.SetPageVisible(true);

            if (wasUnread)
                UnreadCount--;
            if (UnreadCount <= 0 && Event_HasUnreadMail != null)
            {
                Event_HasUnreadMail(false);
            }
        }
    }

    
	public void TabAllOnClick()
    {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		this.SwitchTab(MailTab.All);
    }
	public void TabSystemOnClick()
    {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		this.SwitchTab(MailTab.System);
    }
	
	public void TabBattleInfoOnClick()
    {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		this.SwitchTab(MailTab.BattleInfo);
    }
	
	public void TabAnnounceOnClick()
    {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		this.SwitchTab(MailTab.Announce);
    }
	
	public void MailItemOnClick(MailItem item)
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		currentMailItem = item;
        RefreshMailDetail(currentMailItem.MailData);
		SwitchPage(false);
	}
	
	#endregion
    
	#region Annimation Callbacks
	
	private void OnHasGotAnimationFinished()
	{
		// Shows the claimed marker once the VFX animation ends.
		hasGot.SetActive(true);
	}
	
	private void OnHasGotAnimationBufferTimeFinished()
	{
		// Returns to the list only if the animation has already stopped when its buffer time ends.
		if(!hasGotVFX.IsPlaying)
		{
			SwitchPage(true);
		}
	}
	
	/// <summary>
	/// Unread adds 1000, newer adds 100, so unread always sorts first. Example: unread older 1000
	/// against read newer 100 puts the unread one first. Equal times give the 100 to neither.
	/// </summary>
	private int SortMailByTimeAndRead(Transform a, Transform b)
	{
		int scoreA = 0;
		int scoreB = 0;
		
		long timeA = a.GetComponent<MailItem>().MailData.begin;
		long timeB = b.GetComponent<MailItem>().MailData.begin;
		
		if (timeA > timeB)
		{
			scoreA += 100;
		}
		else if (timeB > timeA)
		{
			scoreB += 100;
		}
		
		bool readA = a.GetComponent<MailItem>().MailData.read;
		bool readB = b.GetComponent<MailItem>().MailData.read;
		
		if(!readA)
		{
			scoreA += (10) * 100;
		}
		
		if(!readB)
		{
			scoreB += (10) * 100;
		}
		
		// Negated so the higher score sorts first; for example, scoreA 1100 against scoreB 1000
		// returns -100 and puts a before b.
		return -(scoreA - scoreB);
	}
	#endregion
}
