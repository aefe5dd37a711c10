// The stand-in server's online races, a part of GameServer: matching (match, ingame_polling, cancle_match), the
// races' rooms on the battle server (BattleServer.cs, on the HTTP port + 1, as the login answer's battlePort says)
// and their results (game_over_polling), with the glory and gold that a result adds to the players.
// Matching: the players waiting for one map are put in a room of ServerData's match.players when that many wait,
// or when the first of them has waited match.seconds; robots from robot_config fill the room's empty places.
// A result's ranks are the race's own (the first ReportResult); each real player gets match.glory[rank - 1]
// glory (kept within game_config_values' gloryMin..gloryMax) and the race's gold as weekGold (up to weekGoldLimit),
// which is added to their gold; a battle_result message's setBag adds it as weekGold, as the client reads it.
// ingame_polling also matches the players waiting for an online activity (Story.cs), as activity_ingame_polling
// does: the load test GameLogicTest polls its activity matches with it.
// A player's state (playerState in ingame_check and the login answer, "s" in the answers here): 2 waiting for a
// match, 4 in a race until its result, else 0.
// Codes: 1201 in a race already (reconnect instead), 1202 the race has begun (no cancel), 1203 no result yet.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
    partial class User
    {
        public int weekGold;
    }

    // A race of the online modes: its players' entries and, once it has one, game_over_polling's result.
    sealed class Race
    {
        public string id;
        public int map, gameType;
        public JsonArray players;
        public List<User> users;
        public JsonObject gameData;
        public JsonObject result;
    }

    sealed class Waiting { public User user; public int map; public long since; }

    BattleServer mBattle;
    readonly List<Waiting> mWaiting = new List<Waiting>();
    readonly Dictionary<string, Race> mRaces = new Dictionary<string, Race>();
    readonly Random mRandom = new Random();

    public BattleServer battle { get { return mBattle; } }

    void StartBattle()
    {
        mBattle = new BattleServer(mPort + 1, Value("NetFrameTime"), Value("gameCDTime"), mLock);
    }

    partial void AddOnlineNodes()
    {
        mNodes["match"] = Match;
        AddFaceToFaceNodes();
        AddTeamNodes();
        mNodes["ingame_polling"] = q =>
        {
            var user = Player(q);
            if (user == null) return Ret(106);
            MatchWaiting();
            MatchGroups();
            MatchEvents();
            return Polling(user);
        };
        mNodes["cancle_match"] = q =>
        {
            var user = Player(q);
            if (user == null) return Ret(106);
            if (mWaiting.RemoveAll(w => w.user == user) == 0 && user.state == 4) return Ret(1202);
            user.state = 0;
            return State(user, Ret(0));
        };
        mNodes["game_over_polling"] = q =>
        {
            var user = Player(q);
            if (user == null) return Ret(106);
            if (!mRaces.TryGetValue(Str(q, "gameId"), out var race)) return Ret(404);
            return race.result == null ? Ret(1203) : State(user, new JsonObject { ["ret"] = 0, ["result"] = race.result.DeepClone() });
        };
    }

    JsonObject Match(JsonObject q)
    {
        var user = Player(q);
        if (user == null) return Ret(106);
        if (user.state == 4) return Ret(1201);
        if (!int.TryParse(Str(q, "map"), out int map) || !Rows("game_config_map").Any(r => (int)r["id"] == map)) return Ret(404);
        mWaiting.RemoveAll(w => w.user == user);
        mWaiting.Add(new Waiting { user = user, map = map, since = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
        user.state = 2;
        MatchWaiting();
        return State(user, Ret(0));
    }

    // Puts the waiting players of each map in rooms: a full room, or fewer (and robots) once the first has waited.
    void MatchWaiting()
    {
        var match = mData["match"];
        int size = (int)match["players"];
        long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        foreach (var group in mWaiting.GroupBy(w => w.map).ToList())
        {
            var waiting = group.OrderBy(w => w.since).ToList();
            while (waiting.Count >= size || waiting.Count > 0 && now - waiting[0].since >= (int)match["seconds"] * 1000)
            {
                var users = waiting.Take(size).Select(w => w.user).ToList();
                waiting.RemoveRange(0, users.Count);
                mWaiting.RemoveAll(w => users.Contains(w.user));
                OpenRace(group.Key, users, size, 0, new JsonObject { ["ruleType"] = 1 }, SoloResult);
            }
        }
    }

    // Opens a race on the battle server: its gameData is gameId, game_type, map, seed and the players (these users
    // with the car and props of their buildData, then robots up to size), with the fields of rules (ruleType and any
    // other of the race's rules); the players are in the race (playerState 4) until it has a result, which finish
    // makes from the race's ranks. The race's id and its robots' robot_config rows may be given: by default the rows
    // without a name (a named robot, the semifinal's, races under its name where a race asks for it). Each player's
    // groupId is their own place, or in a race of two teams the team id that teams gives each user (robots join the
    // team with fewer players).
    Race OpenRace(int map, List<User> users, int size, int gameType, JsonObject rules, Func<Race, JsonArray, JsonObject> finish,
        string id = null, IEnumerable<JsonNode> robotRows = null, List<int> teams = null)
    {
        var race = new Race { id = id ?? "game" + mNextId++, map = map, gameType = gameType, users = users, players = new JsonArray() };
        foreach (var u in users)
            race.players.Add(RaceEntry(u, teams?[race.players.Count] ?? race.players.Count));
        var robots = (robotRows ?? Rows("robot_config").Where(r => r["name"] == null)).OrderBy(r => mRandom.Next()).ToList();
        var names = Rows("name_config").SelectMany(a => Rows("name_config"), (a, b) => (string)a["surname"] + (string)b["name"]).OrderBy(n => mRandom.Next()).ToList();
        for (int i = 0; race.players.Count < size && robots.Count > 0; i++)
        {
            var row = robots[i % robots.Count].AsObject();
            var car = new JsonObject { ["carId"] = (int)row["carId"], ["carMaterial"] = 0, ["isEntity"] = 0, ["carLevel"] = new JsonObject() };
            foreach (var attribute in new[] { "hp", "sp", "re_sp", "g", "v", "a" })
                car["carLevel"][attribute] = (int)row[attribute];
            race.players.Add(Entry("robot" + row["id"] + "_" + i, (string)row["name"] ?? names[i % names.Count], car, (int)row["girlType"], JsonNode.Parse(Str(row, "props")).AsArray(), false,
                teams == null ? race.players.Count : teams.Distinct().Append(teams.Max() + 1).Take(2).OrderBy(t => race.players.Count(p => (int)p["groupId"] == t)).First()));
        }
        var gameData = rules.DeepClone().AsObject();
        gameData["gameId"] = race.id;
        gameData["game_type"] = gameType;
        gameData["map"] = map;
        gameData["seed"] = mRandom.Next();
        gameData["players"] = race.players.DeepClone();
        race.gameData = gameData;
        mBattle.Open(gameData, room =>
        {
            race.result = finish(race, room.result);
            foreach (var u in users.Where(u => u.gameId == race.id))
                u.state = 0;
        }, room =>
        {
            foreach (var u in users.Where(u => u.gameId == race.id))
                u.state = 0;
        });
        foreach (var u in users)
        {
            u.state = 4;
            u.gameId = race.id;
        }
        mRaces[race.id] = race;
        return race;
    }

    // A real player with the car and props of their buildData.
    JsonObject RaceEntry(User u, int groupId)
    {
        var build = BuildData(u);
        var car = u.cars.First(c => c["carId"]?.ToString() == build["carId"]?.ToString());
        return Entry(u.userId, u.name, car, u.girlType, build["props"].DeepClone().AsArray(), true, groupId);
    }

    // A player of a race as gameData and the matching answers name it.
    static JsonObject Entry(string userId, string name, JsonNode car, int girlType, JsonArray props, bool real, int groupId)
    {
        return new JsonObject
        {
            ["userId"] = userId, ["userName"] = name, ["carId"] = car["carId"]?.DeepClone(), ["carMaterial"] = car["carMaterial"]?.DeepClone(),
            ["isEntity"] = car["isEntity"]?.DeepClone(), ["carLevel"] = car["carLevel"]?.DeepClone(), ["skillId"] = girlType, ["propSkills"] = props,
            ["real"] = real ? 1 : 0, ["robot"] = real ? 0 : 1, ["groupId"] = groupId, ["first"] = null,
        };
    }

    JsonObject Polling(User user)
    {
        if (user.state == 4 && mRaces.TryGetValue(user.gameId, out var race))
            return State(user, new JsonObject
            {
                ["ret"] = 0, ["roomState"] = 2, ["gameId"] = race.id, ["map"] = race.map, ["players"] = race.players.DeepClone(),
                ["server"] = new JsonObject { ["ip"] = "127.0.0.1", ["port"] = mPort + 1 },
            });
        return State(user, new JsonObject { ["ret"] = 0, ["roomState"] = mWaiting.Any(w => w.user == user) ? 1 : 0 });
    }

    // An answer with the player's state "s" (GameData keeps it: 2 matching, 4 racing, 0 neither).
    static JsonObject State(User user, JsonObject answer)
    {
        answer["s"] = user.state;
        return answer;
    }

    // A solo race's result: its ranks, and each real player's glory and weekGold by rank (gloryResult).
    JsonObject SoloResult(Race race, JsonArray ranks)
    {
        var glories = mData["match"]["glory"].AsArray();
        int gloryMin = Value("gloryMin"), gloryMax = Value("gloryMax"), weekGoldLimit = Value("weekGoldLimit");
        var gloryResult = new JsonObject();
        foreach (var item in ranks.OfType<JsonObject>())
        {
            var user = race.users.FirstOrDefault(u => u.userId == Str(item, "userId"));
            if (user == null || gloryResult.ContainsKey(user.userId)) continue;
            int rank = int.TryParse(Str(item, "rank"), out var r) ? r : glories.Count;
            int glory = Math.Clamp(user.glory + (int)glories[Math.Clamp(rank, 1, glories.Count) - 1], gloryMin, gloryMax) - user.glory;
            int weekGold = Math.Clamp(double.TryParse(Str(item, "gold"), out var g) ? (int)g : 0, 0, Math.Max(0, weekGoldLimit - user.weekGold));
            user.glory += glory;
            user.matchCount++;
            user.weekGold += weekGold;
            user.gold += weekGold;
            gloryResult[user.userId] = new JsonObject { ["rank"] = rank, ["award"] = new JsonObject { ["glory"] = glory, ["weekGold"] = weekGold } };
            Queue(user, "battle_result", new JsonObject { ["setBag"] = new JsonObject { ["weekGold"] = weekGold }, ["rank"] = rank, ["gameType"] = race.gameType, ["isUnShow"] = 0 });
        }
        return new JsonObject { ["ranks"] = ranks.DeepClone(), ["gloryResult"] = gloryResult, ["gameType"] = race.gameType };
    }

    // A number of game_config_values.
    int Value(string key)
    {
        var value = Rows("game_config_values").FirstOrDefault(r => (string)r["key"] == key)?["value"];
        return value == null ? 0 : int.Parse(value.ToString());
    }
}
