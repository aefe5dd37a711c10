/*
 * Drives whole games through their console commands (click, drag, key, type, wait, show) and reads
 * back the screen dump, where a label appears as its path, two spaces, Text and its quoted string.
 * The two-player tests give the second game a fresh data path and advance both games alternately
 * through RunBoth, so neither stalls while the other is being waited on. Car and the member reads
 * reach into the running game by reflection. The last tests skip the game client and speak to the
 * battle server itself through Player, a TCP client that sends and reads one JSON object per line,
 * against a room that OpenRoom opens with two real players and a robot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

// Online races as players run them from the launcher's console (matching, the battle server, results), and the
// battle server's turn rules that the race rests on. The race keeps the wall clock: its games run with
// captureFramerate 0.
public class OnlineTests : GameTests
{
    /// <summary>
    /// Walks from the lobby into the solo race queue: competition, single race, a map item's select
    /// button, then the build screen's OK; Tap makes each step wait for its screen to appear.
    /// </summary>
    static void ToSoloMatch(GameHost game)
    {
        Tap(game, "UIMain/Button_Game_Team");
        Tap(game, "UICompetition/Button_Game_Single");
        Tap(game, "UIMapChoose/scroll/MapList/mapItem(Clone)/ButtonSelect");
        Tap(game, "UIBuildChoose/Button_Ok");
    }

    // A new player in the lobby who starts a solo online race, the race's clock being the wall clock.
    static void NewPlayerMatches(GameHost game, string accountName)
    {
        ToLobby(game, accountName);
        // Set after the lobby and before the queue, so the match and the race that follow run on
        // it while the login and menus before it do not.
        game.captureFramerate = 0;
        ToSoloMatch(game);
    }

    // Runs both games by turns until `done` holds, for at most so many seconds.
    static void RunBoth(GameHost a, GameHost b, Func<bool> done, double seconds)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // The condition is checked before every pass, so a condition that already holds costs no
        // waiting. When the time runs out the method just returns, and the caller's next assert is
        // what fails.
        while (!done() && clock.Elapsed.TotalSeconds < seconds)
        {
            a.Run("wait 0.05");
            b.Run("wait 0.05");
        }
    }

    // Where a game's race has a player's car.
    static (float x, float y) Car(GameHost game, string userId)
    {
        // The car list is reached through a chain of calls on the game's PVP manager. Each car's
        // player id, its position property and that position's x and y fields are found by name,
        // so a renamed member fails at run time, not at build time.
        foreach (var car in (IEnumerable)game.Eval("PVPMgrProvider", "Get", "GetMgr", "GetFrameHandler", "GetCarInfos"))
            if ((string)car.GetType().GetMethod("GetPlayerId").Invoke(car, null) == userId)
            {
                object position = car.GetType().GetProperty("position").GetValue(car);
                return ((float)position.GetType().GetField("x").GetValue(position), (float)position.GetType().GetField("y").GetValue(position));
            }
        // Thrown rather than returning a default, so a car that is missing isn't mistaken for one
        // standing at the origin.
        throw new KeyNotFoundException(userId);
    }

    static string Text(string screen, string path)
    {
        // The path is escaped so that its slashes, spaces and parentheses, as in "award/num (2)",
        // match literally. For a dump line `UIRoot/UIOverInfo/rank/value  Text "2"` this returns
        // "2"; a path that isn't shown gives the failed match's empty group, an empty string.
        return Regex.Match(screen, Regex.Escape(path) + "  Text \"([^\"]*)\"").Groups[1].Value;
    }

    [Fact]
    public void TwoPlayersAndRobotsRaceEachOtherToTheResultAndGetTheirGlory()
    {
        using (var a = Start())
        using (var b = Start(GameHost.NewDataPath()))
        {
            ToLobby(a, "racer21");
            ToLobby(b, "racer22");
            // The user ids are read before matching, because B's waiting screen and the ranking
            // lists name each player as "player" followed by the id.
            string idA = (string)a.Eval("GameData", "GetInstance", "userId"), idB = (string)b.Eval("GameData", "GetInstance", "userId");
            // Gold before the race, keyed by game, so each player's award can be checked later as
            // the old gold plus the amount the award screen shows.
            var gold = new Dictionary<GameHost, int> { [a] = (int)a.Eval("GameData", "GetInstance", "gold"), [b] = (int)b.Eval("GameData", "GetInstance", "gold") };
            a.captureFramerate = b.captureFramerate = 0;
            ToSoloMatch(a);
            ToSoloMatch(b);
            Assert.Contains("UIRoot/UISoloBuilding/info/self/name  Text \"player" + idB + "\"", b.WaitFor("UISoloBuilding/info/self/name", 5));
            // Once matched, B's waiting screen has A, the first rival, in the slot after its own.
            Func<object> rival = () =>
            {
                // This stays null until the waiting screen and its item list exist, and slot 1 has
                // no Json before a rival is matched, so RunBoth keeps waiting.
                var items = (IList)b.Member("UIRoot/UISoloBuilding", "UISoloBuilding", "items");
                return items?[1].GetType().GetProperty("Json").GetValue(items[1]);
            };
            RunBoth(a, b, () => rival() != null, 30);
            Assert.Contains("\"" + idA + "\"", rival().ToString());
            // Steering starts only when both games show the in-race rank and A's car is past y 300
            // in B's race, so the race is under way on both sides before the key goes down.
            RunBoth(a, b, () => a.Run("show").Contains("UIInGame/Rank") && b.Run("show").Contains("UIInGame/Rank"), 40);
            RunBoth(a, b, () => Car(b, idA).y > 300, 20);

            // A steers; B's race moves A's car aside, and A's race moves B's car on.
            var seenA = Car(b, idA);
            var seenB = Car(a, idB);
            // Right is held until B sees A's car more than 30 units to the right of where it was;
            // key center then releases the steer before the check.
            a.Run("key right");
            RunBoth(a, b, () => Car(b, idA).x > seenA.x + 30, 10);
            a.Run("key center");
            // The failure message prints all four positions, so a failing run shows which side
            // didn't move.
            Assert.True(Car(b, idA).x > seenA.x + 30 && Car(a, idB).y > seenB.y, seenA + " " + Car(b, idA) + " " + seenB + " " + Car(a, idB));

            RunBoth(a, b, () => a.Run("show").Contains("UIOverInfo/rank") && b.Run("show").Contains("UIOverInfo/rank"), 60);
            int rankA = int.Parse(Text(a.Run("show"), "UIRoot/UIOverInfo/rank/value")), rankB = int.Parse(Text(b.Run("show"), "UIRoot/UIOverInfo/rank/value"));
            // Different places are required, which also keeps the two glory values below from
            // matching by accident.
            Assert.NotEqual(rankA, rankB);
            var rankings = new List<string>();
            foreach (var (game, rank) in new[] { (a, rankA), (b, rankB) })
            {
                game.Run("click UIRoot/UIOverInfo/Button_Ok");
                string screen = game.Run("show");
                Assert.Equal("第" + rank + "名", Text(screen, "UIRoot/UISoloOverRank/ranking/rankingword"));
                rankings.Add(string.Join(",", Enumerable.Range(1, 4).Select(i => Text(screen, "UIRoot/UISoloOverRank/ranks/item" + i + "/name"))));
                game.Run("click UIRoot/UISoloOverRank/Button_Ok");
                // Glory by place, taken from this array with rank - 1. Place 1 gives 20, place 3
                // gives 5 and place 4 gives 0; a rank outside 1 to 4 throws here.
                int glory = new[] { 20, 10, 5, 0 }[rank - 1];
                screen = game.Run("show");
                Assert.Contains("UIRoot/UIOverAward/award/num (2)  Text \"" + glory + "\"", screen);
                // The gold label reads like "+150", so the sign is trimmed before parsing. The
                // same amount must then show on the next label as won/5000.
                int won = int.Parse(Text(screen, "UIRoot/UIOverAward/gold/num").TrimStart('+'));
                Assert.Equal(won + "/5000", Text(screen, "UIRoot/UIOverAward/ui (2)/num"));
                // The award has already reached the account's gold by the time this screen is
                // shown, since it is compared right away with no wait.
                Assert.Equal(gold[game] + won, (int)game.Eval("GameData", "GetInstance", "gold"));
                game.Run("click UIRoot/UIOverAward/Button_Ok");
                Assert.Contains("UIRoot/UIMain/pvpinfo/gloryNum  Text \"" + glory + "\"", game.Run("show"));
            }
            // Both games must list the same four names in the same order, and that list must
            // include both players; the other names aren't checked.
            Assert.Equal(rankings[0], rankings[1]);
            Assert.Contains("player" + idA, rankings[0]);
            Assert.Contains("player" + idB, rankings[0]);
        }
    }

    [Fact]
    public void PlayerWhoQuitsDuringARaceIsTakenBackToItAtLogin()
    {
        using (var game = Start())
        {
            NewPlayerMatches(game, "racer23");
            // The first game reaches the race's rank display and is then disposed in the middle of
            // the race.
            Assert.Contains("UIRoot/UIInGame/Rank/rankText", game.WaitFor("UIRoot/UIInGame/Rank/rankText", 40));
        }
        using (var game = Start())
        {
            // Set before Login, because this player goes back into the race straight after logging
            // in, with no menus in between.
            game.captureFramerate = 0;
            Login(game);
            // No lobby or match steps are run here, so reaching the race and then a result place
            // from 1 to 4 shows the player was sent back to the race at login.
            Assert.Contains("UIRoot/UIInGame/Rank/rankText", game.WaitFor("UIRoot/UIInGame/Rank/rankText", 30));
            Assert.Matches("UIRoot/UIOverInfo/rank/value  Text \"[1-4]\"", game.WaitFor("UIRoot/UIOverInfo/rank/value", 60));
        }
    }

    [Fact]
    public void CancellingTheMatchLeavesTheQueue()
    {
        using (var game = Start())
        {
            NewPlayerMatches(game, "racer24");
            // The player cancels after 2.5 s in the queue. The 10 s that follow must pass with no
            // race starting, and choosing the map and build again must reopen the waiting screen.
            game.Run("wait 2.5");
            game.Run("click UIRoot/UISoloBuilding/Button_OffBuild");
            Assert.DoesNotContain("UISoloBuilding", game.WaitForGone("UISoloBuilding", 5));
            game.Run("wait 10");
            Assert.DoesNotContain("UIInGame", game.Run("show"));
            game.Run("click UIRoot/UIMapChoose/scroll/MapList/mapItem(Clone)/ButtonSelect");
            game.Run("click UIRoot/UIBuildChoose/Button_Ok");
            Assert.Contains("UIRoot/UISoloBuilding/Button_OffBuild", game.WaitFor("UIRoot/UISoloBuilding/Button_OffBuild", 5));
        }
    }

    // From the lobby to the face-to-face screen, with the race's clock the wall clock.
    static void ToFaceToFace(GameHost game)
    {
        game.captureFramerate = 0;
        Tap(game, "UIMain/Button_Game_Team");
        Tap(game, "UICompetition/Button_Game_FacToFace");
        // Waiting for the search button, which is shown last, lets callers click the room buttons
        // at once.
        game.WaitFor("UIFTFRoom/SearchRoom/Button");
    }

    // Two new players: A makes a room (buying the ticket first); B, finding it by the id on A's screen, buys a ticket
    // and joins it.
    static void MakeAndJoinARoom(GameHost a, GameHost b, string accountA, string accountB)
    {
        ToLobby(a, accountA);
        ToLobby(b, accountB);
        ToFaceToFace(a);
        // Creating opens the ticket screen without the join field, which tells creating apart from
        // joining; buying the ticket then makes the room.
        a.Run("click UIRoot/UIFTFRoom/CreatRoom/Button");
        Assert.DoesNotContain("UIFTFTicket/join", a.Run("show"));
        a.Run("click UIRoot/UIFTFTicket/Button_Buy");
        string id = "";
        // Polls up to 50 times, with 0.1 s between tries, for the room id on A's screen. If it
        // never shows, id stays empty and B's join and the assert below fail.
        for (int i = 0; i < 50 && id.Length == 0; i++, a.Run("wait 0.1"))
            id = Regex.Match(a.Run("show"), "RoomID/num  Text \"(\\d+)\"").Groups[1].Value;
        ToFaceToFace(b);
        b.Run("click UIRoot/UIFTFRoom/SearchRoom/Button");
        b.Run("type UIRoot/UIFTFTicket/join/input_num " + id);
        b.Run("click UIRoot/UIFTFTicket/Button_Buy");
        // B must land on the scan screen showing the same room id, which proves it joined A's room
        // and not some other.
        Assert.Contains("UIRoot/UIFTFscan/RoomID/num  Text \"" + id + "\"", b.WaitFor("UIFTFscan/Others/player3/name", 5));
    }

    [Fact]
    public void AFaceToFaceRoomIsJoinedByItsIdAndRacedToItsRanks()
    {
        using (var a = Start())
        using (var b = Start(GameHost.NewDataPath()))
        {
            MakeAndJoinARoom(a, b, "racer25", "racer26");
            string nameA = (string)a.Eval("GameData", "GetInstance", "userName"), nameB = (string)b.Eval("GameData", "GetInstance", "userName");
            // A must see B in its player3 slot before either of them readies.
            Assert.Contains("UIRoot/UIFTFscan/Others/player3/name  Text \"" + nameB + "\"", a.WaitFor("UIFTFscan/Others/player3/name", 5));
            a.Run("click UIRoot/UIFTFscan/Button_Ready");
            b.Run("click UIRoot/UIFTFscan/Button_Ready");
            // After both have readied, both games must reach the random model screen within 10 s,
            // and then the result within 90 s.
            RunBoth(a, b, () => a.Run("show").Contains("UIModelRandom") && b.Run("show").Contains("UIModelRandom"), 10);
            RunBoth(a, b, () => a.Run("show").Contains("UIFTFOver/rankNum") && b.Run("show").Contains("UIFTFOver/rankNum"), 90);

            // Both see the same ranks, each their own place; the winner's streak is 1 of 3, the other's award is refused.
            string screenA = a.Run("show"), screenB = b.Run("show");
            // The name in first place decides the winner and the loser. Both screens must show the
            // same first and second names, and together these must be exactly the two players, in
            // either order.
            string first = Text(screenA, "UIRoot/UIFTFOver/1/name");
            Assert.Equal(new[] { first, Text(screenA, "UIRoot/UIFTFOver/2/name") }, new[] { Text(screenB, "UIRoot/UIFTFOver/1/name"), Text(screenB, "UIRoot/UIFTFOver/2/name") });
            Assert.Equal(new[] { nameA, nameB }.OrderBy(n => n), new[] { first, Text(screenA, "UIRoot/UIFTFOver/2/name") }.OrderBy(n => n));
            var (winner, loser) = first == nameA ? (a, b) : (b, a);
            Assert.Equal("第1名", Text(winner.Run("show"), "UIRoot/UIFTFOver/rankNum"));
            Assert.Equal("第2名", Text(loser.Run("show"), "UIRoot/UIFTFOver/rankNum"));
            winner.Run("click UIRoot/UIFTFOver/Button_Ok");
            loser.Run("click UIRoot/UIFTFOver/Button_Ok");
            // The wait stops when the progress text starts with 1; the whole text must then read
            // exactly 1/3.
            Assert.Equal("1/3", Text(winner.WaitFor("UIFTFRoom/Progress  Text \"1", 5), "UIRoot/UIFTFRoom/Progress"));
            // The loser claims the award with no streak, and the claim must be refused with a
            // warning popup.
            loser.Run("click UIRoot/UIFTFRoom/ButtonAward");
            Assert.Contains("UIRoot/UIPopupWarn/warnText  Text \"连胜次数不足\"", loser.WaitFor("UIPopupWarn", 5));
        }
    }

    [Fact]
    public void TheOwnerLeavingClosesTheRoomAndItsPlayersKeepTheirTickets()
    {
        using (var a = Start())
        using (var b = Start(GameHost.NewDataPath()))
        {
            MakeAndJoinARoom(a, b, "racer27", "racer28");
            // When A leaves with Back, B must be warned and dropped from the scan screen, and A's
            // own scan screen must close as well.
            a.Run("click UIRoot/UIFTFscan/Button_Back");
            Assert.Contains("UIRoot/UIPopupWarn/warnText  Text \"房间不存在\"", b.WaitFor("UIPopupWarn", 5));
            Assert.DoesNotContain("UIFTFscan", a.WaitForGone("UIFTFscan", 5));
            Assert.DoesNotContain("UIFTFscan", b.Run("show"));
            b.Run("click UIRoot/UIFTFRoom/SearchRoom/Button");
            // A cost of 1 on B's ticket screen shows the ticket B bought earlier was kept after
            // the room closed.
            Assert.Contains("UIRoot/UIFTFTicket/Button_Use/cost  Text \"1\"", b.Run("show"));
        }
    }

    [Fact]
    public void AnInvitationToTheTournamentsRaceHoursOpensItsScreens()
    {
        using (var game = Start())
        {
            ToLobby(game, "racer29");
            // Nothing here asks for the invitation: it must arrive by itself within 5 s of
            // reaching the lobby.
            string screen = game.WaitFor("UIRoot/UIPVPInviteHint/name", 5);
            Assert.Contains("UIRoot/UIPVPInviteHint/txtword  Text \"邀请你组队竞速\"", screen);
            Assert.Contains("UIRoot/UIPVPInviteHint/name  Text \"八强决赛\"", screen);
            game.Run("click UIRoot/UIPVPInviteHint/Button_OK");
            // Accepting must open the tournament's main screen together with the build screen, and
            // close the hint.
            screen = game.WaitFor("UIRoot/UIBuildChoose/Button_Ok", 5);
            Assert.Contains("UIRoot/EightcraftMain/Button_go", screen);
            Assert.DoesNotContain("UIPVPInviteHint", screen);
        }
    }

    // Taps a button once the screen shows it (screens open after their animation or answer).
    static void Tap(GameHost game, string path)
    {
        // Waiting accepts the path without its UIRoot prefix, while the click needs the full path.
        game.WaitFor(path);
        game.Run("click UIRoot/" + path);
    }

    // Two new players who are friends (A asked, B accepted); A makes a team and invites B, who joins from the invitation.
    static (string a, string b) TeamOfTwoFriends(GameHost a, GameHost b, string accountA, string accountB)
    {
        ToLobby(a, accountA);
        ToLobby(b, accountB);
        string nameA = (string)a.Eval("GameData", "GetInstance", "userName"), nameB = (string)b.Eval("GameData", "GetInstance", "userName");
        // A searches for B by name and sends a request, and waits for the success popup before
        // leaving the friend screens.
        Tap(a, "UIMain/Button_Friend");
        Tap(a, "UIFriendInvite/addFriend");
        a.WaitFor("UIAddFriend/input");
        a.Run("type UIRoot/UIAddFriend/input " + nameB);
        a.Run("click UIRoot/UIAddFriend/Button_OK");
        Tap(a, "UIFriendSelect/ItemList/" + nameB + "/Button_Add");
        a.WaitFor("UIPopupInfo/infoText  Text \"操作成功\"");
        a.Run("click UIRoot/UIFriendInvite/return");
        // B opens friends, accepts the pending request, and must then find A in its friend list.
        Tap(b, "UIMain/Button_Friend");
        Tap(b, "UIani_FriendAdd/Button_OK");
        b.WaitFor("UIFriendInvite/List/" + nameA);
        b.Run("click UIRoot/UIFriendInvite/return");

        // A queues a group race and invites B from its friend list. The wait for the invite's time
        // label makes sure the invitation was sent before B looks for it.
        Tap(a, "UIMain/Button_Game_Team");
        Tap(a, "UICompetition/Button_Game_Group");
        Tap(a, "UIMapChoose/scroll/MapList/mapItem(Clone)/ButtonSelect");
        Tap(a, "UIBuildChoose/Button_Ok");
        Tap(a, "UITeamBuild2v2/teamList/1invite");
        Tap(a, "UIFriendInvite/List/" + nameB + "/Invite");
        a.WaitFor("Invite/null/time");
        Tap(b, "UIMain/Button_Friend");
        Assert.Contains("UIRoot/UIFriendHint/name  Text \"" + nameA + "\"", b.WaitFor("UIFriendHint/name"));
        b.Run("click UIRoot/UIFriendHint/Button_OK");
        // Each wait stops at the first team userName label whose text starts with p. The assert
        // then requires the other player's name in that same dump, so each side must show both
        // members.
        Assert.Contains("UIRoot/UITeamBuild2v2/teamList/userName  Text \"" + nameA + "\"", b.WaitFor("UITeamBuild2v2/teamList/userName  Text \"p"));
        Assert.Contains("UIRoot/UITeamBuild2v2/teamList/userName  Text \"" + nameB + "\"", a.WaitFor("UITeamBuild2v2/teamList/userName  Text \"p"));
        return (nameA, nameB);
    }

    [Fact]
    public void TwoFriendsRaceAsATeamToTheTeamAccount()
    {
        using (var a = Start())
        using (var b = Start(GameHost.NewDataPath()))
        {
            var (nameA, nameB) = TeamOfTwoFriends(a, b, "racer30", "racer31");
            a.captureFramerate = b.captureFramerate = 0;
            // Starting before B is ready must bring up a warning. B's Start marks B ready, and
            // once A's screen shows the ready mark, A's second Start begins the match.
            a.Run("click UIRoot/UITeamBuild2v2/Button_Start");
            Assert.Contains("UIRoot/UIPopupWarn/warnText  Text \"等待队员准备\"", a.Run("show"));
            a.Run("click UIRoot/UIPopupWarn/Button_OK");
            b.Run("click UIRoot/UITeamBuild2v2/Button_Start");
            a.WaitFor("UITeamBuild2v2/teamList/ready", 5);
            a.Run("click UIRoot/UITeamBuild2v2/Button_Start");
            RunBoth(a, b, () => a.Run("show").Contains("UITeamBuilding2v2") && b.Run("show").Contains("UITeamBuilding2v2"), 10);
            // Team races get 120 s to reach the result, more than the solo race's 60 s.
            RunBoth(a, b, () => a.Run("show").Contains("UIOverInfo/rank") && b.Run("show").Contains("UIOverInfo/rank"), 120);

            // Both see the same ranks, then their team (the two friends) against the robots' team, then their glory.
            var accounts = new List<string>();
            // For each game the rank screen must agree with the over-info place. The team screen's
            // four name slots are then recorded, and the self slots must hold exactly the two
            // friends.
            foreach (var game in new[] { a, b })
            {
                int rank = int.Parse(Text(game.Run("show"), "UIRoot/UIOverInfo/rank/value"));
                game.Run("click UIRoot/UIOverInfo/Button_Ok");
                Assert.Equal("第" + rank + "名", Text(game.Run("show"), "UIRoot/UISoloOverRank/ranking/rankingword"));
                game.Run("click UIRoot/UISoloOverRank/Button_Ok");
                string screen = game.Run("show");
                accounts.Add(string.Join(",", new[] { "self/0", "self/1", "other/0", "other/1" }.Select(i => Text(screen, "UIRoot/UITeamAccount2v2/" + i + "/name"))));
                Assert.Equal(new[] { nameA, nameB }.OrderBy(n => n), new[] { "0", "1" }.Select(i => Text(screen, "UIRoot/UITeamAccount2v2/self/" + i + "/name")).OrderBy(n => n));
                game.Run("click UIRoot/UITeamAccount2v2/Button_Ok");
                // Glory follows the same table by place as the solo race.
                Assert.Contains("UIRoot/UIOverAward/award/num (2)  Text \"" + new[] { 20, 10, 5, 0 }[rank - 1] + "\"", game.Run("show"));
            }
            // Both games must show the same four names in the same slots.
            Assert.Equal(accounts[0], accounts[1]);
        }
    }

    [Fact]
    public void AKickedTeammateIsToldAndTheLeaderMayInviteAgain()
    {
        using (var a = Start())
        using (var b = Start(GameHost.NewDataPath()))
        {
            TeamOfTwoFriends(a, b, "racer32", "racer33");
            // After the kick B must be warned and leave the team screen. A's screen must offer the
            // invite slot again and show no kick button.
            a.Run("click UIRoot/UITeamBuild2v2/kick");
            Assert.Contains("UIRoot/UIPopupWarn/warnText  Text \"你被移出了队伍\"", b.WaitFor("UIPopupWarn/warnText", 5));
            Assert.DoesNotContain("UITeamBuild2v2", b.Run("show"));
            string screen = a.WaitFor("UITeamBuild2v2/teamList/1invite", 5);
            Assert.DoesNotContain("UITeamBuild2v2/kick", screen);
        }
    }

    // A player's connection to the battle server, speaking its lines.
    sealed class Player : IDisposable
    {
        /// <summary>
        /// Line-based client: the reader and the writes share the socket's one stream.
        /// </summary>
        readonly TcpClient mClient = new TcpClient();
        readonly StreamReader mReader;
        readonly Stream mStream;
        public readonly string id;

        public Player(int port, string userId)
        {
            id = userId;
            mClient.Connect("127.0.0.1", port);
            mStream = mClient.GetStream();
            mReader = new StreamReader(mStream, Encoding.UTF8);
            // With a 15 s receive timeout, a server that goes quiet makes ReadLine throw instead
            // of hanging the test.
            mClient.ReceiveTimeout = 15000;
        }

        /// <summary>
        /// The caller's msg object is changed in place. cmd and userId overwrite any values it had,
        /// and a null msg sends only those two fields; each message goes out as one JSON line ended
        /// by CRLF.
        /// </summary>
        public void Send(string cmd, JsonObject msg = null)
        {
            msg = msg ?? new JsonObject();
            msg["cmd"] = cmd;
            msg["userId"] = id;
            byte[] bytes = Encoding.UTF8.GetBytes(msg.ToJsonString() + "\r\n");
            mStream.Write(bytes, 0, bytes.Length);
        }

        // The next message with this cmd (and whatever `match` asks).
        public JsonObject Next(string cmd, Func<JsonObject, bool> match = null)
        {
            while (true)
            {
                // Lines with a different cmd, or that fail match, are read and dropped. A closed
                // stream makes ReadLine return null, and parsing that throws.
                var msg = JsonNode.Parse(mReader.ReadLine()).AsObject();
                if ((string)msg["cmd"] == cmd && (match == null || match(msg)))
                    return msg;
            }
        }

        // The turns of PVP.run messages, until `until` holds for what was read: turn number to its events.
        public SortedDictionary<int, string> Turns(Func<SortedDictionary<int, string>, bool> until)
        {
            // One PVP.run can carry several turns, each stored under its turn number, a later copy
            // replacing an earlier one. Events are kept as JSON text so turns compare as strings.
            // The 200 cap is checked only between messages, so reading may stop a little above it
            // even if until never holds.
            var turns = new SortedDictionary<int, string>();
            while (!until(turns) && turns.Count < 200)
                foreach (var turn in Next("PVP.run")["events"].AsArray())
                    turns[(int)turn["turn"]] = turn["events"].ToJsonString();
            return turns;
        }

        public void Dispose() { mClient.Close(); }
    }

    /// <summary>
    /// Opens room "rules" directly on the test server's battle part, with p1 and p2 as real
    /// players, r1 as a robot and seed 1. The callback adds the room's result to results, so the
    /// tests can count the reported results.
    /// </summary>
    void OpenRoom(List<JsonArray> results)
    {
        var players = new JsonArray(new JsonObject { ["userId"] = "p1", ["real"] = 1 }, new JsonObject { ["userId"] = "p2", ["real"] = 1 },
            new JsonObject { ["userId"] = "r1", ["real"] = 0, ["robot"] = 1 });
        mServer.battle.Open(new JsonObject { ["gameId"] = "rules", ["game_type"] = 0, ["ruleType"] = 1, ["map"] = 0, ["seed"] = 1, ["players"] = players },
            room => results.Add(room.result), null);
    }

    [Fact]
    public void EveryTurnCarriesEachPlayersOwnEventsToAllAndTheFirstReportIsTheResult()
    {
        var results = new List<JsonArray>();
        OpenRoom(results);
        using (var p1 = new Player(mPort + 1, "p1"))
        using (var p2 = new Player(mPort + 1, "p2"))
        {
            // State 1 and the game id show this is the room just opened. After both players are
            // ready, p1's first countdown is above zero and p2 reads on until it reaches zero, so
            // the race has begun before any events are sent.
            p1.Send("PVP.GetGameData");
            var data = p1.Next("PVP.GetGameData");
            Assert.Equal(1, (int)data["state"]);
            Assert.Equal("rules", (string)data["gameData"]["gameId"]);
            p1.Send("PVP.BattleReady");
            p2.Send("PVP.BattleReady");
            Assert.True((long)p1.Next("PVP.countdown")["cd"] > 0);
            p2.Next("PVP.countdown", m => (long)m["cd"] <= 0);

            // p1 sends its own steer plus a steer for p2 and a jump for r1, while p2 sends only
            // its own jump. The asserts below require that only each player's own events reach the
            // turns, so p2's -1 steer and anything for r1 must never appear.
            p1.Send("PVP.Event", new JsonObject { ["turn"] = 1, ["events"] = JsonNode.Parse("[[\"dir\",\"p1\",0.5],[\"dir\",\"p2\",-1],[\"jump\",\"r1\"]]") });
            p2.Send("PVP.Event", new JsonObject { ["turn"] = 1, ["events"] = JsonNode.Parse("[[\"jump\",\"p2\"]]") });
            // p1 reads until both of the players' own events have appeared, and p2 then reads at
            // least as many turns.
            var turns1 = p1.Turns(t => string.Concat(t.Values).Contains("[\"dir\",\"p1\",0.5]") && string.Concat(t.Values).Contains("[\"jump\",\"p2\"]"));
            var turns2 = p2.Turns(t => t.Count >= turns1.Count);
            // Turns must run 1, 2, 3 and on with no gap, and p2 must see exactly the same events
            // for each turn as p1.
            Assert.Equal(Enumerable.Range(1, turns1.Count), turns1.Keys);
            Assert.Equal(turns1.Values, turns2.Values.Take(turns1.Count));
            string events = string.Concat(turns1.Values);
            Assert.Contains("[\"dir\",\"p1\",0.5]", events);
            Assert.Contains("[\"jump\",\"p2\"]", events);
            Assert.DoesNotContain("-1", events);
            Assert.DoesNotContain("r1", events);

            // The first report wins: p1's report comes back with force 0, and p2's later,
            // conflicting report must add no second result, leaving a single one headed by p1.
            p1.Send("PVP.ReportResult", new JsonObject { ["ranks"] = JsonNode.Parse("[{\"userId\":\"p1\",\"rank\":1},{\"userId\":\"p2\",\"rank\":2}]") });
            Assert.Equal(0, (int)p1.Next("PVP.result")["force"]);
            p2.Send("PVP.ReportResult", new JsonObject { ["ranks"] = JsonNode.Parse("[{\"userId\":\"p2\",\"rank\":1}]") });
            p2.Next("PVP.result");
            Assert.Equal("p1", (string)Assert.Single(results)[0]["userId"]);
        }
    }

    [Fact]
    public void ALateOrLosingPlayerIsSentTheTurnsItLost()
    {
        // p1 plays alone here; the room's results aren't checked.
        OpenRoom(new List<JsonArray>());
        using (var p1 = new Player(mPort + 1, "p1"))
        {
            p1.Send("PVP.BattleReady");
            p1.Next("PVP.countdown", m => (long)m["cd"] <= 0);
            // This event has no turn number, and it must still show up in some turn as a jump.
            p1.Send("PVP.Event", new JsonObject { ["events"] = JsonNode.Parse("[[\"jump\",\"p1\"]]") });
            var turns = p1.Turns(t => t.Count >= 20 && t.Values.Any(e => e.Contains("jump")));

            // Reporting lost with netTurn 5 must bring back every turn from 6 on, which the match
            // below picks out by its first turn.
            p1.Send("PVP.Event", new JsonObject { ["lost"] = 1, ["netTurn"] = 5, ["events"] = null });
            var resent = p1.Next("PVP.run", m => (int)m["events"][0]["turn"] == 6)["events"].AsArray();
            // The resent list may hold more turns than were read, so only the first turns.Count -
            // 5 are compared. For example, 23 turns read, numbered 1 to 23, leave turns 6 to 23,
            // which are 18 turns checked against the first 18 resent.
            Assert.Equal(turns.Where(t => t.Key > 5).Select(t => t.Value), resent.Take(turns.Count - 5).Select(t => t["events"].ToJsonString()));

            using (var p2 = new Player(mPort + 1, "p2"))
            {
                p2.Send("PVP.GetGameData");
                // A player who joins after the start gets state 2 instead of 1, and a countdown
                // already at zero.
                Assert.Equal(2, (int)p2.Next("PVP.GetGameData")["state"]);
                p2.Send("PVP.BattleReady");
                Assert.True((long)p2.Next("PVP.countdown")["cd"] <= 0);
                // The late player must be sent the race from turn 1 onward, with the same events
                // p1 saw for every turn it read.
                var late = p2.Turns(t => t.Count >= turns.Count);
                Assert.Equal(Enumerable.Range(1, late.Count), late.Keys);
                Assert.Equal(turns.Values, late.Values.Take(turns.Count));
            }
        }
    }
}
