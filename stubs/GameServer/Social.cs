// The stand-in server's social nodes, a part of GameServer: the operator's mails kept per player, the glory
// ranking, the latest activity and the friends (requests, answers, details, delete, blacklist).
// Codes: 1101 already friends, 1102 no such friend or request, 1104 request already sent, 1105 oneself,
// 1106 friend list full, 1401 no such mail, 1402 nothing to collect, 1403 mail expired.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
    const int FriendMax = 50, RankListSize = 100;

    partial class User
    {
        // The mails by id (userState 0 unread, 1 opened with its attachment not collected, 2 read, 3 expired) and
        // the operator's mails given so far, so that a deleted one is not given again.
        public SortedDictionary<int, JsonObject> mails = new SortedDictionary<int, JsonObject>();
        public HashSet<int> givenMails = new HashSet<int>();
        public List<string> friends = new List<string>(), applicants = new List<string>();
        public HashSet<string> newFriends = new HashSet<string>(), blacks = new HashSet<string>();
        public DateTime seen; // the last request the player sent
    }

    partial void AddSocialNodes()
    {
        mNodes["get_mail_list"] = q => Mine(q, u =>
        {
            var mails = new JsonObject();
            foreach (var mail in u.mails.Values)
                mails[mail["id"].ToString()] = Expire(mail).DeepClone();
            return new JsonObject { ["ret"] = 0, ["mails"] = mails };
        });
        mNodes["mail_open"] = q => Mail(q, (u, mail) =>
        {
            if ((int)Expire(mail)["userState"] == 0)
                mail["userState"] = Attachments(mail).Count > 0 ? 1 : 2;
            return Ret(0);
        });
        mNodes["mail_award"] = q => Mail(q, (u, mail) =>
        {
            int state = (int)Expire(mail)["userState"];
            if (state == 3) return Ret(1403);
            if (state == 2 || Attachments(mail).Count == 0) return Ret(1402);
            return new JsonObject { ["ret"] = 0, ["award"] = Collect(u, mail) };
        });
        mNodes["del_mail"] = q => Mail(q, (u, mail) =>
        {
            u.mails.Remove((int)mail["id"]);
            return Ret(0);
        });
        mNodes["mail_all_awards"] = q => Mine(q, u =>
        {
            var award = new JsonObject();
            foreach (var mail in u.mails.Values.Where(m => (int)Expire(m)["userState"] < 2 && Attachments(m).Count > 0))
                foreach (var item in Collect(u, mail))
                    award[item.Key] = ((int?)award[item.Key] ?? 0) + (int)item.Value;
            return new JsonObject { ["ret"] = 0, ["award"] = award };
        });

        mNodes["get_rank"] = q => Mine(q, u =>
        {
            var ranked = Ranked();
            var rank = new JsonArray();
            foreach (var other in ranked.Take(RankListSize))
                rank.Add(RankRow(other, ranked));
            return new JsonObject { ["ret"] = 0, ["self"] = RankRow(u, ranked), ["rank"] = rank };
        });
        // The newest of the activities that Activity_WebList gives the client; -1 when there is none.
        mNodes["Activity_get_last"] = q => Mine(q, u =>
        {
            var last = (Handle("Activity_WebList", q, "")["data"] as JsonArray)?.LastOrDefault();
            return new JsonObject { ["ret"] = 0, ["actId"] = int.TryParse(last?["id"]?.ToString(), out var id) ? id : -1, ["actName"] = last?["name"]?.ToString() ?? "" };
        });

        mNodes["get_friends"] = q => Mine(q, u =>
        {
            var ranked = Ranked();
            var friends = new JsonArray();
            foreach (var friend in u.friends.Select(ById))
            {
                var car = friend.cars.FirstOrDefault();
                friends.Add(new JsonObject
                {
                    ["userId"] = friend.userId, ["userName"] = friend.name, ["state"] = FriendState(friend), ["glory"] = friend.glory,
                    ["rank"] = (ranked.IndexOf(friend) + 1).ToString(), ["carId"] = car?["carId"]?.DeepClone(),
                    ["carMaterial"] = car?["carMaterial"]?.DeepClone(), ["carLevel"] = car?["carLevel"]?.DeepClone(),
                    ["carName"] = car?["ChineseName"]?.DeepClone(), ["girlType"] = friend.girlType,
                    ["isBlack"] = u.blacks.Contains(friend.userId) ? 1 : 0, ["isNew"] = u.newFriends.Remove(friend.userId) ? 1 : 0,
                });
            }
            return new JsonObject { ["ret"] = 0, ["friends"] = friends };
        });
        mNodes["select_friends"] = q => Mine(q, u =>
        {
            string name = Str(q, "userName");
            var found = new JsonArray();
            foreach (var other in mUsers.Values.Where(o => o != u && name.Length > 0 && o.name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0))
                found.Add(new JsonObject { ["userId"] = other.userId, ["userName"] = other.name, ["isFriend"] = u.friends.Contains(other.userId) ? 1 : 0 });
            return new JsonObject { ["ret"] = 0, ["friends"] = found };
        });
        // A friend request: kept in the other player's applications and told to them (the popup and the lobby's mark).
        mNodes["invite_friend"] = q => Mine(q, u =>
        {
            var other = ById(Str(q, "friendId"));
            if (other == null) return Ret(1102);
            if (other == u) return Ret(1105);
            if (u.friends.Contains(other.userId)) return Ret(1101);
            if (other.applicants.Contains(u.userId)) return Ret(1104);
            if (u.friends.Count >= FriendMax) return Ret(1106);
            other.applicants.Add(u.userId);
            Queue(other, "friend_msg", new JsonObject { ["playerName"] = u.name, ["playerId"] = u.userId });
            Queue(other, "friend_be_invited", new JsonObject());
            return Ret(0);
        });
        mNodes["check_be_invited"] = q => Mine(q, u => Ret(u.applicants.Count > 0 ? 0 : 1102));
        mNodes["get_application_list"] = q => Mine(q, u =>
        {
            var list = new JsonArray();
            foreach (var other in u.applicants.Select(ById))
                list.Add(new JsonObject { ["userId"] = other.userId, ["userName"] = other.name });
            return new JsonObject { ["ret"] = 0, ["invitedList"] = list };
        });
        mNodes["add_friend"] = q => Mine(q, u => Accept(u, Str(q, "friendId")));
        mNodes["refuse_friend"] = q => Mine(q, u => Ret(u.applicants.Remove(Str(q, "friendId")) ? 0 : 1102));
        mNodes["add_all_friend"] = q => Mine(q, u =>
        {
            foreach (var id in u.applicants.ToList())
                if (Accept(u, id)["ret"].GetValue<int>() == 1106)
                    return Ret(1106);
            return Ret(0);
        });
        mNodes["refuse_all_friend"] = q => Mine(q, u =>
        {
            u.applicants.Clear();
            return Ret(0);
        });
        mNodes["delete_friend"] = q => Mine(q, u =>
        {
            var other = ById(Str(q, "friendId"));
            if (other == null || !u.friends.Remove(other.userId)) return Ret(1102);
            other.friends.Remove(u.userId);
            u.blacks.Remove(other.userId);
            other.blacks.Remove(u.userId);
            return Ret(0);
        });
        mNodes["add_black"] = q => Mine(q, u =>
        {
            string id = Str(q, "friendId");
            if (!u.friends.Contains(id)) return Ret(1102);
            u.blacks.Add(id);
            return Ret(0);
        });
    }

    // The node's answer for the logged-in sender, or 106.
    JsonObject Mine(JsonObject q, Func<User, JsonObject> answer)
    {
        var user = Player(q);
        return user == null ? Ret(106) : answer(user);
    }

    JsonObject Mail(JsonObject q, Func<User, JsonObject, JsonObject> answer)
    {
        return Mine(q, u => int.TryParse(Str(q, "mailId"), out var id) && u.mails.TryGetValue(id, out var mail) ? answer(u, mail) : Ret(1401));
    }

    // Gives the player the operator's mails not given yet; 1 if a mail is unread or its attachment not collected.
    int GiveMails(User u)
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        foreach (var given in mData["mails"]?.AsArray() ?? new JsonArray())
        {
            int id = (int)given["id"];
            if (!u.givenMails.Add(id)) continue;
            u.mails[id] = new JsonObject
            {
                ["id"] = id, ["userState"] = 0, ["sender"] = (string)given["sender"], ["title"] = (string)given["title"],
                ["content"] = (string)given["content"], ["opTime"] = now, ["overTime"] = (long?)given["overTime"] ?? 0,
                ["attachments"] = (given["attachments"] ?? new JsonObject()).ToJsonString(),
            };
        }
        return u.mails.Values.Any(m => (int)Expire(m)["userState"] < 2) ? 1 : 0;
    }

    // A mail past its overTime (seconds; 0 is forever) that was not read is expired.
    static JsonObject Expire(JsonObject mail)
    {
        long over = (long)mail["overTime"];
        if ((int)mail["userState"] < 2 && over != 0 && over < DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            mail["userState"] = 3;
        return mail;
    }

    // The attachments as the client reads them: a JSON object written as a string.
    static JsonObject Attachments(JsonObject mail)
    {
        return JsonNode.Parse((string)mail["attachments"]).AsObject();
    }

    // Credits the mail's attachments to the player and marks it read; what was given.
    JsonObject Collect(User u, JsonObject mail)
    {
        var award = Attachments(mail);
        foreach (var item in award)
        {
            int n = (int)item.Value;
            if (item.Key == "gold") u.gold += n;
            else if (item.Key == "gem") u.gem += n;
            else if (item.Key == "nameCard") u.nameCard += n;
            else if (item.Key == "glory") u.glory += n;
        }
        mail["userState"] = 2;
        return award;
    }

    // The players by glory, the most first (then those with more races, then the earlier player).
    List<User> Ranked()
    {
        return mUsers.Values.OrderByDescending(u => u.glory).ThenByDescending(u => u.matchCount).ThenBy(u => long.Parse(u.userId)).ToList();
    }

    JsonObject RankRow(User u, List<User> ranked)
    {
        var car = u.cars.FirstOrDefault();
        return new JsonObject
        {
            ["rank"] = ranked.IndexOf(u) + 1, ["userName"] = u.name, ["glory"] = u.glory, ["matchCount"] = u.matchCount,
            ["carId"] = car?["carId"]?.DeepClone(), ["carMaterial"] = car?["carMaterial"]?.DeepClone(),
        };
    }

    User ById(string userId)
    {
        return mUsers.Values.FirstOrDefault(u => u.userId == userId);
    }

    // A friend's row state: 0 offline (not heard from for ten minutes: the client does not say when it quits), else
    // the play state the other nodes keep (2, 10, 11 in a team, 3 and more matching or racing), at least 1 (free).
    static int FriendState(User u)
    {
        return DateTime.UtcNow - u.seen > TimeSpan.FromMinutes(10) ? 0 : Math.Max(1, u.state);
    }

    // Accepts the request of the player with that id: both are friends (new to each other) and the asker is told.
    JsonObject Accept(User u, string id)
    {
        var other = ById(id);
        if (other == null || !u.applicants.Remove(id)) return Ret(1102);
        if (u.friends.Contains(id)) return Ret(1101);
        if (u.friends.Count >= FriendMax || other.friends.Count >= FriendMax)
        {
            u.applicants.Add(id);
            return Ret(1106);
        }
        other.applicants.Remove(u.userId);
        u.friends.Add(id);
        other.friends.Add(u.userId);
        u.newFriends.Add(id);
        other.newFriends.Add(u.userId);
        Queue(other, "friend_add_success", new JsonObject { ["playerName"] = u.name });
        return Ret(0);
    }
}
