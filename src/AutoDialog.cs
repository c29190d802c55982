/*
 * A message dialog page with a title, text, speaker picture and up to three buttons. SetContent
 * fills it, picks the buttons by ConfirmStyle and resets the button texts, so SetYesButtonText and
 * SetNoButtonText must come after it. Callbacks are set separately. Yes and No end in the confirm
 * callback with true or false. The close button, or any tap when anyTouchClose is set, ends in the
 * close callback.
 */
using System;
using UnityEngine;

public class AutoDialog : BaseUI
{
    public UILabel titleLabel;
    public UILabel contentLabel;
    public UILabel yesButtonLabel;
    public UILabel noButtonLabel;
    public UISprite menuBg;
    public UISprite speakerSprite;
    public GameObject yesButton;
    public GameObject noButton;
    public GameObject closeButton;
    public bool anyTouchClose;

    Action<bool> confirmCallback;
    Action closeCallback;

    public void SetContent(string title, string content, ConfirmStyle confirmStyle)
    {
        titleLabel.text = title;
        contentLabel.text = content;
        SetConfirmStyle(confirmStyle);
    }

    // Shows the buttons the style asks for and puts back the default button texts.
    protected void SetConfirmStyle(ConfirmStyle confirmStyle)
    {
        // YesNo shows Yes and No, NoButton shows only the close button, and any other style shows
        // only Yes.
        yesButton.SetActive(confirmStyle != ConfirmStyle.NoButton);
        noButton.SetActive(confirmStyle == ConfirmStyle.YesNo);
        closeButton.SetActive(confirmStyle == ConfirmStyle.NoButton);
        yesButtonLabel.text = LocalizationTool.GetText("confirm");
        noButtonLabel.text = LocalizationTool.GetText("cancel");
    }

    public void SetConfirmCallback(Action<bool> callback)
    {
        confirmCallback = callback;
    }

    public void SetCloseCallback(Action callback)
    {
        closeCallback = callback;
    }

    public void SetYesButtonText(string text)
    {
        yesButtonLabel.text = text;
    }

    public void SetNoButtonText(string text)
    {
        noButtonLabel.text = text;
    }

    public void SetSpeakerStyle(XiaoChanStyle style)
    {
        // The sprite name is built from the enum member's name, so renaming a XiaoChanStyle member
        // needs a matching sprite.
        speakerSprite.spriteName = "xiaochan_" + style;
    }

    public void Show()
    {
        SetPageVisible(true);
    }

    public void ToggleShow()
    {
        SetPageVisible(!IsVisible);
    }

    public void YesButtonOnClick()
    {
        Close(true, true);
    }

    public void NoButtonOnClick()
    {
        Close(true, false);
    }

    public void CloseButtonOnClick()
    {
        Close(false, false);
    }

    public void AnyTouchOnClick()
    {
        // With anyTouchClose off, taps outside the buttons are ignored.
        if (anyTouchClose)
        {
            CloseButtonOnClick();
        }
    }

    // The dialog is hidden and its callbacks dropped before one of them runs, so a callback may show
    // this dialog again with new content.
    void Close(bool confirm, bool result)
    {
        Action<bool> onConfirm = confirmCallback;
        Action onClose = closeCallback;
        confirmCallback = null;
        closeCallback = null;
        SetPageVisible(false);
        if (confirm && onConfirm != null)
        {
            onConfirm(result);
        }
        else if (!confirm && onClose != null)
        {
            onClose();
        }
    }
}
