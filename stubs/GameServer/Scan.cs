// The stand-in server's scan nodes, a part of GameServer: car keys, gift codes, logging in by a key, a scanned toy car,
// and the on-site activity rooms that a scanned room code "activity|room|room key" opens (the operator's siteActivities
// in ServerData.json). Car keys and gift codes come with a bought toy: this server holds none, and only a test's own
// call (AddCarKey, AddGiftCode) adds one. Codes: 1000 unknown key or code (or a key for another car, a car the player
// does not have), 1005 used, 1007 the key's car is the player's already, 1205 no such room, 1221 the room is full; the
// client shows some refusals by their "info", which carries the language table's text for the code.
// A full on-site room races on the battle server (Online.cs) under the room's id, the gameId the client polls the
// result with; the result empties the room.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
    class CarKey { public int carId; public User usedBy; }

    class GiftCode { public JsonObject award; public bool used; }

    // An on-site room, with its players in the order they joined and, once full, their race.
    class SiteRoom { public string id; public JsonObject activity; public List<User> players = new List<User>(); public Race race; }

    partial class User
    {
        public JsonObject siteInfo; // what the player gave an on-site activity for its prize: activity, name, tel, grade
    }

    readonly Dictionary<string, CarKey> mCarKeys = new Dictionary<string, CarKey>();
    readonly Dictionary<string, GiftCode> mGiftCodes = new Dictionary<string, GiftCode>();
    readonly Dictionary<string, SiteRoom> mSiteRooms = new Dictionary<string, SiteRoom>();

    // For tests only: a car key, as a bought toy brings it.
    public void AddCarKey(string key, int carId)
    {
        lock (mLock) mCarKeys[key] = new CarKey { carId = carId };
    }

    // For tests only: a gift code and what it gives, e.g. {"gold":500}.
    public void AddGiftCode(string code, string award)
    {
        lock (mLock) mGiftCodes[code] = new GiftCode { award = JsonNode.Parse(award).AsObject() };
    }

    partial void AddScanNodes()
    {
        mNodes["carkey_check"] = q => Player(q) is User u ? KeyVerdict(u, Str(q, "key")) ?? new JsonObject { ["ret"] = 0, ["carId"] = mCarKeys[Str(q, "key")].carId } : Ret(106);
        // Without a key car_unlock is the shop's paid unlock (an area added before this one), never a free car.
        var paidUnlock = mNodes.TryGetValue("car_unlock", out var paid) ? paid : null;
        mNodes["car_unlock"] = q => Str(q, "key").Length > 0 || paidUnlock == null ? UnlockByKey(q) : paidUnlock(q);
        mNodes["getCarAward"] = CarKeyAward;
        mNodes["exchange_gift"] = ExchangeGift;
        // A key logs in the account that activated it.
        mNodes["scan_login"] = q => mCarKeys.TryGetValue(Str(q, "key"), out var k) && k.usedBy != null
            ? new JsonObject { ["ret"] = 0, ["accountId"] = k.usedBy.accountId } : RetInfo(1000);
        mNodes["car_check"] = q => Player(q) is User u ? (OwnCar(u, Str(q, "carId")) != null ? Ret(0) : RetInfo(1000)) : Ret(106);
        mNodes["Activity_ScanRoom"] = ScanRoom;
        mNodes["Activity_single_match"] = SiteMatch;
        mNodes["Activity_ingame_polling"] = SitePolling;
        mNodes["Activity_OutPlayerToRoom"] = q => Player(q) is User u ? (mSiteRooms.TryGetValue(Str(q, "avtivity_room_id"), out var room) && room.players.Remove(u) ? Ret(0) : RetInfo(1205)) : Ret(106);
        mNodes["Activity_SetUserInfo"] = SiteUserInfo;
    }

    // A ret with the language table's text for it (net_<ret>, or the text named) as "info".
    JsonObject RetInfo(int ret, string text = null)
    {
        var answer = Ret(ret);
        answer["info"] = (string)Rows("game_config_language").FirstOrDefault(r => (string)r["key"] == (text ?? "net_" + ret))?["chinese"] ?? "";
        return answer;
    }

    // The player's car of that id, or null.
    static JsonNode OwnCar(User u, string carId)
    {
        return u.cars.FirstOrDefault(c => c["carId"].ToString() == carId);
    }

    // Why the player may not activate with this key (1000, 1005, 1007), or null.
    JsonObject KeyVerdict(User u, string key)
    {
        if (!mCarKeys.TryGetValue(key, out var k)) return RetInfo(1000);
        if (k.usedBy != null) return RetInfo(1005);
        return OwnCar(u, k.carId.ToString()) != null ? RetInfo(1007) : null;
    }

    // The key's car becomes the player's, a toy car (isEntity), and the key is used.
    JsonObject UnlockByKey(JsonObject q)
    {
        var user = Player(q);
        if (user == null) return Ret(106);
        string key = Str(q, "key");
        var refused = KeyVerdict(user, key);
        if (refused != null) return refused;
        if (mCarKeys[key].carId.ToString() != Str(q, "carId")) return RetInfo(1000);
        mCarKeys[key].usedBy = user;
        var car = NewCar(mCarKeys[key].carId);
        car["isEntity"] = 1;
        user.cars.Add(car);
        return new JsonObject { ["ret"] = 0, ["car"] = car.DeepClone() };
    }

    // A key for a car the player has already: the key is used, the car is now a toy car, and game_config_values'
    // carAward is paid.
    JsonObject CarKeyAward(JsonObject q)
    {
        var user = Player(q);
        if (user == null) return Ret(106);
        if (!mCarKeys.TryGetValue(Str(q, "key"), out var k)) return RetInfo(1000);
        if (k.usedBy != null) return RetInfo(1005);
        var car = OwnCar(user, k.carId.ToString());
        if (car == null) return RetInfo(1000);
        k.usedBy = user;
        car["isEntity"] = 1;
        var value = Rows("game_config_values").FirstOrDefault(r => (string)r["key"] == "carAward")?["value"];
        var award = value == null ? new JsonObject() : JsonNode.Parse(value.ToString()).AsObject();
        Give(user, award);
        return new JsonObject { ["ret"] = 0, ["award"] = award, ["car"] = car.DeepClone() };
    }

    JsonObject ExchangeGift(JsonObject q)
    {
        var user = Player(q);
        if (user == null) return Ret(106);
        if (!mGiftCodes.TryGetValue(Str(q, "key"), out var gift)) return RetInfo(1000);
        if (gift.used) return RetInfo(1005);
        gift.used = true;
        Give(user, gift.award);
        return new JsonObject { ["ret"] = 0, ["award"] = gift.award.DeepClone() };
    }

    static void Give(User u, JsonObject award)
    {
        u.gold += (int?)award["gold"] ?? 0;
        u.gem += (int?)award["gem"] ?? 0;
        u.nameCard += (int?)award["nameCard"] ?? 0;
    }

    // The on-site room that a code "activity|room|room key" names, made when first named; null if none.
    SiteRoom SiteRoomOf(string code)
    {
        var parts = code.Split('|');
        var activity = parts.Length != 3 ? null : mData["siteActivities"]?.AsArray().FirstOrDefault(a => a["id"].ToString() == parts[0]);
        var room = activity?["rooms"].AsArray().FirstOrDefault(r => r["id"].ToString() == parts[1] && (string)r["key"] == parts[2]);
        if (room == null) return null;
        string id = parts[0] + "_" + parts[1];
        if (!mSiteRooms.ContainsKey(id))
            mSiteRooms[id] = new SiteRoom { id = id, activity = activity.AsObject() };
        return mSiteRooms[id];
    }

    static bool Full(SiteRoom room, User u)
    {
        return !room.players.Contains(u) && room.players.Count >= (int)room.activity["playerNum"];
    }

    // What UIActivityLocaleInfo shows and later requests send back: the activity, the room's number and the code.
    JsonObject ScanRoom(JsonObject q)
    {
        var user = Player(q);
        if (user == null) return RetInfo(106, "loginAccountNon");
        var room = SiteRoomOf(Str(q, "key"));
        if (room == null) return RetInfo(1205);
        if (Full(room, user)) return RetInfo(1221);
        var activity = room.activity.DeepClone().AsObject();
        activity.Remove("rooms");
        return new JsonObject { ["ret"] = 0, ["data"] = new JsonObject { ["activity"] = activity, ["room_id"] = Str(q, "key").Split('|')[1], ["key"] = Str(q, "key") } };
    }

    // The player joins the room of the code.
    JsonObject SiteMatch(JsonObject q)
    {
        var user = Player(q);
        if (user == null) return Ret(106);
        var room = SiteRoomOf(Str(q, "key"));
        if (room == null) return RetInfo(1205);
        if (Full(room, user)) return RetInfo(1221);
        if (!room.players.Contains(user))
            room.players.Add(user);
        if (room.race == null && room.players.Count == (int)room.activity["playerNum"])
            room.race = OpenRace((int)room.activity["map_id"], room.players.ToList(), room.players.Count, 0,
                new JsonObject { ["ruleType"] = room.activity["ruleType"].DeepClone(), ["roomId"] = room.id }, (race, ranks) =>
                {
                    room.players.Clear();
                    room.race = null;
                    return new JsonObject { ["ranks"] = ranks.DeepClone() };
                }, room.id);
        return new JsonObject { ["ret"] = 0, ["data"] = RoomData(room, user) };
    }

    // The room's players until it is full (ret 0); once full, ret 1 with the race's gameData (which the client starts
    // the race with) and the battle server that runs it.
    JsonObject SitePolling(JsonObject q)
    {
        var user = Player(q);
        if (user == null) return Ret(106);
        if (!mSiteRooms.TryGetValue(Str(q, "avtivity_room_id"), out var room) || !room.players.Contains(user)) return RetInfo(1205);
        if (room.race == null)
        {
            var waiting = RoomData(room, user);
            waiting["ret"] = 0;
            return waiting;
        }
        var answer = room.race.gameData.DeepClone().AsObject();
        answer["ret"] = 1;
        answer["map_id"] = room.activity["map_id"].DeepClone();
        answer["server"] = new JsonObject { ["ip"] = "127.0.0.1", ["port"] = mPort + 1 };
        return answer;
    }

    // The room as the player sees it: the player first, then the others, each with the car of its buildData.
    JsonObject RoomData(SiteRoom room, User me)
    {
        var players = new JsonArray();
        foreach (var u in room.players.OrderBy(u => u != me))
        {
            var car = OwnCar(u, BuildData(u)["carId"].ToString());
            players.Add(new JsonObject { ["userId"] = u.userId, ["userName"] = u.name, ["carId"] = car["carId"].DeepClone(), ["carMaterial"] = car["carMaterial"]?.DeepClone() ?? 0, ["skillId"] = u.girlType });
        }
        return new JsonObject { ["roomId"] = room.id, ["map_id"] = room.activity["map_id"].DeepClone(), ["players"] = players };
    }

    // The player's name, phone and score for the activity's prize, given in the room of the code.
    JsonObject SiteUserInfo(JsonObject q)
    {
        var user = Player(q);
        if (user == null) return Ret(106);
        var room = SiteRoomOf(Str(q, "key"));
        if (room == null || room.activity["id"].ToString() != Str(q, "id")) return RetInfo(1205);
        user.siteInfo = new JsonObject { ["activity"] = Str(q, "id"), ["name"] = Str(q, "username"), ["tel"] = Str(q, "tel"), ["grade"] = Str(q, "grade") };
        return Ret(0);
    }
}
