// The stand-in server's garage, girls, props, shop and payments, a part of GameServer: what the client's UICarChoose,
// UIIntensify, UICarSkin, UIUserName (a car's name), UIGirlChoose, UIPropSelect/UIPropItem, UIShopItem and Purchase
// send. Prices come from the config tables (game_config_car's <attribute>_cost on the row of the level bought,
// game_config_car_skin's unlock_cost, game_config_skill's costGem, game_config_commodity_price_list) and what is paid
// goes back as "cost" (and "award"), which the client's ConsumableManager takes from its bag.
// Real money: get_pay_order (the pay server's node; the client's pay url is the gate's) makes an order that stays
// unpaid. Only MarkPaid, a call on this object (a test's), pays it: the goods then come as a "buy_car" or
// "inapp_recharge" message, as a pay server's callback would give them.
// Codes: 404 unknown car, skin, girl, prop, goods or price; 1007 a car owned already; 1201 not enough to pay;
// 1202 not owned; 1203 unlocked already; 1204 at the top level.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
    partial class User
    {
        public string carId; // the car the player races with (buildData), the first car until one is chosen
        public JsonArray props; // the props chosen for a race
        public JsonObject propLocks; // prop id -> 1 locked, 0 unlocked
        public List<int> girls;
        public int payFee;
    }

    class Order { public string id, userId, fee; public JsonObject goods; public bool paid; }

    readonly Dictionary<string, Order> mOrders = new Dictionary<string, Order>();

    static readonly string[] sCarAttributes = { "hp", "sp", "re_sp", "g", "v", "a" };

    partial void AddGarageNodes()
    {
        mNodes["car_select"] = q => WithPlayer(q, u => CarSelect(u, q));
        mNodes["car_intensify"] = q => WithPlayer(q, u => CarIntensify(u, q));
        mNodes["car_skin_unlock"] = q => WithPlayer(q, u => CarSkinUnlock(u, q));
        mNodes["car_change_material"] = q => WithPlayer(q, u => CarChangeMaterial(u, q));
        mNodes["edit_carName"] = q => WithPlayer(q, u => EditCarName(u, q));
        mNodes["girl_select"] = q => WithPlayer(q, u => GirlSelect(u, q));
        mNodes["girl_unlock"] = q => WithPlayer(q, u => GirlUnlock(u, q));
        mNodes["prop_unlock"] = q => WithPlayer(q, u => PropUnlock(u, q));
        mNodes["prop_select"] = q => WithPlayer(q, u => PropSelect(u, q));
        mNodes["buy_gold"] = q => WithPlayer(q, u => BuyGold(u, q));
        mNodes["get_pay_order"] = q => WithPlayer(q, u => PayOrder(u, q));
    }

    JsonObject WithPlayer(JsonObject q, Func<User, JsonObject> node)
    {
        var user = Player(q);
        return user == null ? Ret(106) : node(user);
    }

    // An error with its text (the client's net_<code>), for the screens that show the answer's "info".
    JsonObject Fail(int code)
    {
        var text = Rows("game_config_language").FirstOrDefault(r => (string)r["key"] == "net_" + code);
        var answer = Ret(code);
        answer["info"] = (string)text?["chinese"] ?? code.ToString();
        return answer;
    }

    JsonObject OwnedCar(User u, JsonObject q)
    {
        return u.cars.FirstOrDefault(c => c["carId"].ToString() == Str(q, "carId"))?.AsObject();
    }

    // A price such as {"gem":100} paid from the player's gem and gold: the cost to answer, or null when short.
    static JsonObject Pay(User u, string price)
    {
        var cost = JsonNode.Parse(string.IsNullOrEmpty(price) ? "{}" : price).AsObject();
        int gem = (int?)cost["gem"] ?? 0, gold = (int?)cost["gold"] ?? 0;
        if (u.gem < gem || u.gold < gold) return null;
        u.gem -= gem;
        u.gold -= gold;
        return cost;
    }

    JsonObject CarSelect(User u, JsonObject q)
    {
        if (OwnedCar(u, q) == null) return Fail(1202);
        u.carId = Str(q, "carId");
        return Ret(0);
    }

    // One attribute up by addLevel: the price is game_config_car's <attribute>_cost on the row of the level it reaches.
    JsonObject CarIntensify(User u, JsonObject q)
    {
        var car = OwnedCar(u, q);
        string attribute = Str(q, "carProp");
        if (car == null) return Fail(1202);
        if (!sCarAttributes.Contains(attribute)) return Fail(404);
        int type = CarType((int)car["carId"]);
        int.TryParse(Str(q, "addLevel"), out var add);
        if (add < 1) return Fail(404);
        int level = (int)car["carLevel"][attribute] + add;
        var row = Rows("game_config_car").FirstOrDefault(r => (int)r["type"] == type && (int)r["level"] == level);
        if (row == null) return Fail(1204);
        var cost = Pay(u, (string)row[attribute + "_cost"]);
        if (cost == null) return Fail(1201);
        car["carLevel"][attribute] = level;
        return new JsonObject { ["ret"] = 0, ["level"] = level, ["cost"] = cost };
    }

    int CarType(int carId)
    {
        return (int?)Rows("game_config_cardef").FirstOrDefault(r => (int)r["id"] == carId)?["type"] ?? 0;
    }

    JsonObject CarSkinUnlock(User u, JsonObject q)
    {
        var car = OwnedCar(u, q);
        if (car == null) return Fail(1202);
        var skin = Rows("game_config_car_skin").FirstOrDefault(r => r["carId"].ToString() == Str(q, "carId") && r["carMaterial"].ToString() == Str(q, "carMaterial"));
        if (skin == null) return Fail(404);
        var skins = car["carMaterials"].AsArray();
        if (skins.Any(m => m.ToString() == Str(q, "carMaterial"))) return Fail(1203);
        var cost = Pay(u, (string)skin["unlock_cost"]);
        if (cost == null) return Fail(1201);
        skins.Add((int)skin["carMaterial"]);
        return new JsonObject { ["ret"] = 0, ["carSkin"] = new JsonObject { ["carId"] = car["carId"].DeepClone(), ["carMaterial"] = skin["carMaterial"].DeepClone() }, ["cost"] = cost };
    }

    JsonObject CarChangeMaterial(User u, JsonObject q)
    {
        var car = OwnedCar(u, q);
        if (car == null || !car["carMaterials"].AsArray().Any(m => m.ToString() == Str(q, "carMaterial"))) return Fail(1202);
        car["carMaterial"] = int.Parse(Str(q, "carMaterial"));
        return new JsonObject { ["ret"] = 0, ["carMaterial"] = car["carMaterial"].DeepClone() };
    }

    // A car's name, by the rules of a player's name (another player's name is no matter here): free the first time,
    // then at game_config_values' editNameCost.
    JsonObject EditCarName(User u, JsonObject q)
    {
        var car = OwnedCar(u, q);
        if (car == null) return Fail(1202);
        string name = Str(q, "carName");
        var refused = CheckUserName(name);
        if (refused != null && (int)refused["ret"] != 1366) return refused;
        int count = (int?)car["nameCount"] ?? 0;
        var price = new JsonObject();
        if (count > 0)
            foreach (var item in EditNameCost())
                price[item.Key] = item.Value;
        var cost = Pay(u, price.ToJsonString());
        if (cost == null) return Ret(1201);
        car["nameCount"] = count + 1;
        car["carName"] = name;
        car["ChineseName"] = name;
        car["EnglishName"] = name;
        var answer = new JsonObject { ["ret"] = 0, ["count"] = count + 1, ["carName"] = name };
        if (cost.Count > 0) answer["cost"] = cost;
        return answer;
    }

    // The girls are game_config_skill's rows with a girl type; the player starts with girlType's.
    List<int> Girls(User u)
    {
        return u.girls ?? (u.girls = new List<int> { u.girlType });
    }

    JsonArray GirlList(User u)
    {
        var list = new JsonArray();
        foreach (int girl in Girls(u))
            list.Add(new JsonObject { ["girlType"] = girl, ["girlName"] = (string)GirlRow(girl.ToString())?["ChineseName"] });
        return list;
    }

    JsonNode GirlRow(string girlType)
    {
        return Rows("game_config_skill").FirstOrDefault(r => (int?)r["girl"] > 0 && r["girl"].ToString() == girlType);
    }

    JsonObject GirlSelect(User u, JsonObject q)
    {
        if (!Girls(u).Any(g => g.ToString() == Str(q, "girlType"))) return Fail(1202);
        u.girlType = int.Parse(Str(q, "girlType"));
        return Ret(0);
    }

    JsonObject GirlUnlock(User u, JsonObject q)
    {
        var row = GirlRow(Str(q, "girlType"));
        if (row == null) return Fail(404);
        int girl = (int)row["girl"];
        if (Girls(u).Contains(girl)) return Fail(1203);
        var cost = Pay(u, (string)row["costGem"]);
        if (cost == null) return Fail(1201);
        Girls(u).Add(girl);
        return new JsonObject { ["ret"] = 0, ["girl"] = GirlList(u).Last(g => (int)g["girlType"] == girl).DeepClone(), ["cost"] = cost };
    }

    // The props are game_config_skill's rows that are neither a girl's nor a special skill; isLock 1 ones are bought
    // (costGem), the others are the player's from the start and chosen for every race.
    IEnumerable<JsonNode> PropRows()
    {
        return Rows("game_config_skill").Where(r => ((int?)r["girl"] ?? 0) == 0 && r["特殊技能"] != null && (int)r["特殊技能"] == 0);
    }

    JsonObject PropLocks(User u)
    {
        if (u.propLocks == null)
        {
            u.propLocks = new JsonObject();
            foreach (var row in PropRows())
                u.propLocks[row["id"].ToString()] = (int?)row["isLock"] ?? 0;
        }
        return u.propLocks;
    }

    JsonArray Props(User u)
    {
        return u.props ?? (u.props = new JsonArray(PropRows().Where(r => ((int?)r["isLock"] ?? 0) <= 0).Select(r => (JsonNode)r["id"].ToString()).ToArray()));
    }

    JsonObject BuildData(User u)
    {
        return new JsonObject { ["carId"] = u.carId ?? u.cars.FirstOrDefault()?["carId"]?.ToString(), ["props"] = Props(u).DeepClone() };
    }

    JsonObject PropUnlock(User u, JsonObject q)
    {
        string id = Str(q, "propId");
        var row = PropRows().FirstOrDefault(r => r["id"].ToString() == id);
        if (row == null) return Fail(404);
        if ((int)PropLocks(u)[id] == 0) return Fail(1203);
        var cost = Pay(u, (string)row["costGem"]);
        if (cost == null) return Fail(1201);
        PropLocks(u)[id] = 0;
        return new JsonObject { ["ret"] = 0, ["propId"] = id, ["cost"] = cost };
    }

    // The race's props: unlocked ones, at most 6 (the client's PropManager.propMaxCount).
    JsonObject PropSelect(User u, JsonObject q)
    {
        var ids = (q["props"] as JsonArray ?? new JsonArray()).Select(p => p.ToString()).ToList();
        if (ids.Count > 6 || ids.Distinct().Count() != ids.Count) return Fail(404);
        if (ids.Any(id => PropLocks(u)[id] == null)) return Fail(404);
        if (ids.Any(id => (int)PropLocks(u)[id] != 0)) return Fail(1202);
        u.props = new JsonArray(ids.Select(id => (JsonNode)id).ToArray());
        return new JsonObject { ["ret"] = 0, ["props"] = u.props.DeepClone() };
    }

    JsonNode Goods(string id, string type)
    {
        return Rows("game_config_commodity_price_list").FirstOrDefault(r => r["id"].ToString() == id && (string)r["type"] == type && (int?)r["is_true"] == 1);
    }

    // Gold bought with gems: the commodity's cost paid, its award given.
    JsonObject BuyGold(User u, JsonObject q)
    {
        var goods = Goods(Str(q, "id"), "gold");
        if (goods == null) return Ret(404);
        var cost = Pay(u, (string)goods["cost"]);
        if (cost == null) return Ret(1201);
        var award = JsonNode.Parse((string)goods["award"]).AsObject();
        u.gold += (int?)award["gold"] ?? 0;
        u.gem += (int?)award["gem"] ?? 0;
        return new JsonObject { ["ret"] = 0, ["cost"] = cost, ["award"] = award };
    }

    // The pay server: an order for goods bought with money (gems or a car), named by the pay callback url's cid, at
    // the goods' price; it stays unpaid. The answer is what the SDKs are handed: AliPay's message and sign, WXPay's gen.
    JsonObject PayOrder(User u, JsonObject q)
    {
        if (!Uri.TryCreate(Str(q, "cburl"), UriKind.Absolute, out var callback)) return Ret(404);
        var query = System.Web.HttpUtility.ParseQueryString(callback.Query);
        var goods = Goods(query["cid"] ?? "", "gem") ?? Goods(query["cid"] ?? "", "car");
        if (goods == null) return Ret(404);
        var price = JsonNode.Parse((string)goods["cost"]);
        if (price["rmb"]?.ToString() != Str(q, "fee")) return Ret(404);
        var award = JsonNode.Parse((string)goods["award"]);
        if (award["car"] != null && u.cars.Any(c => c["carId"].ToString() == award["car"].ToString())) return Ret(1007);
        var order = new Order { id = "pay" + mNextId++, userId = u.userId, fee = Str(q, "fee"), goods = goods.DeepClone().AsObject() };
        mOrders[order.id] = order;
        string message = "out_trade_no=" + order.id + "&subject=" + Str(q, "subject") + "&total_fee=" + order.fee + "&channel=" + Str(q, "channel");
        string sign = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(message))).ToLowerInvariant();
        var gen = new JsonObject { ["orderId"] = order.id, ["fee"] = order.fee, ["body"] = Str(q, "body") };
        return new JsonObject { ["ret"] = 0, ["id"] = order.id, ["message"] = message, ["sign"] = sign, ["gen"] = gen.ToJsonString() };
    }

    // Marks an order paid, as the payment's own callback would (nothing but a test calls this): the player gets the
    // gems or the car, told by an "inapp_recharge" or "buy_car" message. False for an unknown or paid order.
    public bool MarkPaid(string orderId)
    {
        lock (mLock)
        {
            if (orderId == null || !mOrders.TryGetValue(orderId, out var order) || order.paid) return false;
            order.paid = true;
            var user = mUsers.Values.First(u => u.userId == order.userId);
            user.payFee += int.Parse(order.fee);
            var award = JsonNode.Parse((string)order.goods["award"]).AsObject();
            if (award["car"] != null)
            {
                var car = NewCar((int)award["car"]);
                user.cars.Add(car);
                Queue(user, "buy_car", new JsonObject { ["award"] = new JsonObject { ["car"] = car.DeepClone() } });
            }
            else
            {
                user.gem += (int)award["gem"];
                Queue(user, "inapp_recharge", new JsonObject { ["gem"] = user.gem, ["award"] = award });
            }
            return true;
        }
    }
}
