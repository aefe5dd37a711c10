// The stand-in server's nodes for the makers' debug tools, a part of GameServer. set_cheat (UICheat) is refused as
// a live server refuses it (404, a node it does not serve: gems are bought) unless a test's own call allowed cheats;
// save_log (TestSaveLogger) keeps an uploaded replay or frame log as logDir/<userName>/<fileName>.json, where the
// makers fetch it for TestReplay. The operator's testers (ServerData.json) have players from the start, for the
// load test GameLogicTest, which logs their accounts in by ym_login.
using System;
using System.IO;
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
        foreach (var tester in mData["testers"]?.AsArray() ?? new JsonArray())
            Register(new JsonObject { ["accountId"] = tester.ToString(), ["userName"] = tester.ToString() });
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
