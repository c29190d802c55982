/*
 * Lets the player type a name, either a first name or a new name paid for with a renaming prop,
 * and sends it to the server. Setting RenameType redraws the title and clears the input. Confirm
 * checks the length against 2 and charLimit, then calls NetworkManager.Rename or UseRenameCard.
 * The matching callback stores the new name and hides the page on success, or shows the server's
 * message on failure. The random-name button fills the input with a name fetched from the server.
 */
using UnityEngine;
using SimpleJson;

public class InputNameUI : BaseUI
{
	public UIInput playerNameInput;
	public UILabel titleLabel;
	public UILabel inputLabel;
	
	/// <summary>
	/// Every assignment to RenameType, even of the same value, calls UpdateAll and so empties the
	/// input.
	/// </summary>
	private RenameType mRenameType;
	public RenameType RenameType {
		get {
			return mRenameType;
		} set {
			mRenameType = value;
			
			UpdateAll();
		}
	}
	
	/// <summary>
	/// Defaults to the renaming prop and is passed to UseRenameCard as the prop to spend.
	/// </summary>
	private PropId mPropId = PropId.RenamingProp;
	public PropId PropId {
		get {
			return mPropId;
		} set {
			mPropId = value;
		}
	}

	/// <summary>
	/// Upper bound for the name length; the lower bound is a fixed 2, checked in
	/// ButtonConfirmOnClick.
	/// </summary>
	private int charLimit = 7;

	/// <summary>
	/// On english channels the limit is raised from 7 to 15 and the child named "Label" gets font size 50; the
	/// limit is copied to the input field here.
	/// </summary>
	void Start(){
		
		if(NetworkManager.GetChannelName().Contains("english")){
			charLimit = 15;
			
			UILabel[] labels = pageGameObject.GetComponentsInChildren<UILabel>(true);
			if(labels != null){
				for(int i = 0; i < labels.Length; i++){
					if(labels[i].gameObject.name == "Label"){
						labels[i].fontSize = 50;
						break;
					}
				}
			}
		}
		
		playerNameInput.characterLimit = charLimit;
	}
	
	private void UpdateAll(){
		
		// The default label falls through to NewName, so any type other than UseRenameCard gets
		// the new-name title.
		switch(mRenameType)
		{
		default:
		case RenameType.NewName:
			titleLabel.text = LocalizationTool.GetText("please_enter_player_name");
			break;
		case RenameType.UseRenameCard:
			titleLabel.text = LocalizationTool.GetText("please_enter_new_player_name");
			break;
		}
		
		playerNameInput.value = string.Empty;
		inputLabel.text = LocalizationTool.GetText("2_to_7_characters");
		
	}

    public void ButtonConfirmOnClick()
    {
        // With the default limit 7, names of 1 or 8 characters show the error and 2 to 7 pass; on
        // english channels up to 15 pass.
        if (playerNameInput.value.Length < 2 || playerNameInput.value.Length > charLimit)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("player_name_length_error"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
            return;
        }

        if (RenameType == RenameType.NewName)
        {
            NetworkManager.Rename(playerNameInput.value, RenameFinish);
        }
        else if (RenameType == RenameType.UseRenameCard)
        {
            NetworkManager.UseRenameCard(PropId, playerNameInput.value, UseRenameCardFinish);
        }
    }
	
	public void ButtonRandomNameOnClick()
    {
        NetworkManager.RandomName(GetRandomNameFinish);
    }
	
	public void ButtonCloseOnClick()
    {
        // Close only hides the page in rename-card mode; in new-name mode the button does nothing,
        // so the page stays until a rename succeeds.
        if (RenameType == RenameType.UseRenameCard)
        {
            SetPageVisible(false);
        }
    }

    void RenameFinish(JsonObject data)
    {
        UnityEngine.Debug.Log("RenameFinish --------------- " + data.ToString());
        int code = System.Convert.ToInt32(data["code"]);
        if (NetworkManager.CODE_OK == code)
        {
            // On success the typed value becomes the player name, and the tutorial advances only
            // if it is waiting at the enter-name step.
            Player.PlayerName = playerNameInput.value;
            SetPageVisible(false);
            if (TutorialManager.CurrentIndex == TutorialManager.Index_EnterName)
            {
                TutorialManager.NextStep();
            }
        }
        else
        {
            UISystem.ShowDialog(data["msg"].ToString(), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
        }
    }

    void UseRenameCardFinish(JsonObject data)
    {
        UnityEngine.Debug.Log("UseRenameCardFinish --------------- " + data.ToString());
        int code = System.Convert.ToInt32(data["code"]);
        if (NetworkManager.CODE_OK == code)
        {
            // The name and the remaining renaming-prop count are taken from the server reply
            // rather than from local values.
            Player.PlayerName = System.Convert.ToString(data["newNick"]);
            GameSystem.Props[PropId.RenamingProp].PropCount = System.Convert.ToInt32(data["propNum"]);
            SetPageVisible(false);
            UISystem.ShowDialog(LocalizationTool.GetText("rename_success"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal);
        }
        else
        {
            UISystem.ShowDialog(data["msg"].ToString(), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
        }
    }

    void GetRandomNameFinish(JsonObject data)
    {
        UnityEngine.Debug.Log("GetRandomNameFinish --------------- " + data.ToString());
        int code = System.Convert.ToInt32(data["code"]);
        if (NetworkManager.CODE_OK == code)
        {
            // In new-name mode the random name is applied to Player at once, before confirm; in
            // rename-card mode only the input is filled.
            if (RenameType == RenameType.NewName)
            {
                Player.PlayerName = data["name"].ToString();
            }
            playerNameInput.value = data["name"].ToString();
        }
    }
}
