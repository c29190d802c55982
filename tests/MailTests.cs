using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// The mailbox through MailUI's handlers and its MailItems, against the server stand-in.
public class MailTests
{
    /// <summary>
    /// The reward arrays are parallel: index i gives type, id and amount. Claiming pays 500 food,
    /// 50 YuanBao and one of prop 2, as the claim test checks.
    /// </summary>
    const string Welcome = "{\"mid\": 1, \"type\": 1, \"title\": \"Welcome\", \"content\": \"c\", \"from\": \"System\", \"begin\": 1700000000, \"state\": 1, \"hasAttach\": 1, \"reward\": {\"type\": [1, 2, 3], \"id\": [1, 0, 2], \"num\": [500, 50, 1]}}";

    static void Edit(string file, string mails)
    {
        // Editing the parsed JSON works however the stock file is formatted. A null mails argument
        // keeps the stock mailbox.
        JsonNode state = JsonNode.Parse(File.ReadAllText(file));
        state["player"]["name"] = "Liu Bei";
        state["player"]["tutorialIndex"] = 7;
        if (mails != null)
        {
            state["mails"] = JsonNode.Parse("[" + mails + "]");
        }
        File.WriteAllText(file, state.ToJsonString());
    }

    static string Mail(int mid, int type, int state, string reward, long begin = 1700000000)
    {
        // hasAttach is 1 only when reward is a JSON object. A bare number such as "0" or "99"
        // gives a mail without attachments.
        return "{\"mid\": " + mid + ", \"type\": " + type + ", \"title\": \"m" + mid + "\", \"content\": \"c\", \"from\": \"f\", \"begin\": " + begin
            + ", \"state\": " + state + ", \"hasAttach\": " + (reward.StartsWith("{") ? 1 : 0) + ", \"reward\": " + reward + "}";
    }

    static Game Start(string mails = null)
    {
        Game game = new Game(f => Edit(f, mails));
        game.Boot();
        UISystem.Instance.mailUI.SetPageVisible(true);
        // DataDirty clears once the mail list has arrived and been built.
        game.RunUntil(() => !UISystem.Instance.mailUI.DataDirty);
        return game;
    }

    static int[] Mids(MailUI ui)
    {
        // Passing true includes inactive items, so the result lists every row the table holds.
        return ui.mailTable.GetComponentsInChildren<MailItem>(true).Select(i => i.MailData.Id).ToArray();
    }

    static MailItem Item(MailUI ui, int mid)
    {
        return ui.mailTable.GetComponentsInChildren<MailItem>(true).First(i => i.MailData.Id == mid);
    }

    [Fact]
    public void TabsShowTheirTypeUnreadFirstThenNewerAndCountTheUnread()
    {
        using (Game game = new Game(f => Edit(f, null)))
        {
            game.Boot();
            MailUI ui = UISystem.Instance.mailUI;
            Assert.False(UISystem.Instance.cityUI.mailDot.activeSelf);
            UISystem.Instance.cityUI.ButtonMailOnClick();
            game.RunUntil(() => !ui.DataDirty);
            // mid 7 is claimed system mail with attachments: left out.
            Assert.Equal(new[] { 6, 5, 3, 1, 4, 2 }, Mids(ui));
            // Mails 6, 5, 3 and 1 are the four unread, listed ahead of the read 4 and 2.
            Assert.Equal(4, ui.UnreadCount);
            Assert.True(UISystem.Instance.cityUI.mailDot.activeSelf);
            ui.TabSystemOnClick();
            Assert.Equal(new[] { 1, 2 }, Mids(ui));
            ui.TabBattleInfoOnClick();
            Assert.Equal(new[] { 3, 4 }, Mids(ui));
            ui.TabAnnounceOnClick();
            Assert.Equal(new[] { 6, 5 }, Mids(ui));
            Assert.False(ui.noMailContent.activeSelf);
        }
    }

    [Fact]
    public void ClaimPaysTheRewardAndReadMailLeavesTheList()
    {
        using (Game game = Start(Welcome + "," + Mail(5, 3, 1, "0") + "," + Mail(2, 1, 2, "0")))
        {
            MailUI ui = UISystem.Instance.mailUI;
            // The Welcome mail and mail 5 have state 1 (unread). Mail 2 has state 2 (read).
            Assert.Equal(2, ui.UnreadCount);
            int food = GameSystem.Resources[ResourceId.Food].ResourceCount, yuanbao = Player.YuanBao, props = GameSystem.Props[(PropId)2].PropCount;
            Item(ui, 1).OnClick();
            Assert.Equal("Claim", ui.confirmButtonLabel.text);
            ui.ConfirmButtonOnClick();
            // The detail page first shows the claimed mark, then returns to the list by itself.
            game.RunUntil(() => ui.hasGot.activeSelf);
            Assert.True(ui.mailDetailPage.activeSelf);
            game.RunUntil(() => ui.mailListPage.activeSelf);
            Assert.Equal(food + 500, GameSystem.Resources[ResourceId.Food].ResourceCount);
            Assert.Equal(yuanbao + 50, Player.YuanBao);
            Assert.Equal(props + 1, GameSystem.Props[(PropId)2].PropCount);
            // The claimed mail leaves the list and the unread count drops from 2 to 1.
            Assert.Equal(new[] { 5, 2 }, Mids(ui));
            Assert.Equal(1, ui.UnreadCount);

            MailData festival = Item(ui, 5).MailData;
            Item(ui, 5).OnClick();
            // Closing the detail marks mail 5 read and drops it from the list. Mail 2, read
            // beforehand, stays.
            ui.CloseOnClick();
            game.RunUntil(() => festival.read && ui.mailListPage.activeSelf);
            Assert.Equal(new[] { 2 }, Mids(ui));
            Assert.Equal(0, ui.UnreadCount);
            Assert.False(UISystem.Instance.cityUI.mailDot.activeSelf);
            ui.TabAnnounceOnClick();
            Assert.True(ui.noMailContent.activeSelf);
        }
    }

    [Fact]
    public void BattleMailReplaysTheFightAsTheDefender()
    {
        using (Game game = Start())
        {
            MailUI ui = UISystem.Instance.mailUI;
            // These start at the opposite values, so the asserts show that the replay sets them.
            BattleManager.iAmAttacker = true;
            UISystem.Instance.preBattleUI.BattleType = BattleType.AttackCity;
            Item(ui, 3).OnClick();
            Assert.Equal("Replay", ui.confirmButtonLabel.text);
            ui.ConfirmButtonOnClick();
            game.RunUntil(() => UISystem.Instance.battleUI.IsVisible);
            Assert.False(ui.IsVisible);
            Assert.False(UISystem.Instance.cityUI.IsVisible);
            Assert.False(BattleManager.iAmAttacker);
            Assert.Equal(BattleType.Invade, UISystem.Instance.preBattleUI.BattleType);
            Assert.Equal("Cao Cao", UISystem.Instance.preBattleUI.FightData["attacker"].ToString());
            // Replaying the unread mail 3 lowers the stock count of 4 to 3.
            Assert.Equal(3, ui.UnreadCount);

            // Replaying a mail read before leaves the unread count as it was.
            UISystem.Instance.cityUI.ButtonMailOnClick();
            game.RunUntil(() => !ui.DataDirty);
            Item(ui, 4).OnClick();
            ui.ConfirmButtonOnClick();
            game.RunUntil(() => UISystem.Instance.preBattleUI.FightData["attacker"].ToString() == "Lu Bu");
            Assert.Equal(3, ui.UnreadCount);
        }
    }

    [Fact]
    public void DetailSizesTheContentShowsArrowsPastFourAndMarksClaimedMail()
    {
        // Five attachments are more than the four the grid shows, so both arrows appear.
        string five = "{\"type\": [1, 1, 1, 1, 2], \"id\": [1, 2, 3, 4, 0], \"num\": [1, 2, 3, 4, 5]}";
        using (Game game = Start(Mail(8, 1, 1, five) + "," + Mail(6, 3, 2, "{\"type\": [2, 1], \"id\": [0, 1], \"num\": [5, 6]}") + "," + Mail(2, 1, 2, "0")))
        {
            MailUI ui = UISystem.Instance.mailUI;
            UIPanel clip = ui.mailContentScrollView.GetComponent<UIPanel>();
            Item(ui, 8).OnClick();
            Assert.Equal(5, ui.attachmentGrid.GetComponentsInChildren<MailAttachmentItem>(false).Length);
            Assert.True(ui.arrowIndicatorItem.leftArrow.activeSelf && ui.arrowIndicatorItem.rightArrow.activeSelf);
            // With attachments the content clip and its drag collider are 290 high. Without them,
            // both grow to 460.
            Assert.Equal(290f, clip.baseClipRegion.w);
            Assert.Equal(290f, ui.mailContentDragCollider.size.y);
            Assert.False(ui.hasGot.activeSelf);
            ui.CloseOnClick();

            Item(ui, 6).OnClick();
            // Count labels read "x" plus the amount, in the order of the reward arrays.
            Assert.Equal(new[] { "x5", "x6" }, ui.attachmentGrid.GetComponentsInChildren<MailAttachmentItem>(false).Select(a => a.countLabel.text));
            Assert.False(ui.arrowIndicatorItem.rightArrow.activeSelf);
            // Mail 6 was read before (state 2), so it shows the claimed mark and Confirm instead
            // of Claim.
            Assert.True(ui.hasGot.activeSelf);
            Assert.Equal("Confirm", ui.confirmButtonLabel.text);
            ui.CloseOnClick();

            Item(ui, 2).OnClick();
            Assert.False(ui.attachmentRegion.activeSelf);
            Assert.Equal(460f, clip.baseClipRegion.w);
            Assert.Equal(-120f, ui.mailContentDragCollider.center.y);
        }
    }

    [Fact]
    public void RefusedRepliesChangeNothing()
    {
        // Mail 3 has the newer begin, so it lists ahead of mail 1.
        using (Game game = Start(Welcome + "," + Mail(3, 2, 1, "99", 1700000100)))
        {
            MailUI ui = UISystem.Instance.mailUI;
            Item(ui, 3).OnClick();
            ui.ConfirmButtonOnClick();
            // A refusal changes nothing that can be waited on, so the test runs a fixed number of
            // frames.
            game.Frames(150);
            Assert.True(ui.IsVisible && ui.mailDetailPage.activeSelf);
            Assert.False(UISystem.Instance.battleUI.IsVisible);
            Assert.False(Item(ui, 3).MailData.read);

            // The mail was read elsewhere meanwhile: the server refuses the claim.
            game.Server.Stop();
            // Edit wrote the file with ToJsonString, which puts no space after the colon, so the
            // pattern has none. The server is stopped first so it reloads the edited state on
            // restart.
            File.WriteAllText(game.StateFile, File.ReadAllText(game.StateFile).Replace("\"state\":1", "\"state\":2"));
            game.StartServer();
            int food = GameSystem.Resources[ResourceId.Food].ResourceCount;
            Item(ui, 1).OnClick();
            ui.ConfirmButtonOnClick();
            game.Frames(150);
            Assert.False(Item(ui, 1).MailData.read);
            Assert.Equal(new[] { 3, 1 }, Mids(ui));
            Assert.Equal(food, GameSystem.Resources[ResourceId.Food].ResourceCount);
            Assert.Equal(2, ui.UnreadCount);
            Assert.True(ui.mailDetailPage.activeSelf);
        }
    }
}
