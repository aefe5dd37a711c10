// A stand-in for the game's servers, written for this project so that the client's own code runs: it is
// not the real server. HTTP on 127.0.0.1, speaking the protocol of the client's NetManager: a POST to
// <any path>/<node> with a JSON object as the body, answered by a JSON object whose "ret" is 0 or the error
// code the client handles. One process plays the gate (accounts, versions, area list, error log) and the
// area (players, config tables); what the requests change is kept in memory.
// Codes: 101 no player for the account, 102 account name taken (or the account has a player already),
// 104 unknown account, 105 wrong or not allowed account name or password, 106 unknown user or token,
// 1201 not enough to pay, 1301 player name characters, 1337 player name length, 1366 player name taken,
// 404 unknown node or table. Each area's nodes are in a file of their own (a part of this class).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

public sealed partial class GameServer : IDisposable
{
    class Account { public string id, name, password; public bool guest; }

    partial class User
    {
        public string userId, accountId, name, token, gameId = "";
        public int gold = 1000, gem = 100, nameCard = 1, editNameCount, girlType = 1, state, glory, matchCount;
        public JsonArray cars = new JsonArray();
        public JsonObject story = new JsonObject { ["0"] = new JsonObject { ["star"] = 0, ["level"] = 0 } };
    }

    static readonly System.Text.Json.JsonSerializerOptions sJsonOptions =
        new System.Text.Json.JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    readonly HttpListener mListener = new HttpListener();
    readonly string mConfigDir;
    readonly int mPort;
    readonly object mLock = new object();
    readonly Dictionary<string, Account> mAccounts = new Dictionary<string, Account>();
    readonly Dictionary<string, User> mUsers = new Dictionary<string, User>(); // by accountId
    readonly List<JsonObject> mErrors = new List<JsonObject>();
    // The nodes that the areas' files add: node name to its handler.
    readonly Dictionary<string, Func<JsonObject, JsonObject>> mNodes = new Dictionary<string, Func<JsonObject, JsonObject>>();
    int mNextId = 100000;

    public int port { get { return mPort; } }

    // The error reports received by error_add.
    public IReadOnlyList<JsonObject> errors { get { lock (mLock) return mErrors.ToList(); } }

    GameServer(int port, string configDir)
    {
        mPort = port;
        mConfigDir = configDir;
        mListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        AddMessageNodes();
        AddSocialNodes();
        AddGarageNodes();
        AddOnlineNodes();
        AddStoryNodes();
        AddScanNodes();
        AddDevNodes();
    }

    // Each area adds its nodes to mNodes in a file of its own.
    partial void AddSocialNodes();
    partial void AddGarageNodes();
    partial void AddOnlineNodes();
    partial void AddStoryNodes();
    partial void AddScanNodes();
    partial void AddDevNodes();

    public static GameServer Start(int port, string configDir)
    {
        var server = new GameServer(port, configDir ?? DefaultConfigDir());
        server.mListener.Start();
        server.StartBattle();
        Task.Run(server.Loop);
        return server;
    }

    public void Dispose() { mListener.Close(); mBattle.Dispose(); }

    public static void Main(string[] args)
    {
        int port = 8000;
        string config = null;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            if (args[i] == "--config") config = args[i + 1];
        }
        using (var server = Start(port, config))
        {
            Console.WriteLine("game server on 127.0.0.1:" + port + ", tables in " + server.mConfigDir);
            Task.Delay(-1).Wait();
        }
    }

    // src/Assets/Resources/Config of the repository that holds the working folder or this program.
    static string DefaultConfigDir()
    {
        foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "src", "Assets", "Resources", "Config");
                if (Directory.Exists(path))
                    return path;
            }
        return Path.Combine("src", "Assets", "Resources", "Config");
    }

    async Task Loop()
    {
        while (mListener.IsListening)
        {
            HttpListenerContext context;
            try { context = await mListener.GetContextAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Serve(context));
        }
    }

    void Serve(HttpListenerContext context)
    {
        JsonObject answer;
        try
        {
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            var request = string.IsNullOrWhiteSpace(body) ? new JsonObject() : JsonNode.Parse(body) as JsonObject ?? new JsonObject();
            string node = context.Request.Url.AbsolutePath.TrimEnd('/').Split('/').Last();
            lock (mLock)
            {
                answer = Handle(node, request, "http://" + context.Request.Url.Authority);
                HandOutMessages(request, answer);
            }
        }
        catch (Exception e)
        {
            answer = Ret(400);
            answer["info"] = e.Message;
        }
        byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJsonString(sJsonOptions));
        context.Response.ContentType = "application/json";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    JsonObject Handle(string node, JsonObject q, string host)
    {
        if (mNodes.TryGetValue(node, out var handler))
            return handler(q);
        switch (node)
        {
            case "get_ver_configs":
                return new JsonObject { ["ret"] = 0, ["verFored"] = "0", ["addrFored"] = "", ["updateContent"] = "", ["verCtrl"] = new JsonArray() };
            case "get_server_list":
                return new JsonObject { ["ret"] = 0, ["server"] = host + "/area" };
            case "account_guest_register":
                return AccountAnswer(NewAccount("guest" + mNextId++, "", "", true));
            case "check_guest_login":
                return mAccounts.TryGetValue(Str(q, "accountId"), out var guest) ? AccountAnswer(guest) : Ret(104);
            case "account_register":
                return CheckAccountName(Str(q, "accountName"), Str(q, "password"))
                    ?? AccountAnswer(NewAccount("acc" + mNextId++, Str(q, "accountName"), Str(q, "password"), false));
            case "account_setting":
                if (!mAccounts.TryGetValue(Str(q, "accountId"), out var bound)) return Ret(104);
                var refused = CheckAccountName(Str(q, "accountName"), Str(q, "password"));
                if (refused != null) return refused;
                bound.name = Str(q, "accountName");
                bound.password = Str(q, "password");
                bound.guest = false;
                return AccountAnswer(bound);
            case "account_login":
                var account = mAccounts.Values.FirstOrDefault(a => !a.guest && a.name == Str(q, "accountName"));
                return account == null || account.password != Str(q, "password") ? Ret(105) : AccountAnswer(account);
            case "error_add":
                mErrors.Add(q);
                return Ret(0);
            case "load_md5":
                var list = new JsonArray();
                foreach (var file in Tables())
                    list.Add(new JsonObject { ["name"] = Path.GetFileNameWithoutExtension(file), ["md5"] = Md5(file) });
                return new JsonObject { ["ret"] = 0, ["content"] = list };
            case "load_config":
                var table = Tables().FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Str(q, "filename"));
                if (table == null) return Ret(404);
                return new JsonObject { ["ret"] = 0, ["name"] = Str(q, "filename"), ["md5"] = Md5(table), ["content"] = File.ReadAllText(table) };
            case "ym_login":
                return mUsers.TryGetValue(Str(q, "accountId"), out var user) ? LoginAnswer(user) : Ret(101);
            case "ym_register":
                return Register(q);
            case "edit_userName":
                return EditName(q);
            case "ingame_check":
                var player = Player(q);
                return player == null ? Ret(106) : new JsonObject { ["ret"] = 0, ["playerState"] = player.state, ["gameId"] = player.gameId };
            case "adventure_result":
                return Adventure(q);
        }
        return Ret(404);
    }

    JsonObject Register(JsonObject q)
    {
        string accountId = Str(q, "accountId");
        if (accountId.Length == 0) return Ret(104);
        if (mUsers.ContainsKey(accountId)) return Ret(102);
        string userId = (mNextId++).ToString();
        string name = Str(q, "userName").Length > 0 ? Str(q, "userName") : "player" + userId;
        var refused = CheckUserName(name);
        if (refused != null) return refused;
        var user = new User { userId = userId, accountId = accountId, name = name, token = Guid.NewGuid().ToString("N") };
        foreach (var row in Rows("game_config_guest_init_data"))
            user.cars.Add(NewCar(int.Parse(row["carId"].ToString())));
        mUsers[accountId] = user;
        return LoginAnswer(user);
    }

    // A story race's stars: the checkpoint's unlockConditions {"1":a,"2":b,"3":c} against what its type counts, as the
    // client's UIStarCondition does (dead: obstacles, limit: distance, distance: seconds, gold: distance, BossBattle: hp);
    // a race counts when finished (a boss race by its hp alone: it ends when the boss dies); a star or more pays the
    // checkpoint's award and unlocks the next story.
    JsonObject Adventure(JsonObject q)
    {
        var user = Player(q);
        if (user == null) return Ret(106);
        string mapId = Str(q, "mapId");
        var row = Rows("game_config_pve_checkpoint").FirstOrDefault(r => r["id"].ToString() == mapId && (int)r["level"] == 0);
        int type = int.TryParse(Str(q, "type"), out var t) ? t : -1;
        if (row == null || user.story[mapId] == null || type < 0 || type > 4) return Ret(404);
        var limits = JsonNode.Parse(Str(row.AsObject(), "unlockConditions") is var c && c.Length > 0 ? c : "{}").AsObject();
        double.TryParse(Str(q, new[] { "destroyNum", "distance", "time", "distance", "hp" }[type]), out var value);
        bool bigger = type == 1 || type == 4;
        int star = Str(q, "isFinish") != "1" && type != 4 ? 0 : limits.Count(l => bigger ? value >= (double)l.Value : value <= (double)l.Value);
        var award = new JsonObject();
        var map = new JsonObject();
        if (star > 0)
        {
            award = JsonNode.Parse(Str(row.AsObject(), "award")).AsObject();
            user.gold += (int?)award["gold"] ?? 0;
            user.gem += (int?)award["gem"] ?? 0;
            string next = (int.Parse(mapId) + 1).ToString();
            if (user.story[next] == null && Rows("game_config_pve_checkpoint").Any(r => r["id"].ToString() == next))
                user.story[next] = new JsonObject { ["star"] = 0, ["level"] = 0 };
            if (user.story[next] != null) map[next] = user.story[next].DeepClone();
        }
        int stars = Math.Max((int)user.story[mapId]["star"], star);
        user.story[mapId]["star"] = stars;
        return new JsonObject { ["ret"] = 0, ["star"] = star, ["stars"] = stars, ["award"] = award, ["map"] = map, ["gold"] = user.gold, ["gem"] = user.gem };
    }

    // The player's own name: nameCard if any, else the cost of game_config_values' editNameCost (gem/gold).
    JsonObject EditName(JsonObject q)
    {
        var user = Player(q);
        if (user == null) return Ret(106);
        string name = Str(q, "userName");
        var refused = CheckUserName(name);
        if (refused != null) return refused;
        var cost = new JsonObject();
        if (user.nameCard > 0)
            cost["nameCard"] = 1;
        else
            foreach (var item in EditNameCost())
                cost[item.Key] = item.Value;
        int gem = (int?)cost["gem"] ?? 0, gold = (int?)cost["gold"] ?? 0;
        if (user.gem < gem || user.gold < gold) return Ret(1201);
        user.gem -= gem;
        user.gold -= gold;
        user.nameCard -= (int?)cost["nameCard"] ?? 0;
        user.name = name;
        user.editNameCount++;
        return new JsonObject { ["ret"] = 0, ["userName"] = name, ["count"] = user.editNameCount, ["cost"] = cost, ["gem"] = user.gem, ["gold"] = user.gold };
    }

    Dictionary<string, int> EditNameCost()
    {
        var cost = new Dictionary<string, int>();
        string file = Path.Combine(mConfigDir, "game_config_values.json");
        if (!File.Exists(file)) return cost;
        var row = (JsonNode.Parse(File.ReadAllText(file)) as JsonArray)?.FirstOrDefault(r => (string)r?["key"] == "editNameCost");
        var value = row?["value"];
        var obj = value is JsonValue ? JsonNode.Parse(value.ToString()) as JsonObject : value as JsonObject;
        if (obj != null)
            foreach (var item in obj)
                cost[item.Key] = int.Parse(item.Value.ToString());
        return cost;
    }

    // A car at level 1 in every attribute with its default skin, named by the language table's car_name_<id>.
    JsonObject NewCar(int carId)
    {
        var name = Rows("game_config_language").FirstOrDefault(r => (string)r["key"] == "car_name_" + carId);
        var levels = new JsonObject();
        foreach (var attribute in new[] { "hp", "sp", "re_sp", "g", "v", "a" })
            levels[attribute] = 1;
        return new JsonObject { ["carId"] = carId, ["carMaterial"] = 0, ["carMaterials"] = new JsonArray(0), ["isEntity"] = 0, ["carLevel"] = levels,
            ["carName"] = (string)name?["chinese"], ["ChineseName"] = (string)name?["chinese"], ["EnglishName"] = (string)name?["english"] };
    }

    // The logged-in player that sent the request (its userId and token), or null.
    User Player(JsonObject q)
    {
        var user = mUsers.Values.FirstOrDefault(u => u.userId == Str(q, "userId") && u.token == Str(q, "token"));
        if (user != null) user.seen = DateTime.UtcNow;
        return user;
    }

    IEnumerable<JsonNode> Rows(string table)
    {
        string file = Path.Combine(mConfigDir, table + ".json");
        return File.Exists(file) ? (JsonNode.Parse(File.ReadAllText(file)) as JsonArray).Where(r => r != null) : Enumerable.Empty<JsonNode>();
    }

    Account NewAccount(string id, string name, string password, bool guest)
    {
        var account = new Account { id = id, name = name, password = password, guest = guest };
        mAccounts[id] = account;
        return account;
    }

    // The rules of the client's UIregister: [0-9a-zA-Z_], 6 to 20 long; a password 6 to 16 long.
    JsonObject CheckAccountName(string name, string password)
    {
        if (!Regex.IsMatch(name, "^[0-9a-zA-Z_]{6,20}$") || password.Length < 6 || password.Length > 16) return Ret(105);
        return mAccounts.Values.Any(a => !a.guest && a.name == name) ? Ret(102) : null;
    }

    // The rules of the client's StrJudgeManager: Chinese characters (counting 2), letters and digits, 6 to 12.
    JsonObject CheckUserName(string name)
    {
        int length = name.Length + name.Count(c => c >= '\u4E00' && c <= '\u9FA5');
        if (length < 6 || length > 12) return Ret(1337);
        if (!Regex.IsMatch(name, "^[\u4E00-\u9FA5a-zA-Z0-9]+$")) return Ret(1301);
        return mUsers.Values.Any(u => u.name == name) ? Ret(1366) : null;
    }

    JsonObject AccountAnswer(Account a)
    {
        return new JsonObject { ["ret"] = 0, ["accountId"] = a.id, ["accountName"] = a.name, ["password"] = a.password, ["isGuest"] = a.guest ? 1 : 0 };
    }

    // What GameData.LoginData and the "on_login" listeners read.
    JsonObject LoginAnswer(User u)
    {
        GiveNotices(u);
        InviteToTournament(u);
        long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        return new JsonObject
        {
            ["ret"] = 0, ["userId"] = u.userId, ["accountId"] = u.accountId, ["userName"] = u.name, ["token"] = u.token,
            ["gold"] = u.gold, ["gem"] = u.gem, ["weekGold"] = u.weekGold, ["glory"] = u.glory, ["editNameCount"] = u.editNameCount,
            ["firstCharge"] = u.payFee > 0 ? 1 : 0, ["payFee"] = u.payFee, ["secretStoreState"] = 0, ["new_mail_state"] = GiveMails(u), ["s"] = u.state, ["playerState"] = u.state, ["gameId"] = u.gameId,
            ["girlType"] = u.girlType.ToString(), ["girls"] = GirlList(u), ["bag"] = new JsonObject { ["nameCard"] = u.nameCard, ["ticket"] = u.ticket },
            ["content"] = new JsonObject { ["cars"] = u.cars.DeepClone(), ["propLockState"] = PropLocks(u).DeepClone(),
                ["buildData"] = BuildData(u) },
            ["story"] = u.story.DeepClone(), ["strightCount"] = u.ftfStraight, ["msgTime"] = u.msgTime, ["msgs"] = new JsonArray(),
            ["seasonInfo"] = new JsonObject { ["id"] = 1, ["nmae"] = "S1", ["beginTime"] = now, ["overTime"] = now + 30L * 86400000, ["award"] = mData["seasonAward"].DeepClone() },
            ["battleIp"] = "127.0.0.1", ["battlePort"] = mPort + 1,
        };
    }

    IEnumerable<string> Tables()
    {
        return Directory.Exists(mConfigDir) ? Directory.GetFiles(mConfigDir, "*.json").OrderBy(f => f, StringComparer.Ordinal) : Enumerable.Empty<string>();
    }

    static string Md5(string file)
    {
        using (var md5 = MD5.Create())
            return Convert.ToHexString(md5.ComputeHash(File.ReadAllBytes(file))).ToLowerInvariant();
    }

    static JsonObject Ret(int ret) { return new JsonObject { ["ret"] = ret }; }

    static string Str(JsonObject q, string key) { return q[key]?.ToString() ?? ""; }
}
