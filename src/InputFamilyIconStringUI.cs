/*
 * Takes up to two characters of text for a family icon and passes them to the family UI. Longer
 * input shows an error dialog and is cut down to one character. Valid input is stored on the
 * family UI with the fixed icon id 999999, and then this page and the head icon chooser are
 * hidden.
 */
using UnityEngine;
using SimpleJson;

public class InputFamilyIconStringUI : BaseUI
{
    public UIInput playerNameInput;
	private int charLimit = 2;

    public void ButtonConfirmOnClick()
    {
		if(playerNameInput.value.Length > charLimit){
			UISystem.ShowDialog(LocalizationTool.GetText("family_icon_string_length_error"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty, null,(() =>{
				// The dialog callback trims the input to its first character, and the length test
				// above guarantees that index 0 exists.
				playerNameInput.value = playerNameInput.value[0].ToString();
			}), string.Empty, string.Empty, true);
			return;
		}
        UISystem.Instance.familyUI.SelectedFamilyIconString = playerNameInput.value;
        UISystem.Instance.familyUI.SelectedFamilyIconId = 999999;
        SetPageVisible(false);
        UISystem.Instance.headIconChoosingUI.SetPageVisible(false);
        
    }
	
	public void ButtonCLoseOnClick()
    {
        SetPageVisible(false);
    }
	

}
