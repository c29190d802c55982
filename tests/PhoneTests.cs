/*
 * Runs the game as an iPhone or Android player and checks the calls it makes through the platform
 * plugins. Each test redirects the console into a buffer, because plugin calls are printed there,
 * and Calls parses those lines. State reaches into the running GameServer's private JSON state,
 * which the tests both read and change while the game runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class PhoneTests : IDisposable
{
    const string Named = "\"name\": \"Liu Bei\", \"tutorialIndex\": 7";
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    public PhoneTests()
    {
        // The synchronized wrapper serializes writes from several threads. xUnit builds a new
        // instance per test, so each test starts with an empty buffer, and Dispose restores the
        // console.
        Console.SetOut(TextWriter.Synchronized(output));
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }

    // A named player past the tutorial, with the given buildings first.
    static Action<string> Edit(string buildings = "")
    {
        // The buildings text goes in front of the existing entries, so a building is passed with a
        // trailing comma.
        return f => File.WriteAllText(f, File.ReadAllText(f).Replace("\"name\": \"\", \"tutorialIndex\": 1", Named).Replace("\"buildings\": [", "\"buildings\": [" + buildings));
    }

    internal static JsonObject State(Game game)
    {
        // Returns the server's live object, so edits to it change what the server answers.
        return (JsonObject)typeof(GameServer).GetField("state", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.Server);
    }

    // The argument lists of the stand-in's printed calls to the notification plugin's method.
    string[][] Calls(string method)
    {
        string prefix = "[android] com.go.SLGSanGuo.UnityNotificationManager." + method + "(";
        // Keeps each line that starts with the prefix and splits the text after the prefix at ", "
        // into argument strings.
        return output.ToString().Split('\n').Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length).Split(", ")).ToArray();
    }

    static void BuyStarterPack(Game game)
    {
        game.Boot();
        UISystem.Instance.cityUI.GiftBagButtonOnClick();
        // With no gifts in the state, the button opens 3001.
        Assert.Equal(3001, UISystem.Instance.giftBagUI.RechargeId);
        UISystem.Instance.giftBagUI.BuyOnClick();
    }

    static void OpenQuitDialog(Game game)
    {
        Engine.PressKey(KeyCode.Escape);
        game.Frames(2);
        Assert.True(UISystem.Instance.quitDialog.IsVisible);
    }

    [Fact]
    public void IPhoneHotDataAsksTheStoreWhichAnswersNoProducts()
    {
        using (Game game = new Game(null, true, RuntimePlatform.IPhonePlayer))
        {
            // On iPhone the hot data asks the store for products, and the localized error shows
            // when none come back.
            game.RunUntil(() => SceneManager.SceneMerged);
            Assert.True(UISystem.Instance.commonDlg.IsVisible);
            Assert.Equal(LocalizationTool.GetText("request_product_id_error"), UISystem.Instance.commonDlg.contentLabel.text);
        }
    }

    [Fact]
    public void IPhoneReplacesTheIdfaBeforeGettingTheServerListAndAsksAgainAfterARefusal()
    {
        // The stand-in refuses the replacement while its state has no device table.
        using (Game game = new Game(f => File.WriteAllText(f, File.ReadAllText(f).Replace("\"devices\": {}", "\"devices\": null")), true, RuntimePlatform.IPhonePlayer))
        {
            FieldInfo failed = typeof(GameManager).GetField("queryServerAddressFailed", BindingFlags.NonPublic | BindingFlags.Instance);
            // Waits for the failure flag, then gives the live state an empty table so the next
            // attempt succeeds.
            game.RunUntil(() => (bool)failed.GetValue(GameManager.Instance));
            State(game)["devices"] = new JsonObject();
            game.RunUntil(() => GameManager.Instance.ServerListReceived);
            Assert.Equal("idfa-" + Environment.MachineName, (string)State(game)["devices"][Environment.MachineName]);
        }
    }

    [Fact]
    public void IPhoneFailedPurchaseShowsTheFailureAndCancelsItsOrder()
    {
        using (Game game = new Game(Edit(), true, RuntimePlatform.IPhonePlayer))
        {
            BuyStarterPack(game);
            JsonNode order = null;
            // The lambda stores the first order as it checks it, so the asserts after the wait
            // read the cancelled order.
            game.RunUntil(() => (order = State(game)["orders"].AsArray().FirstOrDefault()) != null && (string)order["state"] == "cancelled"
                && !IAPManager.iapIdToOrderGoDict.ContainsKey("com.quatevia.tkd.diamond9"));
            Assert.Equal(3001, (int)order["payid"]);
            Assert.Equal("购买失败", UISystem.Instance.commonDlg.contentLabel.text);
            Assert.False(NetworkWaitingMask.Instance.IsShowing());
            Assert.False(Player.PayGiftIds.ContainsKey(3001));
        }
    }

    [Fact]
    public void IPhonePaidPurchaseHandsItsReceiptToTheServer()
    {
        using (Game game = new Game(Edit(), true, RuntimePlatform.IPhonePlayer))
        {
            // Makes the next purchase succeed, so its transaction reaches the server.
            StoreKitPlugin.PayNextPurchase = true;
            BuyStarterPack(game);
            game.RunUntil(() => output.ToString().Contains("StoreKit: finished transaction"));
            Assert.Single(State(game)["transactions"].AsArray());
            // The receipt alone leaves the order unpaid.
            Assert.Equal("unpaid", (string)State(game)["orders"][0]["state"]);
        }
    }

    [Fact]
    public void AndroidAsksForTheSplashAndLogOutRestartsOnlyOutsideTheLoginPage()
    {
        using (Game game = new Game(Edit(), true, RuntimePlatform.Android))
        {
            // This call is printed during the Game constructor, before any frame has run.
            Assert.Contains("[android] com.game.sdk.Bridge.StartSplashActivity()", output.ToString());
            game.RunUntil(() => InitialUI.Instance != null && GameManager.Instance.ServerListReceived && UISystem.Instance.initialUI != null);
            OpenQuitDialog(game);
            // On the login page, logout signs out without restarting.
            Game.One<QuitDialogView_MoreFun>().LogoutButtonOnClick();
            Assert.Contains("com.game.sdk.Bridge.SdkLogout()", output.ToString());
            Assert.DoesNotContain("ReStartGame", output.ToString());
            Game.One<QuitDialogView_MoreFun>().CancelButtonOnClick();

            game.Boot();
            UISystem.CloseDialog();
            OpenQuitDialog(game);
            Game.One<QuitDialogView_MoreFun>().LogoutButtonOnClick();
            Assert.Contains("com.game.sdk.Bridge.ReStartGame()", output.ToString());
        }
    }

    [Fact]
    public void AndroidQuitSchedulesTheDailyBuildAndApNotificationsWithStoredIds()
    {
        // This building entry has 300 s left, and its one-off notification is asserted to name the
        // Medical House.
        using (Game game = new Game(Edit("{\"id\": 2, \"level\": 0, \"state\": 1, \"remain\": 300, \"heros\": []},"), true, RuntimePlatform.Android))
        {
            game.Boot();
            // The building uses 1073741823, the next id is 0, and 1 is stored afterwards. The
            // daily ids instead start at 1073741824.
            PlayerProfile.SaveAndroidNotificationID(1073741823);
            UISystem.CloseDialog();
            OpenQuitDialog(game);
            Game.One<QuitDialogView_MoreFun>().QuitButtonOnClick();
            DateTime now = DateTime.Now;

            Assert.True(Engine.QuitRequested);
            Assert.Single(Calls("CancelAll"));
            string[][] daily = Calls("SetRepeatingNotification");
            Assert.Equal(3, daily.Length);
            int[] hours = { 12, 18, 21 };
            for (int i = 0; i < 3; i++)
            {
                DateTime at = DateTime.Today.AddHours(hours[i]);
                // A time already past today moves to tomorrow. At 19:00, for example, noon and
                // 18:00 fall tomorrow, while 21:00 is 7,200,000 ms away.
                at = at < now ? at.AddDays(1) : at;
                Assert.Equal((1073741824 + i).ToString(), daily[i][0]);
                Assert.InRange(long.Parse(daily[i][1]), (at - now).TotalMilliseconds - 5000, (at - now).TotalMilliseconds + 1000);
                // The next-to-last argument is the repeat interval, 86,400,000 ms, one day.
                Assert.Equal("86400000", daily[i][^2]);
            }
            string[][] once = Calls("SetNotification");
            Assert.Equal(2, once.Length);
            Assert.Equal(new[] { "1073741823", "0" }, once.Select(c => c[0]));
            Assert.InRange(long.Parse(once[0][1]), 295000, 300000);
            Assert.Contains(GameSystem.Buildings[BuildingId.MedicalHouse].NameText, once[0][2]);
            // The delay is the missing AP times the recovery interval in seconds, times 1000 for
            // milliseconds.
            double apFull = (Constant.AP_MAX + DataManager.GetVipData(Player.Vip).ApPlus - Player.APFloat) * Constant.AP_RECOVER_INTERVAL * 1000;
            Assert.InRange(long.Parse(once[1][1]), apFull - 5000, apFull + 5000);
            Assert.Equal(1, PlayerProfile.LoadAndroidNotificationID());
        }
    }
}
