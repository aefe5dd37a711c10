// The stand-in server's nodes for the makers' debug tools, a part of GameServer. set_cheat (UICheat) is refused as
// a live server refuses it (404, a node it does not serve: gems are bought) unless a test's own call allowed cheats;
// save_log (TestSaveLogger) keeps an uploaded replay or frame log as logDir/<userName>/<fileName>.json, where the
// makers fetch it for TestReplay. ym_login as GameServer answers it, but an account among the operator's testers
// (ServerData.json; the load test GameLogicTest logs them in) has its player made at its first login.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
    bool mCheats;

    // Where save_log keeps the uploaded logs.
    public string logDir { get; set; } = Path.Combine(AppContext.BaseDirectory, "BattleLog");

    // For tests only: lets set_cheat set a player's gem, gold and glory.
    public void AllowCheats() { lock (mLock) mCheats = true; }

    partial void AddDevNodes()
    {
        mNodes["ym_login"] = q =>
        {
            string id = Str(q, "accountId");
            if (!mUsers.ContainsKey(id) && (mData["testers"]?.AsArray().Any(t => t.ToString() == id) ?? false))
                Register(new JsonObject { ["accountId"] = id, ["userName"] = id });
            return mUsers.TryGetValue(id, out var user) ? LoginAnswer(user) : Ret(101);
        };
        mNodes["set_cheat"] = q =>
        {
            var user = Player(q);
            if (user == null) return Ret(106);
            if (!mCheats || !int.TryParse(Str(q, "gem"), out var gem) || !int.TryParse(Str(q, "gold"), out var gold)
                || !int.TryParse(Str(q, "glory"), out var glory)) return Ret(404);
            user.gem = gem;
            user.gold = gold;
            user.glory = glory;
            return new JsonObject { ["ret"] = 0, ["gem"] = gem, ["gold"] = gold, ["glory"] = glory };
        };
        mNodes["save_log"] = q =>
        {
            string user = Path.GetFileName(Str(q, "userName")), name = Path.GetFileName(Str(q, "fileName"));
            if (user.Length == 0 || name.Length == 0 || q["data"] == null) return Ret(404);
            Directory.CreateDirectory(Path.Combine(logDir, user));
            File.WriteAllText(Path.Combine(logDir, user, name + ".json"), q["data"].ToJsonString(sJsonOptions));
            return Ret(0);
        };
    }
}
