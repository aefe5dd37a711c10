// The stand-in server's teams for the 2v2 race, a part of GameServer: a leader makes a team for a map (group_build)
// and invites a friend (group_mate_invite: an invite_msg message, valid for game_config_values' groupInvitationTime
// seconds), who joins by the leader's id (group_enter). group_poll answers the team: leaderId, mapId, its players
// (userState: the player's state) and their ready states (playerState, set by group_ready). The leader may put the
// teammate out (group_kick: the teammate's next poll says 1205 with the team left); a player who leaves (group_cancle)
// leaves the other alone with the leader's id. The leader starts (group_match): the team waits (state 3) as solo
// players do (ServerData match.seconds); two teams waiting for one map race each other, a team alone races robots,
// robots filling the teams to two (OpenRace with a team id a player, the team's id). The result is a solo one with each
// player's groupId in gloryResult.
// States: 2 in a team, 3 the team waits for its race, 4 racing. Codes: 1205 no such team (or not its leader, or not
// invited), 1221 the team is full or waiting, 1102 not a friend.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
    partial class User
    {
        public Group group, kickedFrom;
    }

    sealed class Group
    {
        public int id, map;
        public string leaderId;
        public long since; // when it began to wait for its race; 0 before
        public readonly List<User> players = new List<User>();
        public readonly HashSet<User> ready = new HashSet<User>(), invited = new HashSet<User>();
    }

    const int sTeamSize = 2, sTeamType = 2; // the client's GameType.pvp_2v2
    readonly List<Group> mGroups = new List<Group>();

    void AddTeamNodes()
    {
        mNodes["group_build"] = q => WithPlayer(q, u =>
        {
            LeaveGroup(u);
            var group = new Group { id = mNextId++, map = int.TryParse(Str(q, "map"), out var map) ? map : 0, leaderId = u.userId };
            mGroups.Add(group);
            JoinGroup(u, group);
            return Ret(0);
        });
        mNodes["group_poll"] = q => WithPlayer(q, u =>
        {
            var group = u.group ?? u.kickedFrom;
            var answer = new JsonObject { ["ret"] = u.group != null ? 0 : 1205 };
            answer["group"] = group != null ? GroupState(group) : new JsonObject { ["leaderId"] = u.userId, ["players"] = new JsonArray() };
            return answer;
        });
        mNodes["group_ready"] = q => WithPlayer(q, u =>
        {
            if (u.group == null) return Ret(1205);
            if (Str(q, "isReady") == "1") u.group.ready.Add(u); else u.group.ready.Remove(u);
            return Ret(0);
        });
        mNodes["group_kick"] = q => WithPlayer(q, u =>
        {
            var kicked = u.group?.players.FirstOrDefault(p => p != u && p.userId == Str(q, "kickId"));
            if (kicked == null || u.group.leaderId != u.userId) return Ret(1205);
            var group = u.group;
            LeaveGroup(kicked);
            kicked.kickedFrom = group;
            return Ret(0);
        });
        mNodes["group_cancle"] = q => WithPlayer(q, u =>
        {
            if (u.group == null) return Ret(1205);
            LeaveGroup(u);
            return Ret(0);
        });
        mNodes["group_mate_invite"] = q => WithPlayer(q, u =>
        {
            var group = u.group;
            string friendId = q["friend"]?["userId"]?.ToString() ?? "";
            if (group == null || group.leaderId != u.userId) return Ret(1205);
            if (group.players.Count >= sTeamSize || group.since > 0) return Ret(1221);
            if (!u.friends.Contains(friendId)) return Ret(1102);
            var friend = ById(friendId);
            group.invited.Add(friend);
            Queue(friend, "invite_msg", new JsonObject { ["player"] = new JsonObject { ["userName"] = u.name, ["userId"] = u.userId },
                ["timeValidity"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + Value("groupInvitationTime") });
            return Ret(0);
        });
        mNodes["group_enter"] = q => WithPlayer(q, u =>
        {
            var group = mGroups.FirstOrDefault(g => g.leaderId == Str(q, "groupId") && g.players.Any(p => p.userId == g.leaderId));
            if (group == null || !group.invited.Contains(u)) return Ret(1205);
            if (group.players.Count >= sTeamSize || group.since > 0) return Ret(1221);
            LeaveGroup(u);
            group.invited.Remove(u);
            JoinGroup(u, group);
            var answer = GroupState(group);
            answer["ret"] = 0;
            return answer;
        });
        mNodes["group_match"] = q => WithPlayer(q, u =>
        {
            var group = u.group;
            if (group == null || group.leaderId != u.userId) return Ret(1205);
            if (int.TryParse(Str(q, "map"), out var map)) group.map = map;
            group.since = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            foreach (var p in group.players)
                p.state = 3;
            MatchGroups();
            return Ret(0);
        });
    }

    void JoinGroup(User u, Group group)
    {
        group.players.Add(u);
        u.group = group;
        u.kickedFrom = null;
        u.state = 2;
    }

    // The player leaves their team (which ends with its last player).
    void LeaveGroup(User u)
    {
        var group = u.group;
        if (group == null) return;
        group.players.Remove(u);
        group.ready.Remove(u);
        u.group = null;
        u.state = 0;
        if (group.players.Count == 0) mGroups.Remove(group);
    }

    // The team as group_poll and group_enter answer it.
    JsonObject GroupState(Group group)
    {
        var players = new JsonArray();
        var states = new JsonObject();
        foreach (var p in group.players)
        {
            var entry = RaceEntry(p, group.id);
            entry["userState"] = p.state;
            players.Add(entry);
            states[p.userId] = new JsonObject { ["state"] = group.ready.Contains(p) ? 1 : 0 };
        }
        return new JsonObject { ["leaderId"] = group.leaderId, ["mapId"] = group.map, ["players"] = players, ["playerState"] = states };
    }

    // Puts the waiting teams of each map in races: two teams together, or one alone once it has waited match.seconds.
    void MatchGroups()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        foreach (var map in mGroups.Where(g => g.since > 0).GroupBy(g => g.map).ToList())
        {
            var waiting = map.OrderBy(g => g.since).ToList();
            while (waiting.Count >= 2 || waiting.Count > 0 && now - waiting[0].since >= (int)mData["match"]["seconds"] * 1000)
            {
                var groups = waiting.Take(2).ToList();
                waiting.RemoveRange(0, groups.Count);
                var users = groups.SelectMany(g => g.players).ToList();
                var teams = groups.SelectMany(g => g.players.Select(p => g.id)).ToList();
                foreach (var group in groups)
                {
                    mGroups.Remove(group);
                    foreach (var p in group.players)
                        p.group = null;
                }
                OpenRace(map.Key, users, 2 * sTeamSize, sTeamType, new JsonObject { ["ruleType"] = 1 }, TeamResult, teams: teams);
            }
        }
    }

    // A team race's result: the solo one, with each player's groupId in gloryResult.
    JsonObject TeamResult(Race race, JsonArray ranks)
    {
        var result = SoloResult(race, ranks);
        var gloryResult = result["gloryResult"].AsObject();
        foreach (var p in race.players)
        {
            string id = Str(p.AsObject(), "userId");
            if (gloryResult[id] == null) gloryResult[id] = new JsonObject();
            gloryResult[id]["groupId"] = p["groupId"].DeepClone();
        }
        return result;
    }
}
