/*
 * Drives the client from boot to game entry through a single State field advanced by ChangeState,
 * which runs ExitState on the old state and EnterState on the new one. Init fires the server
 * address request and moves straight on to Launch. Update then moves Launch to Login once the
 * launch timer expires and localized text has loaded, and moves Loading to EnterGame once scenes
 * are merged. During Login, Update polls flags set by network callbacks: it retries a failed
 * address query, requests the server list once the address arrives, and starts hot-data
 * processing, whose completion loads the scenes. The static instance is assigned in Awake, so
 * Instance and GameState only work after that.
 */
using System;
using System.Collections;
using UnityEngine;
using SLGSanGuo.DataClass;
using GOLib.Tool;
using SimpleJson;

public class GameManager : MonoBehaviour
{
    #region life cycle functions

    /// <summary>
    /// The static instance is set last, after asset init and the Android splash call; reading
    /// GameState before this runs dereferences a null instance.
    /// </summary>
    private void Awake()
    {
        AssetManager.Init();
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidInterfaces.CallStartSplashActivity();
        }

        instance = this;
    }

    private void Start()
    {
        EnterGameLoadUI.Instance.loadingPage.gameObject.SetActive(false);
        // OnSceneMergeFinished is empty; the Loading to EnterGame transition comes from polling
        // SceneManager.SceneMerged in Update.
        SceneManager.Instance.Event_ScenesMergeFinish += OnSceneMergeFinished;

        AssetManager.Event_ProcessHotDataFinish += OnHotDataFinished;

        // This runs synchronously: InitGame starts the address coroutine and calls
        // ChangeState(State.Launch), so state is already Launch when this line returns.
        ChangeState(State.Init);

        UISystem.InitStaticFontDict();
        UISystem.LoadReplacementFont();
        // Text data loads asynchronously; only its success callback sets gameLaunched, which gates
        // leaving Launch, so on a load error the game stays on the launch page.
        CoroutineTool.DoCoroutine(AssetManager.LoadPackedData("TextDatas.unity3d", "TextDatas", OnTextDataLoadFinished));
    }

    private void Update()
    {
        switch (state)
        {
            case State.None:
                break;
            case State.Launch:
                {
                    // timer only advances in Launch and is never reset, so with launchPageDuration
                    // 1 and text data arriving at 3 seconds, Login starts at 3 seconds, not 1.
                    timer += Time.deltaTime;
                    if (timer > launchPageDuration)
                    {
                        if (gameLaunched)
                        {
                            ChangeState(State.Login);
                        }
                    }
                }
                break;
            case State.Login:
                {
                    // A failed reply arms a 2-second countdown; at zero the flag is cleared before
                    // re-querying, so one failure sends one retry and its callback may arm the
                    // next.
                    if (queryServerAddressFailed && queryServerAddressTimer > 0f)
                    {
                        queryServerAddressTimer -= RealTime.deltaTime;
                        if (queryServerAddressTimer <= 0f)
                        {
                            queryServerAddressFailed = false;
                            NetworkManager.Instance.QueryServerAddress(QueryServerAddressFinish);
                        }
                    }

                    // Needs both the Login entry flag and a successful address reply (plus the
                    // device-id step on iPhone); the server list is requested once, whichever
                    // arrives last.
                    if (startLoadingScene && serverInfoReceived)
                    {
                        InitialUI.Instance.GetServerList(true);
                        startLoadingScene = false;
                    }

                    // ServerListReceived is set through the public property; startUpdateHotData
                    // keeps ProcessHotData to a single call.
                    if(!startUpdateHotData && ServerListReceived)
                    {
                        AssetManager.ProcessHotData();
                        startUpdateHotData = true;
                    }
                }
                break;
            case State.Loading:
                {
                    // No call in this class changes to Loading; it is entered through the public
                    // ChangeState.
                    if (SceneManager.SceneMerged)
                        ChangeState(State.EnterGame);
                }
                break;
            default:
                break;
        }

        // These run every frame in every state, including None.
        DownloadManager.Instance.Update();
        AssetManager.Update();
    }

    #endregion

    #region private variables

    public static GamePhase Phase = default(GamePhase);
    /// <summary>
    /// Minimum seconds the launch page shows, compared against timer in Update.
    /// </summary>
    private float launchPageDuration = 1;
    #endregion

    #region public variables
    /// <summary>
    /// Raised after state is updated but before EnterState, so a nested change such as Init to
    /// Launch raises it once per state, in order.
    /// </summary>
    public Action<State> Event_StateChanged;
    public bool ServerListReceived
    {
        get { return serverListReceived; }
        set { serverListReceived = value; }
    }
    public static State GameState
    {
        get { return instance.state; }
    }

    #endregion

    #region api
    public enum State
    {
        None = 0,
        Init = 1,
        Launch = 2,
        Login = 3,
        Loading = 4,
        EnterGame = 5,
    }

    public static GameManager Instance
    {
        get { return instance; }
    }

    public State GetCurrentState()
    {
        return state;
    }

    #endregion

    #region private functions
    private void EnterState(State state)
    {
        switch (state)
        {
            case State.Init:
                InitGame();
                break;
            case State.Launch:
                LaunchGame();
                break;
            case State.Login:
                InitLoginPage();
                break;
            case State.Loading:
                StartGameLoading();
                break;
            case State.EnterGame:
                EnterGame();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Every branch is empty, so leaving a state has no side effect.
    /// </summary>
    private void ExitState(State state)
    {
        switch (state)
        {
            case State.None:
                break;
            case State.Launch:
                break;
            case State.Login:
                break;
            case State.Loading:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Changing to the current state does nothing. EnterState may call ChangeState itself, so the
    /// inner change completes inside the outer one.
    /// </summary>
    public void ChangeState(State state)
    {
        if (this.state == state) return;
        ExitState(this.state);
        this.state = state;
        if (Event_StateChanged != null)
            Event_StateChanged(this.state);
        EnterState(this.state);
    }
    #endregion

    #region init game

    private void InitGame()
    {
        RequestServerInfo();
        ChangeState(State.Launch);
    }

    private void LaunchGame()
    {
        Debug.Log("开始启动游戏");
        gameLaunchUI.pageObject.gameObject.SetActive(true);
    }

    private void OnTextDataLoadFinished(string error, UnityEngine.Object loadObject)
    {
        if (error != null)
        {
            Debug.LogError(error);
            return;
        }
        if (loadObject == null)
        {
            Debug.LogError("加载本地化文本失败！");
            return;
        }

        DataManager.SetTextDatas(loadObject as TextDatas);
        DataManager.textDataLoaded = true;
        if (DataManager.Event_TextData_Loaded != null)
            DataManager.Event_TextData_Loaded();
        gameLaunched = true;
    }

    void OnSceneMergeFinished()
    {

    }

    private void OnHotDataFinished()
    {
        NetworkManager.Instance.ActiveGame(GameActiveType.Install);
        SceneManager.Instance.LoadScenes();
    }

    #endregion

    #region server request
    /// <summary>
    /// The mask keyed "QueryServerAddress" is hidden only on a successful reply, so it stays up
    /// across failed attempts and retries.
    /// </summary>
    public IEnumerator GetServerAddress()
    {
        yield return 0;//ensure executed in main thread
        NetworkWaitingMask.ShowMask(true, "QueryServerAddress");
        NetworkManager.Instance.QueryServerAddress(QueryServerAddressFinish);
    }

    private void QueryServerAddressFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        if (NetworkManager.CODE_OK == code)
        {
            NetworkWaitingMask.ShowMask(false, "QueryServerAddress");
            NetworkManager.Instance.dataServerAddress = string.Format("http://{0}{1}", data["dataserver"].ToString(), "/data/{0}/{1}/{2}");
            NetworkManager.Instance.accountServerAddress = string.Format("http://{0}{1}", data["webserver"].ToString(), "/{0}");

            if (Application.platform==RuntimePlatform.IPhonePlayer)
            {
                NetworkManager.Instance.idfa_deviceid_replace(idfa_deviceid_replaceFinish);
                NetworkWaitingMask.ShowMask(true, "idfa_deviceid_replace");
            }
            else
            {
                serverInfoReceived = true;
                NetworkManager.Instance.ActiveGame(GameActiveType.Update);
            }
        }
        else
        {
            // Update only counts this retry down in Login, so a failure during Launch waits until
            // Login begins.
            queryServerAddressFailed = true;
            queryServerAddressTimer = 2f;
        }
    }

    private void idfa_deviceid_replaceFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        if (NetworkManager.CODE_OK == code)
        {
            NetworkWaitingMask.ShowMask(false, "idfa_deviceid_replace");
            serverInfoReceived = true;
            NetworkManager.Instance.ActiveGame(GameActiveType.Update);
        }
        else
        {
            // A failed device-id step retries from the address query, not from this step.
            queryServerAddressFailed = true;
            queryServerAddressTimer = 2f;
        }
    }

    private void RequestServerInfo()
    {
        Debug.Log("开始请求服务器信息");
        CoroutineTool.DoCoroutine(GetServerAddress());
    }

    #endregion

    #region init login page

    private void InitLoginPage()
    {
        // InitialUI is touched from Update only after this flag and serverInfoReceived are both
        // set.
        Application.LoadLevelAdditive("InitialUIScene");
        startLoadingScene = true;
    }

    #endregion

    #region game loading

    private void StartGameLoading()
    {
        Debug.Log("开始加载游戏");
        InitialUI.Instance.pageGameObject.SetActive(false);
        // Shows the loading page that Start hid.
        EnterGameLoadUI.Instance.loadingPage.gameObject.SetActive(true);
    }

    #endregion

    #region enter game

    private void EnterGame()
    {
        Debug.Log("开始拉取用户信息，准备进入游戏！");
        InitialUI.Instance.ConnectGameServer();
    }

    #endregion

    #region private variables
    private State state;
    private float timer;

    public GameLaunchUI gameLaunchUI;
    public EnterGameLoadUI gameLoadUI;
    private static GameManager instance = null;
    /// <summary>
    /// Set only by the text-data success callback; gates Launch to Login.
    /// </summary>
    private bool gameLaunched = false;
    private bool startLoadingScene = false;
    private bool startUpdateHotData = false;
    /// <summary>
    /// Set on a successful address reply, or after the device-id step on iPhone.
    /// </summary>
    private bool serverInfoReceived = false;
    private bool serverListReceived = false;

    private bool queryServerAddressFailed = false;
    private float queryServerAddressTimer = 0f;
    #endregion
}
