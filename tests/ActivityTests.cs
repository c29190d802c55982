/*
 * Tests of the activity screen. Each test boots a Game whose saved state Play edits first, then
 * drives the screen's click handlers. It advances frames with RunUntil or Frames until the reply
 * shows up, and then checks entry states in Activity.ActivityStatus, labels, resources and player
 * values. Refused reads the console output that Play captures, so a refusal is detected by its
 * logged callback line rather than by any change on screen.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using static ActivityId;
using static ActivityState;

public class ActivityTests
{
    /// <summary>
    /// Replaced by every Play call, so Refused only counts log lines from the game booted last.
    /// xUnit runs the tests of one class one after another, so they do not share it at the same
    /// time.
    /// </summary>
    static StringWriter log;

    // Claimable: login 2-3, check-in 3, city 3, hero 5, online 10 min, spend 100, job 2.
    static Game Play(Action<JsonObject> edit = null)
    {
        // Game calls this with the path of the state file; it is rewritten in place before Boot
        // reads it.
        Game game = new Game(f =>
        {
            JsonObject s = JsonNode.Parse(File.ReadAllText(f)).AsObject();
            foreach (var v in new (string, JsonNode)[] { ("name", "Liu Bei"), ("tutorialIndex", 7), ("vip", 2), ("onlineSeconds", 700) })
                s["player"][v.Item1] = v.Item2;
            s["heros"][0]["level"] = 6;
            // Job index 2 gets zero progress and an unclaimed reward, which sets up the daily task
            // entries checked below.
            s["jobs"][2]["num"] = 0;
            s["jobs"][2]["isrecv"] = 0;
            s["eatBreadHours"] = new JsonArray();
            // The edit runs after the defaults above, so it can override them, e.g. vip 1 in
            // RefusedRequestsChangeNothing replaces the 2 set here.
            edit?.Invoke(s);
            File.WriteAllText(f, s.ToJsonString());
        });
        // Output is redirected before Boot so that the callbacks logged during and after boot all
        // land in log.
        Console.SetOut(log = new StringWriter());
        game.Boot();
        return game;
    }

    /// <summary>
    /// Shows the screen only when it is hidden, then picks the activity by clicking its summary
    /// item. If the screen is already open, the item is clicked at once with no wait.
    /// </summary>
    static ActivityUI Open(Game game, ActivityId id)
    {
        ActivityUI ui = UISystem.Instance.activityUI;
        if (!ui.IsVisible)
        {
            ui.ShowPage(id);
            game.RunUntil(() => ui.IsVisible);
        }
        Engine.FindAll<ActivitySummaryItem>().First(s => s.ActivityId == id).OnClick();
        return ui;
    }

    /// <summary>
    /// First throws when no item on screen matches, so a test fails here if the page for id is not
    /// shown.
    /// </summary>
    static ActivityItem Item(ActivityId id, int entry) => Engine.FindAll<ActivityItem>().First(i => i.ActId == id && i.ItemId == entry);

    static ActivityState State(ActivityId id, int entry) => Activity.ActivityStatus[id][entry].state;

    static void Is(ActivityState state, ActivityId id, int entry) => Assert.Equal(state, State(id, entry));

    /// <summary>
    /// Splitting on the marker gives one more piece than there are occurrences, so Length &gt;
    /// count waits until at least count refusals have been logged, e.g. count 2 needs three pieces.
    /// </summary>
    static void Refused(Game game, string callback, int count = 1)
    {
        game.RunUntil(() => log.ToString().Split(callback + " --------------- with code:2").Length > count);
    }

    static int Food => GameSystem.Resources[ResourceId.Food].ResourceCount;

    [Fact]
    public void ScreenOpensOnAClaimClaimsAndReloadsItsAtlas()
    {
        using (Game game = Play())
        {
            ActivityUI ui = UISystem.Instance.activityUI;
            UISystem.Instance.cityUI.ButtonActivityOnClick();
            game.RunUntil(() => ui.IsVisible);
            Assert.NotNull(ui.activityAtlasSprites[0].atlas);
            // One summary item per activity, 11 in all, with the login reward page selected by
            // default.
            Assert.Equal(11, ui.ActivitySummaryItemList.Count);
            Assert.True(ui.ActivitySummaryItemList[LoginReward].selectedMark.activeSelf);
            int food = Food;
            Item(LoginReward, 2).OnClick();
            game.RunUntil(() => State(LoginReward, 2) == Received);
            Assert.True(UISystem.Instance.rewardDlg.IsVisible);
            // Login entry 2 is expected to grant exactly 400 food.
            Assert.Equal(food + 400, Food);
            Assert.Equal("Received", Item(LoginReward, 2).buttonLabel.text);
            Item(LoginReward, 1).OnClick();
            Assert.Equal("Log in on more days to claim this.", UISystem.Instance.commonDlg.contentLabel.text);

            ui.CloseOnClick();
            // Two frames pass before the atlas is expected to be released after closing.
            game.Frames(2);
            Assert.Null(ui.activityAtlasSprites[0].atlas);
            Vector3 home = ui.activitySummaryScrollView.transform.localPosition;
            ui.ShowPage(YBReward);
            game.RunUntil(() => ui.IsVisible);
            Assert.NotNull(ui.activityAtlasSprites[0].atlas);
            Assert.True(ui.ActivitySummaryItemList[YBReward].selectedMark.activeSelf);
            // Opening on YBReward is expected to scroll the summary list 420 units left (4 × 105)
            // from where it sat.
            Assert.Equal(home.x - 4 * 105, ui.activitySummaryScrollView.transform.localPosition.x);
        }
    }

    [Fact]
    public void ScreenOpensWithoutItsAtlasWhenTheBundleFailsToLoadAndLoadsItNextTime()
    {
        string bundle = Path.Combine(Application.streamingAssetsPath, "ArtRes", ArtResManager.Activity_Res_Path);
        using (Game game = Play())
        {
            ActivityUI ui = UISystem.Instance.activityUI;
            // The bundle is moved aside so that loading the atlas fails on this opening only.
            File.Move(bundle, bundle + ".away");
            try
            {
                UISystem.Instance.cityUI.ButtonActivityOnClick();
                game.RunUntil(() => ui.IsVisible);
            }
            finally
            {
                // Restored in finally so that later tests still find the bundle, even when the
                // wait above throws.
                File.Move(bundle + ".away", bundle);
            }
            Assert.Null(ui.activityAtlasSprites[0].atlas);
            ui.CloseOnClick();
            game.Frames(2);
            ui.ShowPage(LoginReward);
            game.RunUntil(() => ui.IsVisible);
            Assert.NotNull(ui.activityAtlasSprites[0].atlas);
        }
    }

    [Fact]
    public void MonthCardCountReplyAfterLeavingItsPageWaitsForTheNextVisit()
    {
        using (Game game = Play())
        {
            ActivityUI ui = Open(game, GrowFund);
            // Sets purchaseMonthCardCount in the state PhoneTests.State returns for this game, so
            // the month card page's request reads 50.
            PhoneTests.State(game)["activity"]["purchaseMonthCardCount"] = 50;
            Open(game, MonthCardGroupPurchase);
            // The page is left before the count reply arrives. The reply must update Activity
            // without switching the visible page back.
            Open(game, GrowFund);
            game.RunUntil(() => Activity.PurchaseMonthCardCount == 50);
            Assert.True(ui.activityPageGrowFund.activeSelf);
            Assert.False(ui.activityPageMonthCardPurchase.activeSelf);
            Open(game, MonthCardGroupPurchase);
            Assert.Equal("50/50", Item(MonthCardGroupPurchase, 2).progressLabel.text);
            Assert.Equal("Claim", Item(MonthCardGroupPurchase, 2).buttonLabel.text);
        }
    }

    [Fact]
    public void StatusRulesPerKind()
    {
        // One check-in day makes entry 1 received, entry 2 claimable and entry 3 still waiting.
        using (Game game = Play(s => s["player"]["monthCheckInDays"] = 1))
        {
            Is(Received, LoginReward, 1);
            Is(Finish, LoginReward, 3);
            Is(Received, MonthCheckIn, 1);
            Is(Finish, MonthCheckIn, 2);
            Is(Start, MonthCheckIn, 3);
            Is(Received, CityLevelUp, 2);
            Is(Finish, CityLevelUp, 3);
            Is(Start, CityLevelUp, 4);
            Is(Start, GrowFund, 2);
            // Buying the fund alone moves entry 3 from waiting to claimable.
            Player.BoughtGrowFund = true;
            Is(Finish, GrowFund, 3);
            Is(Finish, HeroLevelUp, 1);
            Is(Start, HeroLevelUp, 2);
            Is(Finish, OnlineReward, 1);
            Is(Start, OnlineReward, 2);
            Is(Start, YBReward, 2);
            Player.YuanBao -= 400;
            // After 400 more is spent, the total cut is expected to be 520, which is enough for
            // entry 2.
            Assert.Equal(520, Activity.YBCut);
            Is(Finish, YBReward, 2);
            Is(Finish, MonthCardGroupPurchase, 1);
            Is(Start, MonthCardGroupPurchase, 2);
            // ChiBaoZi has one entry, at Activity.CHI_BAO_ZI_ENTRY, and it stays Start while
            // eatBreadHours is empty.
            Is(Start, ChiBaoZi, Activity.CHI_BAO_ZI_ENTRY);
            Is(Start, DailyTask, 1);
            Is(Finish, DailyTask, 2);
            // LoginReward is expected here; its entry 3 is Finish.
            Assert.Equal(LoginReward, Activity.CheckHasFinishedActivity());
        }
    }

    [Fact]
    public void PackedClaimsOfEachKindComeBackReceived()
    {
        using (Game game = Play())
        {
            ActivityUI ui = Open(game, GrowFund);
            // The fund is bought first so that GrowFund entry 2 turns claimable for the loop
            // below.
            ui.BuyGrowFundOnClick();
            game.RunUntil(() => Player.BoughtGrowFund);
            Assert.False(ui.growFundBuyContent.activeSelf);
            foreach (var claim in new[] { (CityLevelUp, 3), (GrowFund, 2), (HeroLevelUp, 1),
                (YBReward, 2), (MonthCardGroupPurchase, 1), (OnlineReward, 1) })
            {
                Open(game, claim.Item1);
                Assert.Equal("Claim", Item(claim.Item1, claim.Item2).buttonLabel.text);
                Item(claim.Item1, claim.Item2).OnClick();
                // Each claim waits for its Received state before the next one is sent, so replies
                // never overlap.
                game.RunUntil(() => State(claim.Item1, claim.Item2) == Received);
            }
        }
    }

    [Fact]
    public void DailyChestOpensWithAllTasksButOneDone()
    {
        using (Game game = Play())
        {
            ActivityUI ui = Open(game, DailyTask);
            // With tasks left undone, the chest click only shows the reward preview titled "Task
            // chest" and does not open it.
            ui.DailyTaskBoxOnClick();
            Assert.Equal("Task chest", UISystem.Instance.rewardDlg.titleLabel.text);
            Item(DailyTask, 2).OnClick();
            game.RunUntil(() => State(DailyTask, 2) == Received);
            Assert.False(Activity.DailyTaskBoxRecv);
            Open(game, MonthCheckIn);
            // Claiming check-in entry 3 is expected to complete daily task 3, shown as 1/1 below.
            Item(MonthCheckIn, 3).OnClick();
            game.RunUntil(() => State(DailyTask, 3) == Finish);
            Open(game, DailyTask);
            Assert.Equal("1/1", Item(DailyTask, 3).progressLabel.text);
            Assert.Equal("Claim reward", ui.boxRewardLabel.text);
            // Task 1 is still Start here, so the chest opens with one task left undone.
            ui.DailyTaskBoxOnClick();
            game.RunUntil(() => Activity.DailyTaskBoxRecv);
            Assert.True(ui.boxOpen.activeSelf);
        }
    }

    [Fact]
    public async Task EatBaoZiOpensByPushAndEatsFourBunsOverFrames()
    {
        using (Game game = Play())
        {
            Assert.Equal(0, Activity.EatBaoZiState);
            // Sets the hours on the test server directly. The client sends no request for them, so
            // the change to state 1 has to arrive by push.
            await new HttpClient().PostAsync("http://127.0.0.1:" + game.Port + "/test/eat_bread_hours", new StringContent("{\"hours\":[[0,24]]}"));
            game.RunUntil(() => Activity.EatBaoZiState == 1);
            ActivityUI ui = Open(game, ChiBaoZi);
            int ap = Player.AP;
            ui.EatBaoZiButtonOnClick();
            game.Frames(5);
            Assert.Equal(4, ui.BaoZiCount);
            int frames = 0;
            // frames counts the calls to the predicate while waiting, which serves as a measure of
            // how many frames the eating takes.
            game.RunUntil(() => { frames++; return Activity.EatBaoZiState == 2; });
            Assert.InRange(frames, 40, 60);
            Assert.Equal(ap + 50, Player.AP);
            Assert.Equal("+50", ui.apChangeItem.changeNumberLabel.text);
            Is(Received, ChiBaoZi, Activity.CHI_BAO_ZI_ENTRY);
        }
    }

    [Fact]
    public void CDKeyGivesItsRewardOnceThenIsRefused()
    {
        using (Game game = Play())
        {
            ActivityUI ui = Open(game, ExchangeCode);
            int yuanbao = Player.YuanBao;
            ui.exchangeCodeLabel.text = "WELCOME2024";
            ui.CDKeyExchangeButtonOnClick();
            // A successful exchange clears the input label, and that is what the wait watches for.
            game.RunUntil(() => ui.exchangeCodeLabel.text == "");
            Assert.Equal(yuanbao + 100, Player.YuanBao);
            foreach (string key in new[] { "WELCOME2024", "NOSUCHKEY" })
            {
                ui.exchangeCodeLabel.text = key;
                ui.CDKeyExchangeButtonOnClick();
                // log keeps both refusals, so the unknown key waits for a second logged refusal
                // while the reused key waits for only the first.
                Refused(game, "CDKeyExchangeFinish", key == "NOSUCHKEY" ? 2 : 1);
                // A refused key stays in the input.
                Assert.Equal(key, ui.exchangeCodeLabel.text);
            }
            Assert.Equal(yuanbao + 100, Player.YuanBao);
        }
    }

    [Fact]
    public void RefusedRequestsChangeNothing()
    {
        // vip 1 replaces the default vip 2, and this is expected to make the fund purchase
        // refused.
        using (Game game = Play(s => s["player"]["vip"] = 1))
        {
            ActivityUI ui = Open(game, GrowFund);
            ui.BuyGrowFundOnClick();
            Refused(game, "BuyGrowFundFinish");
            Assert.False(Player.BoughtGrowFund);
            Assert.True(ui.growFundBuyContent.activeSelf);
            Open(game, LoginReward);
            int food = Food;
            Item(LoginReward, 2).OnClick();
            // Claims the same entry twice without waiting in between. One claim is refused, and
            // the food below proves the 400 was granted only once.
            Item(LoginReward, 2).OnClick();
            Refused(game, "ActivityRewardFinish");
            game.RunUntil(() => State(LoginReward, 2) == Received);
            Assert.Equal(food + 400, Food);
        }
    }
}
