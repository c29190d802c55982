using System;
using UnityEngine;
using SimpleJson;

// The login page: picks the game server, starts loading, then logs in and enters the game.
public class InitialUI : BaseUI
{
    public UITexture backgroundTexture;
    public UILabel currentServerLabel;
    static InitialUI instance;

    public static InitialUI Instance { get { return instance; } }

    void Awake()
    {
        instance = this;
        pageGameObject.SetActive(false);
    }

    // The login page comes with its own scene (InitialUIScene), so it registers itself with UISystem.
    void Start()
    {
        UISystem.Instance.initialUI = this;
    }

    // When fonts and background finished loading before the page shows, the launch page is replaced
    // here; otherwise UISystem.LoadReplacementFont does it once they finish.
    public void GetServerList(bool showPage)
    {
        if (showPage)
        {
            pageGameObject.SetActive(true);
            if (UISystem.isFontLoaded)
            {
                GameManager.Instance.gameLaunchUI.pageObject.SetActive(false);
                backgroundTexture.mainTexture = GameManager.Instance.gameLoadUI.backgroundTexture.mainTexture;
            }
        }
        NetworkManager.Instance.GetServerList(GetServerListFinish);
    }

    void GetServerListFinish(JsonObject data)
    {
        if (Convert.ToInt32(data["code"]) != NetworkManager.CODE_OK)
        {
            UISystem.ShowDialog(ReplyMessage(data), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, delegate(bool ok) { GetServerList(false); });
            return;
        }
        JsonObject server = (data["servers"] as JsonArray)[0] as JsonObject;
        NetworkManager.Instance.gameServerAddress = server["address"].ToString();
        currentServerLabel.text = server["name"].ToString();
        GameManager.Instance.ServerListReceived = true;
    }

    public void StartButtonOnClick()
    {
        if (GameManager.GameState == GameManager.State.Login && GameManager.Instance.ServerListReceived)
        {
            GameManager.Instance.ChangeState(GameManager.State.Loading);
        }
    }

    public void ConnectGameServer()
    {
        NetworkWaitingMask.ShowMask(true, "Login");
        NetworkManager.Instance.Login(LoginFinish);
    }

    // A refused login shows the server's message; its yes button tries again.
    void LoginFinish(JsonObject data)
    {
        NetworkWaitingMask.ShowMask(false, "Login");
        if (Convert.ToInt32(data["code"]) != NetworkManager.CODE_OK)
        {
            UISystem.ShowDialog(ReplyMessage(data), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, delegate(bool ok) { ConnectGameServer(); });
            return;
        }
        GameSystem.InitFromLogin(data);
        ActivityUI.instance.InitTaskProgress(data["jobs"] as JsonArray);
        UISystem.Instance.Init();
        UISystem.Instance.ShowFirstPage();
        EnterGameLoadUI.Instance.loadingPage.SetActive(false);
        NetworkManager.Instance.StartPush();
        if (string.IsNullOrEmpty(Player.PlayerName) && TutorialManager.CurrentIndex == TutorialManager.Index_EnterName)
        {
            UISystem.ShowRenameDialog(RenameType.NewName);
        }
    }

    static string ReplyMessage(JsonObject data)
    {
        return data.ContainsKey("msg") ? data["msg"].ToString() : data["code"].ToString();
    }
}
