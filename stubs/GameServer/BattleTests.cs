// The battle server's messages of the makers' test scenes, a part of BattleServer (BattleServer.cs), written from
// their callers: TestBattleWithNet's test login and race (the game's own PVPVirtualNetManager answers the same two
// locally, and its answers are the model here) and the socket smoke test Test's guest login and room.
//   PVP.testLogin {userId}  → {userId, userName}: the connection is that test player's;
//   PVP.testReady {rules}   → room.startGame {gameId, map 0, seed, ruleType 2, players, the request's rules}: a room of
//                             the player and three robots (cars 5, 6, 8 at level 2, skill 12050, prop skill 12104, as
//                             PVPVirtualNetManager's), whose race then runs as every room's (PVP.BattleReady, turns,
//                             PVP.ReportResult);
//   platform.guest          → {result: {result: userId}}: a new guest id, the connection's player;
//   room.enter {params}     → {result: {result: {room_id, car_type, level, userId}}}: the guest is in that room.
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class BattleServer
{
    static readonly string[] sTestRules = { "limitTime", "forbidCountDown", "lifeCount", "isLoop", "isArcade", "circle", "isBomb" };
    int mNextTest = 1;

    void HandleTest(Connection c, string cmd, JsonObject msg)
    {
        switch (cmd)
        {
            case "PVP.testLogin":
                if (c.userId == null) break;
                Send(c, new JsonObject { ["cmd"] = cmd, ["userId"] = c.userId, ["userName"] = c.userId });
                break;
            case "PVP.testReady":
                if (c.userId == null) break;
                var gameData = new JsonObject { ["gameId"] = "test" + mNextTest++, ["game_type"] = 0, ["map"] = 0, ["seed"] = new System.Random().Next(), ["ruleType"] = 2 };
                foreach (var rule in sTestRules.Where(msg.ContainsKey))
                    gameData[rule] = msg[rule].DeepClone();
                var players = new JsonArray { TestPlayer(c.userId, 5, 1, true) };
                int[] cars = { 5, 6, 8 };
                for (int i = 0; i < cars.Length; i++)
                    players.Add(TestPlayer("robot" + (i + 2), cars[i], i + 2, false));
                gameData["players"] = players;
                c.room = Open(gameData, null, null);
                var start = (JsonObject)gameData.DeepClone();
                start["cmd"] = "room.startGame";
                Send(c, start);
                break;
            case "platform.guest":
                c.userId = "guest" + mNextTest++;
                Send(c, new JsonObject { ["cmd"] = cmd, ["result"] = new JsonObject { ["ret"] = 0, ["result"] = c.userId } });
                break;
            case "room.enter":
                var entered = (msg["params"] as JsonObject)?.DeepClone().AsObject() ?? new JsonObject();
                entered["userId"] = c.userId;
                Send(c, new JsonObject { ["cmd"] = cmd, ["result"] = new JsonObject { ["ret"] = 0, ["result"] = entered } });
                break;
        }
    }

    // A player of a test room as PVPVirtualNetManager builds one.
    static JsonObject TestPlayer(string userId, int carId, int groupId, bool real)
    {
        var level = new JsonObject();
        foreach (var attribute in new[] { "hp", "sp", "re_sp", "g", "v", "a" })
            level[attribute] = 2;
        return new JsonObject
        {
            ["userId"] = userId, ["name"] = "测试的玩家", ["carId"] = carId, ["carLevel"] = level, ["skillId"] = 12050, ["groupId"] = groupId,
            ["isEntity"] = 1, ["real"] = real ? 1 : 0, ["carMaterial"] = 1, ["propSkills"] = new JsonArray { 12104 },
        };
    }
}
