/*
 * Drives the gift-bag and month-card pages of a booted game against the in-process GameServer.
 * Start rewrites the copied state before the server reads it. The tests then call the page
 * handlers directly and wait frames for the server's replies, reading Player, GameSystem and the
 * UI objects to check each step.
 */
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class GiftBagTests
{
    /// <summary>
    /// Start swaps this exact text for its cards argument, so passing Cards itself keeps the
    /// state's own card counters: twelve days on the ordinary card, none on the super card, neither
    /// claimed.
    /// </summary>
    const string Cards = "\"monthCardDays\": 12, \"monthCardRecv\": 0, \"superMonthCardDays\": 0, \"superMonthCardRecv\": 0";

    // A named player with the given month cards and paid gift bags.
    static Game Start(string cards, string gifts)
    {
        // Each Replace does nothing when its text is absent, so if the state's wording drifts, the
        // player silently stays unnamed at tutorial step 1 instead of named at step 7.
        return new Game(f => File.WriteAllText(f, File.ReadAllText(f)
            .Replace("\"name\": \"\", \"tutorialIndex\": 1", "\"name\": \"Liu Bei\", \"tutorialIndex\": 7")
            .Replace(Cards, cards).Replace("\"payGiftIds\": []", "\"payGiftIds\": " + gifts)));
    }

    // The test's own call that marks an order paid (the billing stand-in never does).
    static async Task MarkPaid(Game game, string orderGo)
    {
        using (HttpClient http = new HttpClient())
        {
            // Posts to the /test/pay route on this game's port, and a reply without code 0 fails
            // the test before any frames run.
            HttpResponseMessage reply = await http.PostAsync("http://127.0.0.1:" + game.Port + "/test/pay", new StringContent("{\"orderId\":\"" + orderGo + "\"}", Encoding.UTF8, "application/json"));
            Assert.Contains("\"code\":0", await reply.Content.ReadAsStringAsync());
        }
    }

    static int Items(UIGrid grid)
    {
        // Passing false skips inactive children, so only the items on show are counted.
        return grid.GetComponentsInChildren<GiftBagItem>(false).Length;
    }

    static GiftBagUI OpenMonthCards(Game game)
    {
        // The gift bag button's page is asserted visible at once, but this page is waited on over
        // frames before it is returned.
        UISystem.Instance.cityUI.MonthCardButtonOnClick();
        game.RunUntil(() => UISystem.Instance.giftBagUI.IsVisible);
        return UISystem.Instance.giftBagUI;
    }

    [Fact]
    public void GiftBagButtonOpensTheFirstUnclaimedGiftBag()
    {
        // With 3001 already received, the page is expected to open on 3002.
        using (Game game = Start(Cards, "[{\"id\": 3001, \"recv\": 1}]"))
        {
            game.Boot();
            UISystem.Instance.cityUI.GiftBagButtonOnClick();
            GiftBagUI ui = UISystem.Instance.giftBagUI;
            Assert.True(ui.IsVisible);
            Assert.Equal(3002, ui.RechargeId);
            Assert.True(ui.giftBagPage.activeSelf && !ui.monthCardPage.activeSelf);
            Assert.Equal("General Pack", ui.titleLabel.text);
            Assert.Equal("$14.99", ui.priceLabel.text);
            Assert.Equal(3, Items(ui.itemList));
            Assert.True(ui.buyObj.activeSelf);
        }
    }

    [Fact]
    public async Task GiftPurchaseStaysUnpaidUntilMarkedPaidThenIsClaimedOnce()
    {
        // Only 3002 is recorded, so the gift bag button opens 3001, the gift bought here.
        using (Game game = Start(Cards, "[{\"id\": 3002, \"recv\": 1}]"))
        {
            game.Boot();
            // The order map is static and outlives earlier games, so clearing it lets the wait
            // below see only this purchase's order.
            IAPManager.iapIdToOrderGoDict.Clear();
            UISystem.Instance.cityUI.GiftBagButtonOnClick();
            GiftBagUI ui = UISystem.Instance.giftBagUI;
            ui.BuyOnClick();
            game.RunUntil(() => IAPManager.iapIdToOrderGoDict.ContainsKey("com.quatevia.tkd.diamond9"));
            // Forty frames give an unpaid order the chance to be credited, and nothing may change:
            // 3001 stays absent and YuanBao stays at 800.
            game.Frames(40);
            Assert.False(Player.PayGiftIds.ContainsKey(3001));
            Assert.Equal(800, Player.YuanBao);
            Assert.True(ui.buyObj.activeSelf && !ui.gainLabel.gameObject.activeSelf);

            await MarkPaid(game, IAPManager.iapIdToOrderGoDict["com.quatevia.tkd.diamond9"]);
            game.RunUntil(() => Player.PayGiftIds.ContainsKey(3001));
            // A false flag means paid but not yet claimed, so the Claim label takes the buy
            // button's place.
            Assert.False(Player.PayGiftIds[3001]);
            Assert.Equal(800, Player.YuanBao);
            Assert.True(!ui.buyObj.activeSelf && ui.gainLabel.gameObject.activeSelf);
            Assert.Equal("Claim", ui.gainLabel.text);

            int wood = GameSystem.Resources[ResourceId.Wood].ResourceCount;
            // The same button now claims: YuanBao goes from 800 to 860, wood rises by 1000, and
            // both the page and the city's gift bag button close.
            ui.BuyOnClick();
            game.RunUntil(() => Player.PayGiftIds[3001]);
            Assert.Equal(860, Player.YuanBao);
            Assert.Equal(wood + 1000, GameSystem.Resources[ResourceId.Wood].ResourceCount);
            Assert.False(ui.IsVisible);
            Assert.Equal("Gift received!", UISystem.Instance.commonDlg.contentLabel.text);
            Assert.False(UISystem.Instance.cityUI.giftBagButton.activeSelf);

            // A click after the claim must credit nothing, leaving YuanBao at 860.
            ui.BuyOnClick();
            game.Frames(40);
            Assert.Equal(860, Player.YuanBao);
        }
    }

    [Fact]
    public void MonthCardsAreClaimedOncePerDay()
    {
        // Both cards have days left and neither is claimed, which lights the city's month card
        // dot.
        using (Game game = Start("\"monthCardDays\": 12, \"monthCardRecv\": 0, \"superMonthCardDays\": 5, \"superMonthCardRecv\": 0", "[]"))
        {
            game.Boot();
            Assert.True(UISystem.Instance.cityUI.monthCardDot.activeSelf);
            GiftBagUI ui = OpenMonthCards(game);
            Assert.NotNull(ui.atlasSprites[0].atlas);
            Assert.True(ui.monthCardPage.activeSelf && !ui.giftBagPage.activeSelf);
            Assert.Equal("$4.99", ui.priceLabelMonthCard.text);
            Assert.Equal("$9.99", ui.priceLabelMonthCard2.text);
            Assert.Equal(2, Items(ui.monthCard2ItemList));
            Assert.Equal("12 days left", ui.monthCardDaysLabel.text);
            Assert.Equal("5 days left", ui.monthCardDaysLabel2.text);

            // Claiming the ordinary card adds 100 YuanBao, 800 to 900, and keeps the page open
            // with that card's button grayed.
            ui.BuyMonthCardOnClick();
            game.RunUntil(() => Player.MonthCardRecv);
            Assert.Equal(900, Player.YuanBao);
            Assert.Equal("You gained 100 YuanBao.", UISystem.Instance.commonDlg.contentLabel.text);
            Assert.True(ui.IsVisible && ui.grayButtonMonthCard.activeSelf && !ui.redButtonMonthCard.activeSelf);

            int food = GameSystem.Resources[ResourceId.Food].ResourceCount;
            // Claiming the super card adds 200 more, 900 to 1100, plus 1000 food. With both cards
            // claimed, the page closes, the dot goes off, and the page's bundle and atlas are
            // released.
            ui.BuyMonthCard2OnClick();
            game.RunUntil(() => Player.SuperMonthCardRecv);
            Assert.True(UISystem.Instance.rewardDlg.IsVisible);
            Assert.Equal(1100, Player.YuanBao);
            Assert.Equal(food + 1000, GameSystem.Resources[ResourceId.Food].ResourceCount);
            Assert.False(ui.IsVisible);
            Assert.False(UISystem.Instance.cityUI.monthCardDot.activeSelf);
            Assert.True(ui.AssetBundle == null && ui.atlasSprites[0].atlas == null);

            // A second claim on the same day is refused with the server's message and leaves
            // YuanBao at 1100.
            ui.BuyMonthCardOnClick();
            game.RunUntil(() => UISystem.Instance.commonDlg.contentLabel.text == "Already claimed today.");
            Assert.Equal(1100, Player.YuanBao);
        }
    }

    [Fact]
    public void ConfirmButtonsFollowBoughtUnboughtAndClaimed()
    {
        // The ordinary card is already claimed, the super card has no days, and gift 3001 is paid
        // but unclaimed.
        using (Game game = Start("\"monthCardDays\": 12, \"monthCardRecv\": 1, \"superMonthCardDays\": 0, \"superMonthCardRecv\": 0", "[{\"id\": 3001, \"recv\": 0}]"))
        {
            game.Boot();
            UISystem.Instance.cityUI.GiftBagButtonOnClick();
            GiftBagUI ui = UISystem.Instance.giftBagUI;
            Assert.True(!ui.buyObj.activeSelf && ui.redButton.activeSelf && ui.gainLabel.gameObject.activeSelf);
            ui.BlackOnClick();

            OpenMonthCards(game);
            // The claimed card shows gray with its gain label, the card with no days offers its
            // buy button, and the dot stays off.
            Assert.True(ui.grayButtonMonthCard.activeSelf && !ui.redButtonMonthCard.activeSelf && !ui.buyObjMonthCard.activeSelf);
            Assert.True(ui.gainLabelMonthCard.gameObject.activeSelf);
            Assert.True(ui.buyObjMonthCard2.activeSelf && ui.redButtonMonthCard2.activeSelf && !ui.gainLabelMonthCard2.gameObject.activeSelf);
            Assert.False(UISystem.Instance.cityUI.monthCardDot.activeSelf);
        }
    }
}
