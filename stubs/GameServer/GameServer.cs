// Stand-in for the game's account, data and game servers: one HttpListener on 127.0.0.1, state kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

public partial class GameServer
{
    const int CodeOk = 0, CodeBadRequest = 1, CodeRefused = 2;
    HttpListener listener;
    JsonObject state;
    JsonNode datas;
    string assets;
    int port;
    readonly object gate = new object();
    readonly List<JsonObject> pushes = new List<JsonObject>();
    readonly Dictionary<string, Func<JsonObject, JsonObject>> routes;

    public void Start(int port, string stateFile)
    {
        this.port = port;
        state = JsonNode.Parse(File.ReadAllText(stateFile)).AsObject();
        assets = Path.Combine(FindRepo(), "src", "StreamingAssets");
        string bundle = Path.Combine(assets, "GameDatas.unity3d");
        datas = File.Exists(bundle) ? JsonNode.Parse(File.ReadAllText(bundle))["GameDatas"] : new JsonObject();
        foreach (JsonNode server in state["servers"].AsArray())
            server["address"] = "http://" + (string)server["host"] + ":" + port;
        foreach (JsonNode job in state["jobs"].AsArray())
        {
            JsonNode row = Row("DailyJobs", Int(job["jobid"]));
            if (row != null)
                job["total"] = Int(row["Total"]);
        }
        listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Run(Accept);
    }

    public void Stop()
    {
        listener.Close();
    }

    static string FindRepo()
    {
        DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "SLGSanGuo.sln")))
            dir = dir.Parent;
        return dir.FullName;
    }

    async Task Accept()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Handle(context));
        }
    }

    async Task Handle(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath.Trim('/');
        byte[] body;
        try
        {
            if (path.StartsWith("data/"))
            {
                string file = FindAsset(path.Substring(5).Split('/'));
                context.Response.StatusCode = file == null ? 404 : 200;
                body = file == null ? new byte[0] : File.ReadAllBytes(file);
            }
            else
            {
                string text = new StreamReader(context.Request.InputStream).ReadToEnd();
                JsonObject request = text.Trim().Length > 0 ? JsonNode.Parse(text).AsObject() : new JsonObject();
                JsonObject reply;
                if (path == "push")
                    reply = await Push();
                else
                    lock (gate)
                        reply = Route(path, request);
                body = Encoding.UTF8.GetBytes(reply.ToJsonString());
                context.Response.ContentType = "application/json";
            }
        }
        catch (Exception e)
        {
            body = Encoding.UTF8.GetBytes(new JsonObject { ["code"] = CodeBadRequest, ["msg"] = e.Message }.ToJsonString());
        }
        try
        {
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
        catch (Exception) { }
    }

    // The data server's paths carry folders before the file name; the longest tail that names a file wins.
    string FindAsset(string[] parts)
    {
        for (int i = 0; i < parts.Length; i++)
        {
            string file = Path.Combine(assets, string.Join("/", parts, i, parts.Length - i));
            if (File.Exists(file))
                return file;
        }
        return null;
    }

    JsonObject Route(string path, JsonObject request)
    {
        Func<JsonObject, JsonObject> route;
        if (!routes.TryGetValue(path, out route))
            return new JsonObject { ["code"] = CodeBadRequest, ["msg"] = "unknown route " + path };
        NewDay();
        return route(request);
    }

    // Answers the pending pushes, or an empty list after about 3 seconds.
    async Task<JsonObject> Push()
    {
        DateTime end = DateTime.UtcNow.AddSeconds(3);
        while (true)
        {
            lock (gate)
            {
                NewDay();
                CheckEatBread();
                if (pushes.Count > 0 || DateTime.UtcNow >= end)
                {
                    JsonArray list = new JsonArray();
                    foreach (JsonObject push in pushes)
                        list.Add(push);
                    pushes.Clear();
                    return new JsonObject { ["code"] = CodeOk, ["pushes"] = list };
                }
            }
            await Task.Delay(100);
        }
    }

    void QueuePush(string route, JsonObject data)
    {
        data["code"] = CodeOk;
        pushes.Add(new JsonObject { ["route"] = route, ["data"] = data });
    }

    static JsonObject Ok()
    {
        return new JsonObject { ["code"] = CodeOk };
    }

    static JsonObject No(string msg)
    {
        return new JsonObject { ["code"] = CodeRefused, ["msg"] = msg };
    }

    static int Int(JsonNode node)
    {
        return node == null ? 0 : (int)double.Parse(node.ToJsonString().Trim('"'), CultureInfo.InvariantCulture);
    }

    static double Num(JsonNode node)
    {
        return node == null ? 0 : double.Parse(node.ToJsonString().Trim('"'), CultureInfo.InvariantCulture);
    }

    static JsonNode Find(JsonNode list, string key, int id)
    {
        foreach (JsonNode item in list.AsArray())
            if (Int(item[key]) == id)
                return item;
        return null;
    }

    static long Now()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    JsonObject Player
    {
        get { return state["player"].AsObject(); }
    }

    JsonObject Activity
    {
        get { return state["activity"].AsObject(); }
    }

    // A row of a data table: Table.dict[id].
    JsonNode Row(string table, int id)
    {
        JsonNode dict = datas[table] == null ? null : datas[table]["dict"];
        return dict == null ? null : dict[id.ToString()];
    }

    // A table row's RewardList [(type,(id,num))] as the client's {type,id,num} arrays.
    static JsonObject Reward(JsonNode row)
    {
        JsonArray types = new JsonArray(), ids = new JsonArray(), nums = new JsonArray();
        if (row != null && row["RewardList"] != null)
        {
            foreach (JsonNode pair in row["RewardList"].AsArray())
            {
                types.Add(Int(pair["d1"]));
                ids.Add(Int(pair["d2"]["d1"]));
                nums.Add(Int(pair["d2"]["d2"]));
            }
        }
        return new JsonObject { ["type"] = types, ["id"] = ids, ["num"] = nums };
    }

    JsonObject GiftReward(int giftId)
    {
        return Reward(Row("Gifts", giftId));
    }

    // Adds a reward to the player's state as ItemHelper.ReceiveItems adds it on the client.
    void Give(JsonObject reward)
    {
        JsonArray types = reward["type"].AsArray(), ids = reward["id"].AsArray(), nums = reward["num"].AsArray();
        for (int i = 0; i < types.Count; i++)
        {
            int id = Int(ids[i]), num = Int(nums[i]);
            switch (Int(types[i]))
            {
                case 1: Add("resources", id, num); break;
                case 2: Player["yuanbao"] = Int(Player["yuanbao"]) + num; break;
                case 3: Add("props", id, num); break;
                case 4:
                    if (Find(state["heros"], "id", id) == null)
                        state["heros"].AsArray().Add(new JsonObject { ["id"] = id, ["level"] = 1 });
                    else
                        AddSouls(id, 1);
                    break;
                case 5:
                    JsonNode soldier = Find(state["soldiers"], "id", id);
                    if (soldier != null)
                        soldier["count"] = Int(soldier["count"]) + num;
                    break;
                case 6: AddSouls(id, num); break;
            }
        }
    }

    void AddSouls(int heroId, int num)
    {
        state["heroSouls"][heroId.ToString()] = Int(state["heroSouls"][heroId.ToString()]) + num;
    }

    void Add(string list, int id, int num)
    {
        JsonNode item = Find(state[list], "id", id);
        if (item == null)
            state[list].AsArray().Add(new JsonObject { ["id"] = id, ["count"] = num });
        else
            item["count"] = Int(item["count"]) + num;
    }

    JsonObject Given(JsonObject reply, JsonObject reward)
    {
        Give(reward);
        reply["reward"] = reward.DeepClone();
        return reply;
    }
}
