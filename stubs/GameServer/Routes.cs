// Stand-in for the game servers' routes: each reads and changes the state and answers what the client's callback reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public partial class GameServer
{
    // Reward table of each ActivityId claimed through activity_reward (index = ActivityId).
    static readonly string[] ActivityTables = { null, "LoginRewards", null, null, null, "CityLevelUpRewards", "GrowFunds", "HeroLevelRewards", null, "YBRewards", "MonthCardGroupPurchases" };
    const int OnlineRewardActivity = 8;
    const int ShareWXReward = 20;
    long loginAt;
    readonly Dictionary<int, long> buildEnds = new Dictionary<int, long>();
    int lastEatOpen = -1;
    readonly Random random = new Random();

    int MonthCardId
    {
        get { return Int(state["monthCardPayId"]); }
    }

    int SuperMonthCardId
    {
        get { return Int(state["superMonthCardPayId"]); }
    }

    public GameServer()
    {
        routes = new Dictionary<string, Func<JsonObject, JsonObject>>
        {
            { "query_server", r => new JsonObject { ["code"] = CodeOk, ["dataserver"] = "127.0.0.1:" + port, ["webserver"] = "127.0.0.1:" + port } },
            { "active_game", ActiveGame },
            { "idfa_deviceid_replace", IdfaReplace },
            { "server_list", r => new JsonObject { ["code"] = CodeOk, ["servers"] = state["servers"].DeepClone() } },
            { "login", Login },
            { "mail_list", r => new JsonObject { ["code"] = CodeOk, ["mails"] = state["mails"].DeepClone() } },
            { "read_mail", ReadMail },
            { "pvp_replay", PvpReplay },
            { "rename", Rename },
            { "use_rename_card", UseRenameCard },
            { "random_name", RandomName },
            { "activity_reward", ActivityReward },
            { "job_reward", JobReward },
            { "job_box_reward", JobBoxReward },
            { "month_check_in", MonthCheckIn },
            { "online_reward", OnlineReward },
            { "cdkey_exchange", CDKeyExchange },
            { "auto_add_soldier", AutoAddSoldier },
            { "eat_bread", EatBread },
            { "share_wx_reward", r => { Player["yuanbao"] = Int(Player["yuanbao"]) + ShareWXReward; return new JsonObject { ["code"] = CodeOk, ["reward"] = ShareWXReward, ["yuanbao"] = Int(Player["yuanbao"]) }; } },
            { "buy_grow_fund", BuyGrowFund },
            { "month_card_group_purchase", r => new JsonObject { ["code"] = CodeOk, ["cnt"] = Int(Activity["purchaseMonthCardCount"]) } },
            { "month_card_recv", MonthCardRecv },
            { "super_month_card_recv", SuperMonthCardRecv },
            { "pay_gift_recv", PayGiftRecv },
            { "pay_start", PayStart },
            { "pay_cancel", PayCancel },
            { "pay_appstore_done", PayAppstoreDone },
            { "test/pay", TestPay },
            { "test/eat_bread_hours", r => { state["eatBreadHours"] = r["hours"].DeepClone(); return Ok(); } },
        };
    }

    #region day, online time, eat-bread window
    // A new calendar day resets the daily claims and jobs and uses up a day of each month card.
    void NewDay()
    {
        DateTime today = DateTime.Today;
        string last = (string)state["day"];
        state["day"] = today.ToString("yyyy-MM-dd");
        Player["todayMonthId"] = today.Month;
        if (last == null || last == (string)state["day"])
            return;
        DateTime lastDay = DateTime.Parse(last);
        int days = (int)(today - lastDay).TotalDays;
        Player["monthCardDays"] = Math.Max(0, Int(Player["monthCardDays"]) - days);
        Player["superMonthCardDays"] = Math.Max(0, Int(Player["superMonthCardDays"]) - days);
        Player["loginDays"] = Int(Player["loginDays"]) + 1;
        if (lastDay.Month != today.Month)
            Player["monthCheckInDays"] = 0;
        foreach (string flag in new[] { "monthCardRecv", "superMonthCardRecv", "checkedInToday", "onlineSeconds" })
            Player[flag] = 0;
        Activity["dailyBoxRecv"] = 0;
        Received(OnlineRewardActivity).Clear();
        if (loginAt > 0)
            loginAt = Now();
        foreach (JsonNode job in state["jobs"].AsArray())
        {
            job["num"] = 0;
            job["isrecv"] = 0;
        }
    }

    int OnlineSeconds()
    {
        return Int(Player["onlineSeconds"]) + (loginAt > 0 ? (int)(Now() - loginAt) : 0);
    }

    // 0 outside the meal windows, 1 open, 2 already eaten in this window.
    int EatBreadState()
    {
        JsonArray windows = state["eatBreadHours"].AsArray();
        int hour = DateTime.Now.Hour;
        for (int i = 0; i < windows.Count; i++)
        {
            if (hour >= Int(windows[i][0]) && hour < Int(windows[i][1]))
                return (string)state["eatenWindow"] == state["day"] + "/" + i ? 2 : 1;
        }
        return 0;
    }

    // Pushes the window opening or closing.
    void CheckEatBread()
    {
        int open = EatBreadState() == 0 ? 0 : 1;
        if (lastEatOpen >= 0 && open != lastEatOpen)
            QueuePush("eatbread", new JsonObject { ["eatbread_isopen"] = open });
        lastEatOpen = open;
    }

    // Daily jobs counting this route go one step further, and the client is told.
    void Advance(string route)
    {
        foreach (JsonNode job in state["jobs"].AsArray())
        {
            if ((string)job["route"] != route || Int(job["isrecv"]) == 1 || Int(job["num"]) >= Int(job["total"]))
                continue;
            job["num"] = Int(job["num"]) + 1;
            QueuePush("job_progress", new JsonObject { ["jobid"] = Int(job["jobid"]), ["num"] = Int(job["num"]) });
        }
    }

    JsonArray Received(int activity)
    {
        JsonObject received = Activity["received"].AsObject();
        if (received[activity.ToString()] == null)
            received[activity.ToString()] = new JsonArray();
        return received[activity.ToString()].AsArray();
    }

    static bool Has(JsonArray list, int id)
    {
        return list.Any(n => Int(n) == id);
    }

    JsonNode Named(string list, string key, string value)
    {
        return state[list].AsArray().FirstOrDefault(n => (string)n[key] == value);
    }
    #endregion

    #region account and login
    JsonObject ActiveGame(JsonObject r)
    {
        state["activations"].AsArray().Add(new JsonObject { ["type"] = (string)r["type"], ["channel"] = (string)r["channel"], ["deviceid"] = (string)r["deviceid"], ["time"] = Now() });
        return Ok();
    }

    JsonObject IdfaReplace(JsonObject r)
    {
        state["devices"][(string)r["deviceid"]] = (string)r["idfa"];
        return Ok();
    }

    JsonObject Login(JsonObject r)
    {
        if (Player["closed"] != null)
            return No("this account is closed");
        Player["onlineSeconds"] = OnlineSeconds();
        loginAt = Now();
        Activity["eatBaoZi"] = EatBreadState();
        lastEatOpen = EatBreadState() == 0 ? 0 : 1;
        EndBuilds();
        JsonObject reply = new JsonObject { ["code"] = CodeOk, ["now"] = loginAt };
        foreach (string key in new[] { "player", "buildings", "heros", "soldiers", "resources", "workers", "props", "activity", "jobs" })
            reply[key] = state[key].DeepClone();
        return reply;
    }

    // A build ends at the login that first reported it plus its "remain"; a login after that gets the next level.
    void EndBuilds()
    {
        foreach (JsonNode b in state["buildings"].AsArray())
        {
            if (Int(b["state"]) == 0)
                continue;
            int id = Int(b["id"]);
            if (!buildEnds.ContainsKey(id))
                buildEnds[id] = loginAt + Int(b["remain"]);
            b["remain"] = buildEnds[id] - loginAt;
            if (buildEnds[id] > loginAt)
                continue;
            b["level"] = Int(b["level"]) + 1;
            b["state"] = 0;
            b.AsObject().Remove("remain");
            buildEnds.Remove(id);
        }
    }
    #endregion

    #region army
    // Each added soldier takes 1 civilian and 1 of each equipment of its ResourceList; equipment short
    // of the count is made from its ConsumeResourceList (d2 of resource d1 a unit).
    JsonObject AutoAddSoldier(JsonObject r)
    {
        int id = Int(r["soldierid"]), count = Int(r["count"]);
        JsonNode soldier = Find(state["soldiers"], "id", id);
        if (soldier == null)
            return No("no such soldier");
        if (count < 1)
            return No("no soldier to add");
        if (count > Int(Row("CityLevels", Int(Player["cityLevel"]))["SoldierLimit"]) - Int(soldier["count"]))
            return No("not enough room for the soldiers");
        Dictionary<int, int> spent = new Dictionary<int, int>();
        Action<int, int> spend = (res, num) => spent[res] = (spent.ContainsKey(res) ? spent[res] : 0) + num;
        foreach (JsonNode equipment in Row("Soldiers", id)["ResourceList"].AsArray())
        {
            int made = Math.Max(0, count - Int(Find(state["resources"], "id", Int(equipment))?["count"]));
            JsonArray consume = Row("Resources", Int(equipment))["ConsumeResourceList"].AsArray();
            if (made > 0 && consume.Count == 0)
                return No("not enough equipment");
            spend(Int(equipment), count - made);
            foreach (JsonNode need in consume)
                spend(Int(need["d1"]), made * Int(need["d2"]));
        }
        if (spent.Any(p => Int(Find(state["resources"], "id", p.Key)?["count"]) < p.Value))
            return No("not enough resources to make the equipment");
        if (Int(Find(state["workers"], "id", 1)["count"]) < count)
            return No("not enough civilians");
        JsonArray resources = new JsonArray();
        foreach (KeyValuePair<int, int> p in spent.Where(p => p.Value > 0))
        {
            Add("resources", p.Key, -p.Value);
            resources.Add(Find(state["resources"], "id", p.Key).DeepClone());
        }
        Add("workers", 1, -count);
        soldier["count"] = Int(soldier["count"]) + count;
        return new JsonObject { ["code"] = CodeOk, ["soldierid"] = id, ["count"] = Int(soldier["count"]), ["resources"] = resources,
            ["workers"] = new JsonArray(Find(state["workers"], "id", 1).DeepClone()) };
    }
    #endregion

    #region mail and name
    JsonObject ReadMail(JsonObject r)
    {
        JsonNode mail = Find(state["mails"], "mid", Int(r["mid"]));
        if (mail == null)
            return No("no such mail");
        if (Int(mail["state"]) == 2)
            return No("mail already read");
        mail["state"] = 2;
        Advance("read_mail");
        JsonObject reply = new JsonObject { ["code"] = CodeOk, ["mid"] = Int(mail["mid"]) };
        return Int(mail["hasAttach"]) == 1 ? Given(reply, mail["reward"].DeepClone().AsObject()) : reply;
    }

    // The player defended (win 1 = the player won): the replay names them as the defender.
    JsonObject PvpReplay(JsonObject r)
    {
        JsonNode log = state["pkLogs"][Int(r["pklogid"]).ToString()];
        if (log == null)
            return No("no such battle");
        JsonNode mail = Find(state["mails"], "mid", Int(r["mid"]));
        if (mail != null)
            mail["state"] = 2;
        JsonObject reply = log.DeepClone().AsObject();
        reply["code"] = CodeOk;
        reply["mid"] = Int(r["mid"]);
        reply["pklogid"] = Int(r["pklogid"]);
        reply["defender"] = (string)Player["name"];
        return reply;
    }

    string CheckName(string name)
    {
        if (name.Length < 2)
            return "name too short";
        if (name.Length > 15)
            return "name too long";
        return state["names"].AsArray().Any(n => string.Equals((string)n, name, StringComparison.OrdinalIgnoreCase)) ? "name already taken" : null;
    }

    void SetName(string name)
    {
        JsonArray names = state["names"].AsArray();
        JsonNode old = names.FirstOrDefault(n => (string)n == (string)Player["name"]);
        if (old != null)
            names.Remove(old);
        names.Add(name);
        Player["name"] = name;
    }

    JsonObject Rename(JsonObject r)
    {
        string name = ((string)r["name"]).Trim();
        if ((string)Player["name"] != "")
            return No("name already set");
        string error = CheckName(name);
        if (error != null)
            return No(error);
        SetName(name);
        // Naming is the tutorial's first step.
        Player["tutorialIndex"] = Math.Max(2, Int(Player["tutorialIndex"]));
        return new JsonObject { ["code"] = CodeOk, ["name"] = name };
    }

    JsonObject UseRenameCard(JsonObject r)
    {
        string name = ((string)r["name"]).Trim();
        JsonNode card = Find(state["props"], "id", Int(r["propid"]));
        if (card == null || Int(card["count"]) <= 0)
            return No("no rename card");
        string error = CheckName(name);
        if (error != null)
            return No(error);
        SetName(name);
        card["count"] = Int(card["count"]) - 1;
        return new JsonObject { ["code"] = CodeOk, ["newNick"] = name, ["propNum"] = Int(card["count"]) };
    }

    JsonObject RandomName(JsonObject r)
    {
        JsonArray first = state["nameParts"]["first"].AsArray(), second = state["nameParts"]["second"].AsArray();
        for (int i = 0; i < 50; i++)
        {
            string name = (string)first[random.Next(first.Count)] + " " + (string)second[random.Next(second.Count)];
            if (CheckName(name) == null)
                return new JsonObject { ["code"] = CodeOk, ["name"] = name };
        }
        return No("no free name");
    }
    #endregion

    #region activities
    JsonObject ActivityReward(JsonObject r)
    {
        int actId = Int(r["actid"]), activity = actId / 10000, id = actId % 10000;
        string table = activity < ActivityTables.Length ? ActivityTables[activity] : null;
        JsonNode row = table == null ? null : Row(table, id);
        if (row == null)
            return No("no such reward");
        if (Has(Received(activity), id))
            return No("reward already received");
        int cityLevel = Int(Player["cityLevel"]);
        bool reached;
        switch (activity)
        {
            case 1: reached = id <= Int(Player["loginDays"]); break;
            case 5: reached = id <= cityLevel; break;
            case 6: reached = Int(Player["boughtGrowFund"]) == 1 && id <= cityLevel; break;
            case 7: reached = state["heros"].AsArray().Count(h => Int(h["level"]) >= Int(row["Level"])) >= Math.Max(1, Int(row["Count"])); break;
            case 9: reached = Int(Activity["ybCut"]) >= Int(row["NeedYB"] ?? row["YB"]); break;
            default: reached = Int(Activity["purchaseMonthCardCount"]) >= Int(row["Count"]); break;
        }
        if (!reached)
            return No("reward not reached yet");
        Received(activity).Add(id);
        return Given(new JsonObject { ["code"] = CodeOk, ["actid"] = actId }, Reward(row));
    }

    JsonObject JobReward(JsonObject r)
    {
        JsonNode job = Find(state["jobs"], "jobid", Int(r["jobid"]));
        if (job == null)
            return No("no such job");
        if (Int(job["isrecv"]) == 1)
            return No("reward already received");
        if (Int(job["num"]) < Int(job["total"]))
            return No("job not finished");
        job["isrecv"] = 1;
        return Given(new JsonObject { ["code"] = CodeOk, ["jobid"] = Int(job["jobid"]) }, Reward(Row("DailyJobs", Int(job["jobid"]))));
    }

    // The chest opens with all daily jobs but one finished, as the client judges it.
    JsonObject JobBoxReward(JsonObject r)
    {
        JsonArray jobs = state["jobs"].AsArray();
        if (Int(Activity["dailyBoxRecv"]) == 1)
            return No("chest already opened");
        if (jobs.Count(j => Int(j["num"]) >= Int(j["total"])) < jobs.Count - 1)
            return No("not enough jobs finished");
        Activity["dailyBoxRecv"] = 1;
        return Given(Ok(), GiftReward(2001));
    }

    JsonObject MonthCheckIn(JsonObject r)
    {
        if (Int(Player["checkedInToday"]) == 1)
            return No("already checked in today");
        int day = Int(Player["monthCheckInDays"]) + 1;
        JsonNode month = datas["MonthCheckIns"] == null ? null : datas["MonthCheckIns"][Int(Player["todayMonthId"]).ToString()];
        JsonNode row = month == null ? null : month[day.ToString()];
        if (row == null)
            return No("no check-in left this month");
        Player["monthCheckInDays"] = day;
        Player["checkedInToday"] = 1;
        Advance("month_check_in");
        return Given(new JsonObject { ["code"] = CodeOk, ["day"] = day }, Reward(row));
    }

    JsonObject OnlineReward(JsonObject r)
    {
        JsonObject rows = datas["OnlineRewards"] == null ? new JsonObject() : datas["OnlineRewards"]["dict"].AsObject();
        JsonArray received = Received(OnlineRewardActivity);
        JsonNode row = rows.Select(p => p.Value).Where(v => !Has(received, Int(v["ID"]))).OrderBy(v => Int(v["ID"])).FirstOrDefault();
        if (row == null)
            return No("all online rewards received today");
        if (OnlineSeconds() < Int(row["Time"]))
            return No("not online long enough");
        int id = Int(row["ID"]);
        received.Add(id);
        return Given(new JsonObject { ["code"] = CodeOk, ["actid"] = OnlineRewardActivity * 10000 + id, ["id"] = id }, Reward(row));
    }

    JsonObject CDKeyExchange(JsonObject r)
    {
        JsonNode key = state["cdkeys"][((string)r["key"] ?? "").Trim().ToUpperInvariant()];
        if (key == null)
            return No("invalid code");
        if (Int(key["used"]) == 1)
            return No("code already used");
        key["used"] = 1;
        return Given(Ok(), key["reward"].DeepClone().AsObject());
    }

    JsonObject EatBread(JsonObject r)
    {
        int eat = EatBreadState();
        if (eat != 1)
            return No(eat == 0 ? "not meal time" : "already eaten");
        int hour = DateTime.Now.Hour;
        JsonArray windows = state["eatBreadHours"].AsArray();
        for (int i = 0; i < windows.Count; i++)
        {
            if (hour >= Int(windows[i][0]) && hour < Int(windows[i][1]))
                state["eatenWindow"] = state["day"] + "/" + i;
        }
        int bread = Int(state["breadAp"]);
        Player["ap"] = Num(Player["ap"]) + bread;
        Activity["eatBaoZi"] = 2;
        Advance("eat_bread");
        return new JsonObject { ["code"] = CodeOk, ["bread"] = bread };
    }

    JsonObject BuyGrowFund(JsonObject r)
    {
        int price = Int(state["growFundPrice"]), yuanbao = Int(Player["yuanbao"]);
        if (Int(Player["boughtGrowFund"]) == 1)
            return No("grow fund already bought");
        if (Int(Player["vip"]) < Int(state["growFundVip"]))
            return No("vip level too low");
        if (yuanbao < price)
            return No("not enough yuanbao");
        Player["yuanbao"] = yuanbao - price;
        Player["boughtGrowFund"] = 1;
        Activity["ybCut"] = Int(Activity["ybCut"]) + price;
        return new JsonObject { ["code"] = CodeOk, ["diamond"] = yuanbao - price };
    }
    #endregion

    #region month cards, gift bags, payment
    JsonObject MonthCardRecv(JsonObject r)
    {
        if (Int(Player["monthCardDays"]) <= 0)
            return No("no month card");
        if (Int(Player["monthCardRecv"]) == 1)
            return No("already received today");
        JsonObject reward = GiftReward(Int(Row("Recharges", MonthCardId)["DailyGiftID"]));
        int diamond = 0;
        for (int i = 0; i < reward["type"].AsArray().Count; i++)
        {
            if (Int(reward["type"][i]) == 2)
                diamond += Int(reward["num"][i]);
        }
        Player["monthCardRecv"] = 1;
        Player["yuanbao"] = Int(Player["yuanbao"]) + diamond;
        return new JsonObject { ["code"] = CodeOk, ["diamond"] = diamond };
    }

    JsonObject SuperMonthCardRecv(JsonObject r)
    {
        if (Int(Player["superMonthCardDays"]) <= 0)
            return No("no super month card");
        if (Int(Player["superMonthCardRecv"]) == 1)
            return No("already received today");
        Player["superMonthCardRecv"] = 1;
        return Given(Ok(), GiftReward(Int(Row("Recharges", SuperMonthCardId)["DailyGiftID"])));
    }

    JsonObject PayGiftRecv(JsonObject r)
    {
        int payId = Int(r["payid"]);
        JsonNode gift = Find(Player["payGiftIds"], "id", payId);
        if (gift == null)
            return No("gift bag not paid");
        if (Int(gift["recv"]) == 1)
            return No("gift bag already received");
        gift["recv"] = 1;
        return Given(Ok(), GiftReward(Int(Row("Recharges", payId)["Gifts"])));
    }

    JsonObject PayStart(JsonObject r)
    {
        int payId = Int(r["payid"]);
        JsonNode recharge = Row("Recharges", payId);
        if (recharge == null)
            return No("unknown recharge");
        JsonArray orders = state["orders"].AsArray();
        string orderGo = "GO" + Int(Player["uid"]) + "-" + (orders.Count + 1);
        orders.Add(new JsonObject { ["orderGo"] = orderGo, ["payid"] = payId, ["price"] = Int(r["price"]), ["state"] = "unpaid", ["time"] = Now() });
        return new JsonObject { ["code"] = CodeOk, ["orderGo"] = orderGo };
    }

    JsonObject PayCancel(JsonObject r)
    {
        JsonNode order = Named("orders", "orderGo", (string)r["orderGo"]);
        if (order == null)
            return No("no such order");
        if ((string)order["state"] != "unpaid")
            return No("order is " + (string)order["state"]);
        order["state"] = "cancelled";
        return Ok();
    }

    // The billing stand-in verifies no App Store receipt: the transaction is recorded and stays unpaid.
    JsonObject PayAppstoreDone(JsonObject r)
    {
        state["transactions"].AsArray().Add((string)r["transactionID"]);
        JsonObject reply = No("receipt not verified");
        reply["receipt"] = (string)r["receipt"];
        return reply;
    }

    // Test only: the order is paid, its goods delivered and the pay-success push queued.
    JsonObject TestPay(JsonObject r)
    {
        JsonNode order = Named("orders", "orderGo", (string)r["orderId"]);
        if (order == null)
            return No("no such order");
        if ((string)order["state"] != "unpaid")
            return No("order is " + (string)order["state"]);
        order["state"] = "paid";
        int payId = Int(order["payid"]);
        if (payId == MonthCardId)
        {
            Player["monthCardDays"] = Int(Player["monthCardDays"]) + 30;
            Activity["purchaseMonthCardCount"] = Int(Activity["purchaseMonthCardCount"]) + 1;
        }
        else if (payId == SuperMonthCardId)
            Player["superMonthCardDays"] = Int(Player["superMonthCardDays"]) + 30;
        else if (Int(Row("Recharges", payId)["Gifts"]) > 0)
        {
            if (Find(Player["payGiftIds"], "id", payId) == null)
                Player["payGiftIds"].AsArray().Add(new JsonObject { ["id"] = payId, ["recv"] = 0 });
        }
        else
            Player["yuanbao"] = Int(Player["yuanbao"]) + Int(order["price"]) * Int(state["yuanbaoPerPrice"]);
        QueuePush("pay_success", new JsonObject { ["detail"] = new JsonObject { ["payid"] = payId, ["orderGo"] = (string)order["orderGo"],
            ["monthCardDays"] = Int(Player["monthCardDays"]), ["superMonthCardDays"] = Int(Player["superMonthCardDays"]) } });
        return Ok();
    }
    #endregion
}
