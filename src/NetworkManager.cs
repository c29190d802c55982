/*
 * Talks to the query, account and game servers with JSON POST requests, each run as a coroutine.
 * Each public call builds its body with Body and goes through Account or Game to Post and Send.
 * Send hands the callback, if there is one, a JsonObject that always has a code. StartPush runs a
 * polling loop on the game server that passes each pushed message to a handler chosen by its
 * route, until Close is called. Awake must have run before any static route, because those routes
 * reach the server through the instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using SimpleJson;

public class NetworkManager : MonoBehaviour
{
    public const int CODE_OK = 0;
    /// <summary>
    /// Send puts this code in its own reply when no parseable reply with a code arrived.
    /// </summary>
    public const int CODE_NO_RESPONSE = -1;
    /// <summary>
    /// Seconds Send waits for one attempt; push polls use PushTimeout instead.
    /// </summary>
    const float RequestTimeout = 10f;
    const float PushTimeout = 15f;

    public static string queryServerAddress;
    public static string channel;
    public string dataServerAddress;
    /// <summary>
    /// Used as a format string: Account puts the route in its {0}. Game instead appends a slash and
    /// the route to gameServerAddress.
    /// </summary>
    public string accountServerAddress;
    public string gameServerAddress;
    /// <summary>
    /// Cleared by the first successful Login reply and never set back in this class.
    /// </summary>
    public bool neverEnterGame = true;
    // While set, a request that gets no reply is sent again (up to 3 times) before it fails.
    public bool EnableAutoReconnect { get; set; }

    private static NetworkManager instance;
    /// <summary>
    /// Set by StartPush so a second call does not start a second loop; Close clears it, which also
    /// ends Poll at its next check.
    /// </summary>
    private bool pushing;
    private static readonly Dictionary<string, string> headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };
    /// <summary>
    /// Poll looks up each pushed message's route here, so every route the server pushes needs an
    /// entry.
    /// </summary>
    private readonly Dictionary<string, Action<JsonObject>> pushHandlers = new Dictionary<string, Action<JsonObject>>
    {
        { "job_progress", d => ActivityUI.instance.PushRefreshTaskProgress(d) },
        { "eatbread", d => ActivityUI.instance.PushRefreshChiBaoZi(d) },
        { "pay_success", d =>
            {
                // A paid month card comes with its new days; their events update the month-card page.
                JsonObject detail = d["detail"] as JsonObject;
                // These go through the Player properties, so their change events fire before the
                // gift-bag page handles the reply.
                Player.MonthCardDays = Convert.ToInt32(detail["monthCardDays"]);
                Player.SuperMonthCardDays = Convert.ToInt32(detail["superMonthCardDays"]);
                UISystem.Instance.giftBagUI.PaySuccessFinish(d);
            } },
    };

    static NetworkManager()
    {
        // Runs once, before the class is first used. A missing settings.json or a missing key
        // makes the type fail to initialize.
        JsonObject settings = SimpleJson.SimpleJson.DeserializeObject<JsonObject>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "settings.json")));
        queryServerAddress = settings["queryServerAddress"].ToString();
        channel = settings["channel"].ToString();
    }

    public static NetworkManager Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        // Game and every static route reach the server through this instance.
        instance = this;
    }

    public static string GetChannelName()
    {
        return channel;
    }

    static JsonObject Body(params object[] pairs)
    {
        JsonObject body = new JsonObject();
        // Arguments alternate key and value; for example, Body("mid", 7) gives {"mid":7}. Each key
        // must be a string, and an odd count of arguments fails when pairs[i + 1] is read.
        for (int i = 0; i < pairs.Length; i += 2)
            body[(string)pairs[i]] = pairs[i + 1];
        return body;
    }

    IEnumerator Send(string url, JsonObject body, Action<JsonObject> callback, float timeout)
    {
        JsonObject reply = null;
        // tries counts the attempts already made. With EnableAutoReconnect set there are at most
        // four sends, the first and three more 2 seconds apart; without it there is only one.
        for (int tries = 0; reply == null; tries++)
        {
            WWW www = new WWW(url, Encoding.UTF8.GetBytes(body.ToString()), headers);
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            // Checked once per frame; an attempt that has not finished within the timeout counts
            // as no reply, and so does text that is not a JSON object.
            while (!www.isDone && clock.Elapsed.TotalSeconds < timeout)
                yield return null;
            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                try { reply = SimpleJson.SimpleJson.DeserializeObject<JsonObject>(www.text); }
                catch (Exception) { }
            }
            if (reply != null || !EnableAutoReconnect || tries >= 3)
                break;
            yield return new WaitForSeconds(2f);
        }
        // A reply without a code is replaced as well, so callers can always read data["code"].
        if (reply == null || !reply.ContainsKey("code"))
            reply = Body("code", CODE_NO_RESPONSE);
        if (callback != null)
            callback(reply);
    }

    void Post(string url, JsonObject body, Action<JsonObject> callback)
    {
        StartCoroutine(Send(url, body, callback, RequestTimeout));
    }

    void Account(string route, JsonObject body, Action<JsonObject> callback)
    {
        Post(string.Format(accountServerAddress, route), body, callback);
    }

    static void Game(string route, JsonObject body, Action<JsonObject> callback)
    {
        // Static so the route helpers can be static; for example, route login posts to
        // gameServerAddress + "/login".
        instance.Post(instance.gameServerAddress + "/" + route, body, callback);
    }

    #region boot and account
    public void QueryServerAddress(Action<JsonObject> callback)
    {
        Post(queryServerAddress + "/query_server", Body("channel", channel), callback);
    }

    public void ActiveGame(GameActiveType type)
    {
        // No callback, so the reply is dropped; the machine name serves as device id, and the enum
        // is sent by its name.
        Account("active_game", Body("type", type.ToString(), "channel", channel, "deviceid", Environment.MachineName), null);
    }

    public void idfa_deviceid_replace(Action<JsonObject> callback)
    {
        Account("idfa_deviceid_replace", Body("deviceid", Environment.MachineName, "idfa", "idfa-" + Environment.MachineName), callback);
    }

    public void GetServerList(Action<JsonObject> callback)
    {
        Account("server_list", Body("channel", channel), callback);
    }

    public void Login(Action<JsonObject> callback)
    {
        // On success the wrapper clears neverEnterGame before the caller's callback runs.
        Game("login", Body("channel", channel), data =>
        {
            if (Convert.ToInt32(data["code"]) == CODE_OK)
                neverEnterGame = false;
            callback(data);
        });
    }

    public void StartPush()
    {
        if (pushing)
            return;
        pushing = true;
        StartCoroutine(Poll());
    }

    IEnumerator Poll()
    {
        while (pushing)
        {
            JsonObject reply = null;
            // Yielding the nested Send runs it to the end inside this coroutine; its callback sets
            // reply, so reply always has a code here.
            yield return Send(gameServerAddress + "/push", Body(), r => reply = r, PushTimeout);
            // A failed poll waits 2 seconds before the next one; after a successful poll the next
            // one starts at once.
            if (Convert.ToInt32(reply["code"]) != CODE_OK)
            {
                yield return new WaitForSeconds(2f);
                continue;
            }
            // The reply must hold a pushes array, and each message in it needs a route and data;
            // messages are handled in order.
            foreach (JsonObject message in reply["pushes"] as JsonArray)
            {
                pushHandlers[message["route"].ToString()](message["data"] as JsonObject);
            }
        }
    }

    public void Close()
    {
        pushing = false;
        // This also ends any requests still in flight, and their callbacks then never run;
        // StartPush can start a new loop afterwards.
        StopAllCoroutines();
    }
    #endregion

    #region pay
    public void PayStart(int price, int rechargeId, Action<JsonObject> callback)
    {
        // Body keys are the names the server reads; for example, rechargeId is sent as payid.
        Game("pay_start", Body("price", price, "payid", rechargeId), callback);
    }

    public void PayCancel(string orderGo, Action<JsonObject> callback)
    {
        Game("pay_cancel", Body("orderGo", orderGo), callback);
    }

    public void PayAppstoreDone(string transactionId, string receipt, Action<JsonObject> callback)
    {
        Game("pay_appstore_done", Body("transactionID", transactionId, "receipt", receipt), callback);
    }

    public static void PayGiftRecv(int rechargeId, Action<JsonObject> callback)
    {
        Game("pay_gift_recv", Body("payid", rechargeId), callback);
    }

    public static void MonthCardRecv(Action<JsonObject> callback)
    {
        Game("month_card_recv", Body(), callback);
    }

    public static void SuperMonthCardRecv(Action<JsonObject> callback)
    {
        Game("super_month_card_recv", Body(), callback);
    }

    public static void GetMonthCardGroupPurchaseData(Action<JsonObject> callback)
    {
        Game("month_card_group_purchase", Body(), callback);
    }

    public static void BuyGrowFund(Action<JsonObject> callback)
    {
        Game("buy_grow_fund", Body(), callback);
    }
    #endregion

    #region activity
    public static void ActivityReward(int actId, Action<JsonObject> callback)
    {
        Game("activity_reward", Body("actid", actId), callback);
    }

    public static void JobReward(int jobId, Action<JsonObject> callback)
    {
        Game("job_reward", Body("jobid", jobId), callback);
    }

    public static void JobBoxReward(Action<JsonObject> callback)
    {
        Game("job_box_reward", Body(), callback);
    }

    public static void MonthCheckIn(Action<JsonObject> callback)
    {
        Game("month_check_in", Body(), callback);
    }

    public static void OnlineReward(Action<JsonObject> callback)
    {
        Game("online_reward", Body(), callback);
    }

    public static void CDKeyExchange(string key, Action<JsonObject> callback)
    {
        Game("cdkey_exchange", Body("key", key), callback);
    }

    public static void ShareWXReward(Action<JsonObject> callback)
    {
        Game("share_wx_reward", Body(), callback);
    }

    public static void EatBaoZi(Action<JsonObject> callback)
    {
        Game("eat_bread", Body(), callback);
    }
    #endregion

    #region army
    public static void AutoAddSoldier(SoldierId soldierId, int count, Action<JsonObject> callback)
    {
        // The enum is cast so the body carries its number, unlike ActiveGame, which sends the
        // name.
        Game("auto_add_soldier", Body("soldierid", (int)soldierId, "count", count), callback);
    }
    #endregion

    #region mail and name
    public static void RequestMailList(Action<JsonObject> callback)
    {
        Game("mail_list", Body(), callback);
    }

    public static void ReadMail(int mailId, Action<JsonObject> callback)
    {
        Game("read_mail", Body("mid", mailId), callback);
    }

    public static void PvpReplay(int pkLogId, int mailId, Action<JsonObject> callback)
    {
        Game("pvp_replay", Body("pklogid", pkLogId, "mid", mailId), callback);
    }

    public static void Rename(string name, Action<JsonObject> callback)
    {
        Game("rename", Body("name", name), callback);
    }

    public static void UseRenameCard(PropId propId, string name, Action<JsonObject> callback)
    {
        Game("use_rename_card", Body("propid", (int)propId, "name", name), callback);
    }

    public static void RandomName(Action<JsonObject> callback)
    {
        Game("random_name", Body(), callback);
    }
    #endregion
}
