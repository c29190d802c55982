/*
 * Turns SaveDialog into a five-choice dialog. SetContent hides the yes button and clears the
 * disabled index, and texts and the callback are set separately. A click on any enabled button
 * closes the page and passes that button's 1-based number to the callback.
 */
using System;

public class SaveDialog5Btn : SaveDialog
{
    public UILabel[] buttonLabels = new UILabel[5];
    Action<int> buttonCallback;
    int disabledButton;

    // The five choice buttons take the place of the yes button; the no button cancels.
    public new void SetContent(string content, string title)
    {
        base.SetContent(content, title);
        yesButton.SetActive(false);
        // 0 matches no button, because clicks report 1 to 5, so all five buttons start enabled.
        disabledButton = 0;
    }

    public void SetButtonCallback(Action<int> callback)
    {
        buttonCallback = callback;
    }

    public void SetButton1Text(string text) { buttonLabels[0].text = text; }
    public void SetButton2Text(string text) { buttonLabels[1].text = text; }
    public void SetButton3Text(string text) { buttonLabels[2].text = text; }
    public void SetButton4Text(string text) { buttonLabels[3].text = text; }
    public void SetButton5Text(string text) { buttonLabels[4].text = text; }

    public void DisableButton(int index)
    {
        disabledButton = index;
    }

    public void Button1OnClick() { ButtonOnClick(1); }
    public void Button2OnClick() { ButtonOnClick(2); }
    public void Button3OnClick() { ButtonOnClick(3); }
    public void Button4OnClick() { ButtonOnClick(4); }
    public void Button5OnClick() { ButtonOnClick(5); }

    void ButtonOnClick(int index)
    {
        if (index == disabledButton)
        {
            return;
        }
        Action<int> callback = buttonCallback;
        SetPageVisible(false);
        if (callback != null)
        {
            callback(index);
        }
    }
}
