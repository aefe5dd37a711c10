// The stand-in server's face-to-face rooms, a part of GameServer: players who sit together race in a room that one
// of them makes and the others join by its id (create_face_room, join_face_room; the owner leaving closes it:
// cancel_face_room). Making or joining a room needs a ticket (buy_ticket, at game_config_values' ticketPrice); its race
// uses one. face_room_polling answers the room: its players (userState: the player's state), their ready states
// (playerState, set by ready_face_room), its map and rule (ftfRuleType, drawn when it is made); when all of two or
// more players are ready, its race opens (game type GameType.t0 + the rule, no robots) and the answers take
// ingame_polling's shape (roomState 2, server).
// A race won (rank 1) adds one to the player's streak (ftfstraight), any other rank ends it; its battle_result sets
// the bag's gold and tickets. award_straight_award pays ServerData's faceToFace.straightAward once the streak reaches
// game_config_values' straightNum, and starts it anew.
// Codes: 1205 no such room (or the player is not in it), 1221 the room is full or racing, 1231 no ticket, 1232 the
// streak is short of straightNum, 1201 not enough to pay.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
    partial class User
    {
        public int ticket, ftfStraight;
        public FaceRoom faceRoom;
    }

    sealed class FaceRoom
    {
        public int id, map, rule;
        public readonly List<User> players = new List<User>();
        public readonly HashSet<User> ready = new HashSet<User>();
        public Race race;
    }

    // A room's places; the client's GameType.t0 (face-to-face games are t0 + FTFRuleType: arcade, circle, gold, loop).
    const int sFaceRoomSize = 4, sFaceToFaceType = 500, sFaceToFaceRules = 4;
    readonly Dictionary<int, FaceRoom> mFaceRooms = new Dictionary<int, FaceRoom>();

    void AddFaceToFaceNodes()
    {
        mNodes["buy_ticket"] = q => WithPlayer(q, u =>
        {
            int number = int.TryParse(Str(q, "number"), out var n) && n > 0 ? n : 1;
            var price = JsonNode.Parse(Rows("game_config_values").First(r => (string)r["key"] == "ticketPrice")["value"].ToString()).AsObject();
            foreach (var item in price.ToList())
                price[item.Key] = (int)item.Value * number;
            var cost = Pay(u, price.ToJsonString());
            if (cost == null) return Fail(1201);
            u.ticket += number;
            return new JsonObject { ["ret"] = 0, ["cost"] = cost, ["award"] = new JsonObject { ["ticket"] = number } };
        });
        mNodes["create_face_room"] = q => WithPlayer(q, u =>
        {
            if (u.ticket < 1) return Ret(1231);
            LeaveFaceRoom(u);
            var room = new FaceRoom { map = (int)Rows("game_config_map").OrderBy(r => mRandom.Next()).First()["id"], rule = mRandom.Next(sFaceToFaceRules) };
            do room.id = mRandom.Next(100000, 1000000); while (mFaceRooms.ContainsKey(room.id));
            mFaceRooms[room.id] = room;
            return EnterFaceRoom(u, room);
        });
        mNodes["join_face_room"] = q => WithPlayer(q, u =>
        {
            if (!mFaceRooms.TryGetValue(int.TryParse(Str(q, "ftfId"), out var id) ? id : 0, out var room)) return Ret(1205);
            if (room.players.Contains(u)) return new JsonObject { ["ret"] = 0, ["room"] = new JsonObject { ["ftfId"] = room.id } };
            if (room.race != null || room.players.Count >= sFaceRoomSize) return Ret(1221);
            if (u.ticket < 1) return Ret(1231);
            LeaveFaceRoom(u);
            return EnterFaceRoom(u, room);
        });
        mNodes["face_room_polling"] = q => WithPlayer(q, u =>
        {
            var room = q["ftfId"] == null ? u.faceRoom : mFaceRooms.GetValueOrDefault(int.TryParse(Str(q, "ftfId"), out var id) ? id : 0);
            if (room == null || !room.players.Contains(u)) return Ret(1205);
            var answer = room.race != null && u.gameId == room.race.id ? Polling(u) : Ret(0);
            var players = new JsonArray();
            var states = new JsonObject();
            foreach (var p in room.players)
            {
                var entry = (room.race?.players.First(e => Str(e.AsObject(), "userId") == p.userId) ?? RaceEntry(p, 0)).DeepClone();
                entry["userState"] = p.faceRoom == room ? p.state : 0;
                players.Add(entry);
                states[p.userId] = new JsonObject { ["state"] = room.ready.Contains(p) ? 1 : 0 };
            }
            answer["players"] = players;
            answer["playerState"] = states;
            answer["ftfId"] = room.id;
            answer["map"] = room.map;
            answer["ftfRuleType"] = room.rule;
            return answer;
        });
        mNodes["ready_face_room"] = q => WithPlayer(q, u =>
        {
            var room = u.faceRoom;
            if (room == null || Str(q, "ftfId") != room.id.ToString()) return Ret(1205);
            if (room.race != null) return Ret(1221);
            if (Str(q, "isReady") == "1") room.ready.Add(u); else room.ready.Remove(u);
            if (room.players.Count < 2 || !room.players.All(room.ready.Contains))
                return Ret(0);
            foreach (var p in room.players)
                p.ticket--;
            room.race = OpenRace(room.map, room.players.ToList(), room.players.Count, sFaceToFaceType + room.rule,
                    new JsonObject { ["ruleType"] = 1, ["ftfRuleType"] = room.rule }, FaceResult);
            return Ret(0);
        });
        mNodes["cancel_face_room"] = q => WithPlayer(q, u =>
        {
            var room = u.faceRoom;
            if (room == null || Str(q, "ftfId") != room.id.ToString()) return Ret(1205);
            if (room.race != null) return Ret(1202);
            LeaveFaceRoom(u);
            return Ret(0);
        });
        mNodes["get_straight_count"] = q => WithPlayer(q, u => new JsonObject { ["ret"] = 0, ["ftfstraight"] = u.ftfStraight });
        mNodes["award_straight_award"] = q => WithPlayer(q, u =>
        {
            if (u.ftfStraight < Value("straightNum")) return Ret(1232);
            u.ftfStraight = 0;
            var award = mData["faceToFace"]["straightAward"].DeepClone().AsObject();
            u.gold += (int?)award["gold"] ?? 0;
            u.gem += (int?)award["gem"] ?? 0;
            return new JsonObject { ["ret"] = 0, ["award"] = award };
        });
    }

    // The player takes a place in the room (waiting: state 2).
    JsonObject EnterFaceRoom(User u, FaceRoom room)
    {
        u.faceRoom = room;
        u.state = 2;
        room.players.Add(u);
        return new JsonObject { ["ret"] = 0, ["room"] = new JsonObject { ["ftfId"] = room.id } };
    }

    // The player leaves the room that has not raced yet; the owner's leaving closes it.
    void LeaveFaceRoom(User u)
    {
        var room = u.faceRoom;
        u.faceRoom = null;
        if (room == null || room.race != null) return;
        foreach (var p in room.players[0] == u ? room.players.ToList() : new List<User> { u })
        {
            room.players.Remove(p);
            room.ready.Remove(p);
            p.faceRoom = null;
            p.state = 0;
        }
        if (room.players.Count == 0) mFaceRooms.Remove(room.id);
    }

    // A face-to-face race's result: its ranks and game type; each player's streak goes on with a win or ends.
    JsonObject FaceResult(Race race, JsonArray ranks)
    {
        foreach (var item in ranks.OfType<JsonObject>())
        {
            var user = race.users.FirstOrDefault(u => u.userId == Str(item, "userId"));
            if (user == null) continue;
            int rank = int.TryParse(Str(item, "rank"), out var r) ? r : 0;
            user.ftfStraight = rank == 1 ? user.ftfStraight + 1 : 0;
            Queue(user, "battle_result", new JsonObject { ["setBag"] = new JsonObject { ["gold"] = user.gold, ["ticket"] = user.ticket }, ["ftfstraight"] = user.ftfStraight,
                ["rank"] = rank, ["gameType"] = race.gameType, ["isUnShow"] = 0 });
        }
        return new JsonObject { ["ranks"] = ranks.DeepClone(), ["gameType"] = race.gameType };
    }
}
