// The stand-in server's battle invitations, a part of GameServer: a battle_request message {gameType, map,
// timeValidity (unix s)}, which the client's MsgPVPManager shows (UIPVPInviteHint) and, when accepted, opens the
// screens that game_config_game_direct names for its game type. Its cause is the tournament's race hours: a player
// who logs in while the current stage (Stage()) has its race hours open (ServerData tournament.gameTime "h1,h2;...")
// and who has races left is invited once in those hours to a tournament race (GameType.pvp_semifinals), valid until
// the hours end.
using System;
using System.Linq;
using System.Text.Json.Nodes;

public sealed partial class GameServer
{
    partial class User
    {
        public string invitedHours = ""; // the stage and race hours the player was last invited to
    }

    const int sTournamentType = 3; // the client's GameType.pvp_semifinals

    void InviteToTournament(User u)
    {
        var stage = Stage();
        if (stage == null || Now() >= stage.over || SurplusMatches(u) <= 0) return;
        var now = DateTime.Now;
        foreach (var hours in ((string)Tournament()["gameTime"] ?? "").Split(';').Where(h => h.Contains(',')).Select(h => h.Split(',').Select(int.Parse).ToArray()))
        {
            if (now.Hour < hours[0] || now.Hour >= hours[1]) continue;
            string invited = stage.code + "@" + now.Date.AddHours(hours[0]).ToString("s");
            if (u.invitedHours == invited) return;
            u.invitedHours = invited;
            Queue(u, "battle_request", new JsonObject { ["gameType"] = sTournamentType, ["map"] = 0,
                ["timeValidity"] = new DateTimeOffset(now.Date.AddHours(hours[1])).ToUnixTimeSeconds() });
            return;
        }
    }
}
