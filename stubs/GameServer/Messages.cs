// The stand-in server's messages (msgs), a part of GameServer: what a player is told is queued for that player by
// what causes it (another player's request, a result, the operator's notices and mails in ServerData.json) and
// handed out in one answer to that player (and again after a new login) until the client confirms it, as its
// MsgManager does: each request carries "mt", the newest message time it has read. Two requests sent together would
// otherwise both carry a message, and the client skips a repeat by its id only for some types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
    partial class User
    {
        public List<JsonObject> msgs = new List<JsonObject>();
        public long msgTime; // the newest message time the client has confirmed
        public HashSet<int> handed = new HashSet<int>(); // the messages handed out since the login
    }

    // The operator's data: notices (and mails) that every player is given.
    readonly JsonObject mData = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ServerData.json"))).AsObject();
    int mNextMsgId = 1;
    long mLastMsgTime;

    void AddMessageNodes()
    {
        mNodes["polling_msg"] = q => Player(q) == null ? Ret(106) : Ret(0);
    }

    // Queues a message for a player: its type, a new id and a message time (seconds) later than any before.
    void Queue(User to, string type, JsonObject msg)
    {
        mLastMsgTime = Math.Max(mLastMsgTime + 1, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        msg["type"] = type;
        msg["id"] = mNextMsgId++;
        msg["mt"] = mLastMsgTime;
        to.msgs.Add(msg);
    }

    // At each login, the operator's running notices, timed from now (t) for the marquee, in place of any not read yet;
    // what was not confirmed is handed out again.
    void GiveNotices(User u)
    {
        u.handed.Clear();
        u.msgs.RemoveAll(m => (string)m["type"] == "notice");
        foreach (var notice in mData["notices"].AsArray())
        {
            var msg = notice.DeepClone().AsObject();
            msg["t"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Queue(u, "notice", msg);
        }
    }

    // A successful answer to a logged-in player: what the request's mt confirms is dropped, the rest is added to "msgs";
    // it tells the player's races left ("r") and state ("s", GameData's playState).
    void HandOutMessages(JsonObject q, JsonObject answer)
    {
        var user = Player(q);
        if (user == null || (int?)answer["ret"] != 0) return;
        long.TryParse(Str(q, "mt"), out var confirmed);
        user.msgTime = Math.Max(user.msgTime, confirmed);
        user.msgs.RemoveAll(m => (long)m["mt"] <= user.msgTime);
        var msgs = answer["msgs"] as JsonArray ?? new JsonArray();
        foreach (var m in user.msgs)
            if (user.handed.Add((int)m["id"]))
                msgs.Add(m.DeepClone());
        answer["msgs"] = msgs;
        answer["r"] = SurplusMatches(user);
        answer["s"] = user.state;
    }
}
