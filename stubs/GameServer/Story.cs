// The stand-in server's story chapters, activities and Eightcraft tournament, a part of GameServer.
// Story: the star rewards of a checkpoint (starAward of game_config_pve_checkpoint), kept in the player's story as
// {"<id>":{star,level,award:[stars received]}}, which the login sends. Activities: the operator's list (ServerData.json
// "activities", dates "yyyy-MM-dd"), the plays each player has made and the best score of each, ranked by the
// activity's gameType (ActivityType: 0 gold, 1 distance, 2 time, 3 arcade distance, 4 points, 5 lap time). The
// tournament: the stage that game_config_values' 当前比赛活动id names, its times in game_config_semifinals, its racers
// and final points in ServerData.json "tournament"; the support votes the players give the finalists, and a vote_over
// message to each voter when the vote ends.
// Online races (activity_match of an activity with isOnline, enter_semifinals_room): the waiting players are put in a
// room on the battle server (Online.cs) that activity_ingame_polling hands out; an activity's room is playerNum
// players, robots filling the places once the first has waited match.seconds; a semifinal's is two players and the
// semifinal robots (robot_config 3001, 3002, as UISoloBuilding shows them), one player alone once no_player_time_out
// has passed. The result is scored on the server: an activity's by its gameType into the player's best, a semifinal's
// race points (allPoint) added to the player's points.
// Codes: 1802 star reward received already, 1803 star not earned, 1205 no such room, 1402 no plays left,
// 1201 in a race already, 1202 the race has begun (no cancel),
// 1403 activity not running, 1551 the tournament's races are over, 1552 no races left or not race hours,
// 1701 no votes left, 1702 not vote time, 1703 already voted for that player.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;

public sealed partial class GameServer
{
    partial class User
    {
        public Dictionary<int, ActPlay> acts = new Dictionary<int, ActPlay>();
        public string actRoom = "";
        public int actRoomId;
        public int semiMatches, semiPoint;
        public List<string> votes = new List<string>();
    }

    class ActPlay { public int num; public long best; public bool scored; public int carId, carMaterial; }

    // A player waiting for an online activity's race (gameType 100 + its id) or a semifinal race (3).
    sealed class EventWaiting { public User user; public int gameType; public long since; }

    const int sSemifinalType = 3; // GameType.pvp_semifinals
    // A semifinal room: UISoloBuilding's four places, the player, the one it waits for and the two robots.
    const int sSemifinalPlaces = 4;
    static readonly int[] sSemifinalRobots = { 3001, 3002 };
    readonly List<EventWaiting> mEventWaiting = new List<EventWaiting>();

    Timer mVoteTimer;
    int mNextRoom = 1;

    partial void AddStoryNodes()
    {
        mNodes["receive_pve_award"] = ReceiveStarAward;
        mNodes["Activity_WebList"] = q => new JsonObject { ["ret"] = 0, ["data"] = new JsonArray(Activities().Select(ActivityRow).ToArray()) };
        mNodes["Activity_WebGetUserInfo"] = ActivityUserInfo;
        mNodes["Activity_WebGetRank"] = ActivityRank;
        mNodes["activity_match"] = ActivityMatch;
        mNodes["ingame_report_rank"] = ReportActivityRank;
        mNodes["activity_ingame_polling"] = EventPolling;
        mNodes["activity_cancle_match"] = CancelEventMatch;
        mNodes["get_semifinals_situation"] = SemifinalSituation;
        mNodes["get_semifinals_rank"] = SemifinalRank;
        mNodes["enter_semifinals_room"] = EnterSemifinal;
        mNodes["final_game_rank"] = q => Player(q) == null ? Ret(106) : new JsonObject { ["ret"] = 0, ["rankData"] = FinalBracket() };
        mNodes["get_vote_list"] = q => Vote(q, false);
        mNodes["vote_one"] = q => Vote(q, true);
        mNodes["get_vote_result"] = VoteResult;
        if ((Stage()?.voteEnd ?? 0) > Now())
        {
            mVoteTimer = new Timer(_ => { lock (mLock) VoteOver(); });
            mVoteTimer.Change(0, Timeout.Infinite);
        }
    }

    // ---- story: star rewards ----

    JsonObject ReceiveStarAward(JsonObject q)
    {
        var user = Player(q);
        if (user == null) return Ret(106);
        string mapId = Str(q, "mapId");
        int.TryParse(Str(q, "star"), out int star);
        var row = Rows("game_config_pve_checkpoint").FirstOrDefault(r => r["id"].ToString() == mapId && (int)r["level"] == 0);
        var story = user.story[mapId] as JsonObject;
        if (row == null || star < 1 || star > 3) return Ret(404);
        if (story == null || (int)story["star"] < star) return Ret(1803);
        var received = story["award"] as JsonArray ?? new JsonArray();
        if (received.Any(s => (int)s == star)) return Ret(1802);
        received.Add(star);
        story["award"] = received;
        var award = JsonNode.Parse(Str(row.AsObject(), "starAward"))[star.ToString()];
        user.gold += (int?)award?["gold"] ?? 0;
        user.gem += (int?)award?["gem"] ?? 0;
        return new JsonObject { ["ret"] = 0, ["story"] = user.story.DeepClone(), ["award"] = award?.DeepClone() ?? new JsonObject(), ["gold"] = user.gold, ["gem"] = user.gem };
    }

    // ---- activities ----

    static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

    static long Seconds(string date)
    {
        return new DateTimeOffset(DateTime.Parse(date, CultureInfo.InvariantCulture)).ToUnixTimeSeconds();
    }

    IEnumerable<JsonObject> Activities()
    {
        return (mData["activities"] as JsonArray ?? new JsonArray()).Select(a => a.AsObject());
    }

    JsonObject Activity(JsonObject q, string key)
    {
        return Activities().FirstOrDefault(a => a["id"].ToString() == Str(q, key));
    }

    // 0 not begun, 1 running, 2 over (ActivityManager.ACT_OVER/ACT_START/ACT_END as the client names them).
    static int ActState(JsonObject a)
    {
        long now = Now();
        return now < Seconds((string)a["start"]) ? 0 : now < Seconds((string)a["over"]) ? 1 : 2;
    }

    // A row as ActivityConfig reads it: times in ms, the state now and the leader's name.
    JsonObject ActivityRow(JsonObject a)
    {
        var row = a.DeepClone().AsObject();
        row.Remove("start");
        row.Remove("over");
        long start = Seconds((string)a["start"]) * 1000, over = Seconds((string)a["over"]) * 1000;
        row["startTime"] = start.ToString();
        row["createTime"] = start.ToString();
        row["overTime"] = over.ToString();
        row["uselessTime"] = (over + 7L * 86400000).ToString();
        row["state"] = ActState(a);
        var first = ActRanking(a).FirstOrDefault();
        if (first != null)
            row["firstName"] = first.name;
        return row;
    }

    // The players with a score in the activity, best first.
    List<User> ActRanking(JsonObject a)
    {
        int id = (int)a["id"];
        bool smaller = (int)a["gameType"] == 2 || (int)a["gameType"] == 5;
        var scored = mUsers.Values.Where(u => u.acts.TryGetValue(id, out var p) && p.scored);
        return (smaller ? scored.OrderBy(u => u.acts[id].best) : scored.OrderByDescending(u => u.acts[id].best)).ToList();
    }

    ActPlay Play(User user, JsonObject a)
    {
        int id = (int)a["id"];
        if (!user.acts.TryGetValue(id, out var play))
            user.acts[id] = play = new ActPlay();
        return play;
    }

    JsonObject ActivityUserInfo(JsonObject q)
    {
        var user = Player(q);
        if (user == null) return Ret(106);
        var a = Activity(q, "activity_id");
        if (a == null) return Ret(404);
        var play = Play(user, a);
        var ranking = ActRanking(a);
        return new JsonObject { ["ret"] = 0, ["userData"] = new JsonObject { ["actId"] = a["id"].DeepClone(), ["totalGameNum"] = a["maxNum"].DeepClone(),
            ["num"] = play.num, ["rank"] = ranking.IndexOf(user) + 1, ["point"] = play.best } };
    }

    JsonObject ActivityRank(JsonObject q)
    {
        var user = Player(q);
        if (user == null) return Ret(106);
        var a = Activity(q, "activity_id");
        if (a == null) return Ret(404);
        int id = (int)a["id"];
        var ranking = ActRanking(a);
        var rank = new JsonArray();
        for (int i = 0; i < ranking.Count; i++)
        {
            var play = ranking[i].acts[id];
            rank.Add(new JsonObject { ["rank"] = i + 1, ["userName"] = ranking[i].name, ["name"] = ranking[i].name, ["grade"] = play.best, ["carId"] = play.carId, ["material"] = play.carMaterial });
        }
        return new JsonObject { ["ret"] = 0, ["rank"] = rank, ["info"] = "",
            ["user"] = new JsonObject { ["rank"] = ranking.IndexOf(user) + 1, ["point"] = Play(user, a).best } };
    }

    // A play of a running activity while the player has plays left (maxNum 0: no limit): its room.
    JsonObject ActivityMatch(JsonObject q)
    {
        var user = Player(q);
        if (user == null) return Ret(106);
        var a = Activity(q, "actId");
        if (a == null) return Ret(404);
        if (ActState(a) != 1) return Ret(1403);
        var play = Play(user, a);
        if ((int)a["maxNum"] > 0 && play.num >= (int)a["maxNum"]) return Ret(1402);
        bool online = (int)a["isOnline"] > 0;
        if (online && user.state == 4) return Ret(1201);
        play.num++;
        if (online)
            return Wait(user, 100 + (int)a["id"]);
        user.actRoom = "act" + a["id"] + "_" + mNextRoom++;
        user.actRoomId = (int)a["id"];
        return new JsonObject { ["ret"] = 0, ["roomId"] = user.actRoom };
    }

    // The result of the player's activity race (its room): the player's own rank item scored by the activity's gameType.
    // The client sends ranks as [[items]] (the race's ranks in one) or [item].
    JsonObject ReportActivityRank(JsonObject q)
    {
        var user = Player(q);
        if (user == null) return Ret(106);
        if (user.actRoom.Length == 0 || Str(q, "gameId") != user.actRoom) return Ret(1205);
        var a = Activities().FirstOrDefault(x => (int)x["id"] == user.actRoomId);
        user.actRoom = "";
        var ranks = q["ranks"] as JsonArray ?? new JsonArray();
        var items = ranks.Count > 0 && ranks[0] is JsonArray inner ? inner : ranks;
        var self = items.OfType<JsonObject>().FirstOrDefault(r => Str(r, "userId") == user.userId);
        if (a == null || self == null) return Ret(404);
        var play = Score(user, a, self);
        return new JsonObject { ["ret"] = 0, ["point"] = play.best, ["rank"] = ActRanking(a).IndexOf(user) + 1 };
    }

    // The player's rank item of an activity race scored by the activity's gameType: a better score is the player's best.
    ActPlay Score(User user, JsonObject a, JsonObject self)
    {
        int type = (int)a["gameType"];
        string key = new[] { "initGold", "distance", "time", "distance", "actScore", "singleCircleTime" }[type];
        double.TryParse(Str(self, key), NumberStyles.Float, CultureInfo.InvariantCulture, out double value);
        bool smaller = type == 2 || type == 5;
        var play = Play(user, a);
        if (!(smaller && (Str(self, "isFinish") != "1" || value <= 0)))
        {
            if (!play.scored || (smaller ? value < play.best : value > play.best))
            {
                play.best = (long)value;
                play.carId = (int?)user.cars.FirstOrDefault()?["carId"] ?? 0;
            }
            play.scored = true;
        }
        return play;
    }

    // ---- online activity and semifinal races ----

    // The player waits for a race of that gameType.
    JsonObject Wait(User user, int gameType)
    {
        mEventWaiting.RemoveAll(w => w.user == user);
        mEventWaiting.Add(new EventWaiting { user = user, gameType = gameType, since = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
        user.state = 2;
        MatchEvents();
        return State(user, Ret(0));
    }

    // Opens the rooms of the waiting players that are full, or that the first has waited long enough for.
    void MatchEvents()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        foreach (var group in mEventWaiting.GroupBy(w => w.gameType).ToList())
        {
            bool semi = group.Key == sSemifinalType;
            var a = Activities().FirstOrDefault(x => 100 + (int)x["id"] == group.Key);
            var robots = semi ? Rows("robot_config").Where(r => sSemifinalRobots.Contains((int)r["id"])).ToList() : null;
            int players = semi ? sSemifinalPlaces - robots.Count : (int)a["playerNum"];
            int wait = semi ? Value("no_player_time_out") : (int)mData["match"]["seconds"];
            var waiting = group.OrderBy(w => w.since).ToList();
            while (waiting.Count >= players || waiting.Count > 0 && now - waiting[0].since >= wait * 1000L)
            {
                var users = waiting.Take(players).Select(w => w.user).ToList();
                waiting.RemoveRange(0, users.Count);
                mEventWaiting.RemoveAll(w => users.Contains(w.user));
                if (semi) // on map 0, the one UIEightcraftInfo shows
                    OpenRace(0, users, users.Count + robots.Count, sSemifinalType, new JsonObject { ["ruleType"] = Stage().ruleType }, SemifinalResult, null, robots);
                else
                    OpenRace((int)a["mapId"][0], users, players, group.Key, new JsonObject { ["ruleType"] = (int)a["ruleType"] }, ActivityResult);
            }
        }
    }

    // As ingame_polling, each player with its state (playerState; a robot -1, which UISoloBuilding leaves in its place).
    JsonObject EventPolling(JsonObject q)
    {
        var user = Player(q);
        if (user == null) return Ret(106);
        MatchEvents();
        var answer = Polling(user);
        foreach (var p in (answer["players"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            p["userState"] = mUsers.Values.FirstOrDefault(u => u.userId == Str(p, "userId"))?.state ?? -1;
        if (mEventWaiting.Any(w => w.user == user))
            answer["roomState"] = 1;
        return answer;
    }

    // Leaving before the race: the play (or the semifinal race) is not taken.
    JsonObject CancelEventMatch(JsonObject q)
    {
        var user = Player(q);
        if (user == null) return Ret(106);
        var waiting = mEventWaiting.FirstOrDefault(w => w.user == user);
        if (waiting == null && user.state == 4) return Ret(1202);
        if (waiting != null && waiting.gameType == sSemifinalType)
            user.semiMatches--;
        else if (waiting != null)
            user.acts[waiting.gameType - 100].num--;
        mEventWaiting.Remove(waiting);
        user.state = 0;
        return State(user, Ret(0));
    }

    // An online activity race's result (gameType 100 + its id, as UIActivityOver reads it): each player's rank item
    // scored as ingame_report_rank scores it.
    JsonObject ActivityResult(Race race, JsonArray ranks)
    {
        var a = Activities().First(x => 100 + (int)x["id"] == race.gameType);
        foreach (var user in race.users)
        {
            var self = ranks.OfType<JsonObject>().FirstOrDefault(r => Str(r, "userId") == user.userId);
            if (self != null)
                Score(user, a, self);
        }
        return new JsonObject { ["ranks"] = ranks.DeepClone(), ["gameType"] = race.gameType };
    }

    // A semifinal race's result: each player's race points added to the player's semifinal points.
    JsonObject SemifinalResult(Race race, JsonArray ranks)
    {
        foreach (var user in race.users)
        {
            var self = ranks.OfType<JsonObject>().FirstOrDefault(r => Str(r, "userId") == user.userId);
            if (self != null && double.TryParse(Str(self, "allPoint"), NumberStyles.Float, CultureInfo.InvariantCulture, out double point))
                user.semiPoint += (int)point;
        }
        return new JsonObject { ["ranks"] = ranks.DeepClone(), ["gameType"] = race.gameType };
    }

    // ---- the Eightcraft tournament ----

    class TournamentStage { public int code, ruleType; public long start, over, voteStart, voteEnd; public int voteNum; }

    // The stage that the values table names (当前比赛活动id) and its times in game_config_semifinals, or null.
    TournamentStage Stage()
    {
        var value = Rows("game_config_values").FirstOrDefault(r => (string)r["key"] == "当前比赛活动id");
        int code = value == null ? -1 : int.Parse(value["value"].ToString());
        var row = Rows("game_config_semifinals").FirstOrDefault(r => (int)r["code"] == code);
        if (row == null) return null;
        return new TournamentStage { code = code, ruleType = (int)row["ruleType"], start = Seconds((string)row["startTime"]), over = Seconds((string)row["overTime"]),
            voteStart = Seconds((string)row["voteStart"]), voteEnd = Seconds((string)row["voteEnd"]), voteNum = (int)row["voteNum"] };
    }

    JsonObject Tournament() { return mData["tournament"] as JsonObject ?? new JsonObject(); }

    // The races a player has left, sent in every answer ("r") as SemifinalManager reads it.
    int SurplusMatches(User user)
    {
        return Math.Max(0, ((int?)Tournament()["matchCount"] ?? 0) - user.semiMatches);
    }

    // The operator's racers and the players who have points, best first: {userName, carId, carMaterial, point, user}.
    List<JsonObject> SemifinalRanking()
    {
        var list = (Tournament()["players"] as JsonArray ?? new JsonArray()).Select(p => p.DeepClone().AsObject()).ToList();
        foreach (var u in mUsers.Values.Where(u => u.semiPoint > 0))
            list.Add(new JsonObject { ["userName"] = u.name, ["carId"] = (int?)u.cars.FirstOrDefault()?["carId"] ?? 0, ["carMaterial"] = 0, ["point"] = u.semiPoint, ["userId"] = u.userId });
        return list.OrderByDescending(p => (int)p["point"]).ToList();
    }

    int SemifinalRankOf(User user)
    {
        return SemifinalRanking().FindIndex(p => Str(p, "userId") == user.userId) + 1;
    }

    JsonObject SemifinalSituation(JsonObject q)
    {
        var user = Player(q);
        if (user == null) return Ret(106);
        var stage = Stage();
        if (stage == null) return Ret(404);
        if (Now() >= stage.over) return Ret(1551);
        return new JsonObject { ["ret"] = 0, ["surplusMatchCount"] = SurplusMatches(user), ["rank"] = SemifinalRankOf(user),
            ["semi_info"] = new JsonObject { ["gameTime"] = (string)Tournament()["gameTime"], ["overTime"] = stage.over } };
    }

    JsonObject SemifinalRank(JsonObject q)
    {
        var user = Player(q);
        if (user == null) return Ret(106);
        var stage = Stage();
        if (stage == null || Str(q, "code") != stage.code.ToString()) return Ret(404);
        var ranking = SemifinalRanking();
        var ranks = new JsonArray();
        for (int i = 0; i < ranking.Count; i++)
            ranks.Add(new JsonObject { ["rank"] = i + 1, ["userName"] = ranking[i]["userName"].DeepClone(), ["point"] = ranking[i]["point"].DeepClone(),
                ["carId"] = ranking[i]["carId"].DeepClone(), ["carMaterial"] = ranking[i]["carMaterial"].DeepClone() });
        return new JsonObject { ["ret"] = 0, ["ranks"] = ranks, ["self"] = new JsonObject { ["rank"] = SemifinalRankOf(user),
            ["carId"] = (int?)user.cars.FirstOrDefault()?["carId"] ?? 0, ["carMaterial"] = 0, ["point"] = user.semiPoint } };
    }

    // A tournament race: within the stage's time and race hours ("h1,h2;h3,h4") while the player has races left; it
    // takes one, and the player waits for the race (MatchEvents).
    JsonObject EnterSemifinal(JsonObject q)
    {
        var user = Player(q);
        if (user == null) return Ret(106);
        var stage = Stage();
        if (stage == null) return Ret(404);
        if (Now() >= stage.over) return Ret(1551);
        int hour = DateTime.Now.Hour;
        bool open = ((string)Tournament()["gameTime"] ?? "").Split(';').Where(h => h.Contains(','))
            .Any(h => hour >= int.Parse(h.Split(',')[0]) && hour < int.Parse(h.Split(',')[1]));
        if (!open || SurplusMatches(user) <= 0) return Ret(1552);
        if (user.state == 4) return Ret(1201);
        user.semiMatches++;
        return Wait(user, sSemifinalType);
    }

    // The final's eight (ServerData tournament "final": players and each round's points); a round's winners meet in the
    // next. An entry is [player, state, point]: state -1 not raced, 0 lost, 1 / 2 won as the upper / lower of its pair
    // (the final's winner 1).
    JsonObject FinalBracket()
    {
        var final = Tournament()["final"] as JsonObject ?? new JsonObject();
        var players = final["players"] as JsonArray ?? new JsonArray();
        var data = new JsonObject { ["players"] = new JsonObject() };
        for (int i = 0; i < players.Count; i++)
            data["players"][(i + 1).ToString()] = players[i].DeepClone();
        var round = Enumerable.Range(1, players.Count).ToList();
        foreach (string name in new[] { "8to4", "4to2", "2to1" })
        {
            var points = final["points"]?[name] as JsonArray;
            var entries = new JsonArray();
            var winners = new List<int>();
            for (int i = 0; i < round.Count; i++)
            {
                int point = points != null && i < points.Count ? (int)points[i] : 0;
                int other = points != null && (i ^ 1) < points.Count ? (int)points[i ^ 1] : 0;
                bool won = point > other || (point == other && i % 2 == 0);
                int state = points == null || i >= points.Count ? -1 : !won ? 0 : name == "2to1" ? 1 : 1 + i % 2;
                if (state > 0) winners.Add(round[i]);
                entries.Add(new JsonArray(round[i], state, point));
            }
            data[name] = entries;
            if (winners.Count * 2 != round.Count) break;
            round = winners;
        }
        return data;
    }

    // The finalist that won the final (2to1), or null.
    string Champion()
    {
        var last = FinalBracket()["2to1"] as JsonArray;
        var won = last?.FirstOrDefault(e => (int)e[1] > 0);
        return won == null ? null : (string)FinalBracket()["players"][won[0].ToString()]["userName"];
    }

    // The finalists to support, each with its votes, and the player's votes left; vote_one gives one first.
    JsonObject Vote(JsonObject q, bool vote)
    {
        var user = Player(q);
        if (user == null) return Ret(106);
        var stage = Stage();
        if (stage == null || Str(q, "code") != stage.code.ToString()) return Ret(404);
        var players = Tournament()["final"]?["players"] as JsonArray ?? new JsonArray();
        if (vote)
        {
            string id = Str(q, "voteId");
            if (!players.Any(p => Str(p.AsObject(), "userId") == id)) return Ret(404);
            if (Now() < stage.voteStart || Now() >= stage.voteEnd) return Ret(1702);
            if (user.votes.Count >= stage.voteNum) return Ret(1701);
            if (user.votes.Contains(id)) return Ret(1703);
            user.votes.Add(id);
        }
        var list = new JsonArray();
        for (int i = 0; i < players.Count; i++)
        {
            string id = Str(players[i].AsObject(), "userId");
            list.Add(new JsonObject { ["userId"] = id, ["userName"] = players[i]["userName"].DeepClone(), ["rank"] = i + 1,
                ["voteNum"] = mUsers.Values.Count(u => u.votes.Contains(id)), ["isVote"] = user.votes.Contains(id) ? 1 : 0 });
        }
        return new JsonObject { ["ret"] = 0, ["players"] = list, ["surplusVoteCount"] = Math.Max(0, stage.voteNum - user.votes.Count),
            ["voteDate"] = new JsonObject { ["startTime"] = stage.voteStart, ["endTime"] = stage.voteEnd } };
    }

    // At the vote's end each player who voted is told, with the stage's code (the timer waits a day at most at a time).
    void VoteOver()
    {
        var stage = Stage();
        if (stage == null) return;
        if (stage.voteEnd > Now())
        {
            mVoteTimer.Change(Math.Min(stage.voteEnd - Now(), 86400) * 1000, Timeout.Infinite);
            return;
        }
        foreach (var u in mUsers.Values.Where(u => u.votes.Count > 0))
            Queue(u, "vote_over", new JsonObject { ["code"] = stage.code });
    }

    // After the vote: the champion, the player's votes and those of them that won.
    JsonObject VoteResult(JsonObject q)
    {
        var user = Player(q);
        if (user == null) return Ret(106);
        var stage = Stage();
        if (stage == null || Str(q, "code") != stage.code.ToString()) return Ret(404);
        if (Now() < stage.voteEnd) return Ret(1702);
        var players = Tournament()["final"]?["players"] as JsonArray ?? new JsonArray();
        var voted = players.Where(p => user.votes.Contains(Str(p.AsObject(), "userId"))).Select(p => (string)p["userName"]).ToList();
        string champion = Champion();
        return new JsonObject { ["ret"] = 0, ["name"] = champion ?? "",
            ["voteList"] = new JsonArray(voted.Select(n => (JsonNode)n).ToArray()),
            ["resultList"] = new JsonArray(voted.Where(n => n == champion).Select(n => (JsonNode)n).ToArray()) };
    }
}
