/*
 * Holds a quit dialog's widgets and four action slots. Each button handler runs its own action,
 * and a button whose action is null does nothing.
 */
using System;
using UnityEngine;

// The SDK's quit dialog view; UISystem copies its widgets into quitDialog and wires the actions.
public class QuitDialogView_MoreFun : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel contentLabel;
    public UILabel yesButtonLabel;
    public UILabel noButtonLabel;
    public UILabel logoutButtonLabel;
    public UISprite menuBackgroundSprite;
    public GameObject yesButtonObject;
    public GameObject noButtonObject;
    public Action cancelAction;
    public Action quitAction;
    public Action closeAction;
    public Action logOutAction;

    public void CancelButtonOnClick()
    {
        Run(cancelAction);
    }

    public void QuitButtonOnClick()
    {
        Run(quitAction);
    }

    public void CloseButtonOnClick()
    {
        Run(closeAction);
    }

    public void LogoutButtonOnClick()
    {
        Run(logOutAction);
    }

    /// <summary>
    /// Shared null check, so every handler ignores an action that was never assigned.
    /// </summary>
    static void Run(Action action)
    {
        if (action != null)
        {
            action();
        }
    }
}
