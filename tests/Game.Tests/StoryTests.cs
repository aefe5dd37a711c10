/*
 * Plays the story chapters, the chapter 1 boss, activities and the Eightcraft tournament through
 * the game's text commands, checking the screen dump and, through Eval, game objects. The internal
 * static helpers are shared across classes: PlayChosenLevel goes from the chapter list to a
 * level's result, OnlinePlayer reaches the lobby and sets the race clock, and RaceToActivityOver
 * runs an online race to its result. Where the server must keep state, a test disposes one game
 * and starts another that logs in again. The vote test starts its own GameServer on a free port,
 * with a copy of the config whose voteEnd lies 150 seconds ahead.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// The story chapters as a player plays them from the launcher's console: a chapter's levels, their stars and star
// rewards kept by the server.
public class StoryTests : GameTests
{
    /// <summary>
    /// Prefix of the elements on the chapter page being shown, joined with PointList/pointN/... for
    /// level markers and All/... for star rewards.
    /// </summary>
    const string Chapter = "UIRoot/UIMapChapterList/Content/UIMapChapter/";

    // From the lobby, the chapter's chosen level through UIBuildChoose to its race and result.
    internal static string PlayChosenLevel(GameHost game)
    {
        // The caller must be on the chapter list with its Button_Ok shown, and the level chosen
        // there is raced. The dump returned is the first one that has the result's All element,
        // with 90 passed to WaitFor as its limit.
        game.Run("click UIRoot/UIMapChapterList/Button_Ok");
        game.WaitFor("UIRoot/UIBuildChoose/Button_Ok");
        game.Run("click UIRoot/UIBuildChoose/Button_Ok");
        return game.WaitFor("UIRoot/UIOverLevelInfo/All", 90);
    }

    [Fact]
    public void ChapterPagesTurnAndALaterLevelWithFourRobotsIsPlayedToItsStars()
    {
        using (var game = Start())
        {
            ToLobby(game, "story11");
            game.Run("click UIRoot/UIMain/Button_Game_SOLO");
            // A fresh account starts on chapter 1, with no finish marker on point2.
            string screen = game.WaitFor("UIRoot/UIMapChapterList/Button_Ok");
            Assert.Contains("UIMapChapter/Tittle  Text \"第1章\"", screen);
            Assert.DoesNotContain(Chapter + "PointList/point2/finish", screen);
            // btn_right turns to a page without Button_Ok; dragging the title 100 across turns
            // back to the page that has it.
            game.Run("click UIRoot/UIMapChapterList/btn_right");
            screen = game.Run("show");
            Assert.Contains("UIRoot/UIMapChapterList/ChapterText  Text \"章节\"", screen);
            Assert.DoesNotContain("UIRoot/UIMapChapterList/Button_Ok", screen);
            game.Run("drag " + Chapter + "Tittle 100 0");
            Assert.Contains("UIRoot/UIMapChapterList/Button_Ok  Button", game.Run("show"));

            // The first level's result comes first; the next level's race is then waited on until
            // its rank bar lists car4, and then its result.
            screen = PlayChosenLevel(game);
            Assert.Contains("UIRoot/UIOverLevelInfo/All/adventure/1  Image", screen);
            game.Run("click UIRoot/UIOverLevelInfo/Button_NextMap");
            Assert.Contains("UIRoot/UIInGame/UIBattle/UIDisProgress/path/rank/car4", game.WaitFor("rank/car4", 30));
            screen = game.WaitFor("UIRoot/UIOverLevelInfo/All", 90);
            Assert.Contains("UIRoot/UIOverLevelInfo/All/adventure/3  Image", screen);

            // Back on the chapter list, the markers follow the two races: point2 shows its third
            // StarLight and point3 a finish button, while point4 has no finish yet.
            game.Run("click UIRoot/UIOverLevelInfo/Button_Back");
            screen = game.WaitFor("UIRoot/UIMapChapterList/Button_Ok");
            Assert.Contains(Chapter + "PointList/point2/3/StarLight  Image", screen);
            Assert.Contains(Chapter + "PointList/point3/finish/button  Button", screen);
            Assert.DoesNotContain(Chapter + "PointList/point4/finish", screen);
        }
    }

    // A star reward is paid once, even for a double tap, and the login's story keeps it as received.
    [Fact]
    public void AStarRewardIsClaimedOnceAndKeptAcrossLogins()
    {
        const string Star1 = Chapter + "All/UIMapChapterCondition/Condition/condition1/";
        int gold;
        // The first game only plays a level, so the star reward is claimed in a later login.
        using (var game = Start())
        {
            ToLobby(game, "story12");
            game.Run("click UIRoot/UIMain/Button_Game_SOLO");
            game.WaitFor("UIRoot/UIMapChapterList/Button_Ok");
            PlayChosenLevel(game);
        }
        using (var game = Start())
        {
            Login(game);
            // Gold is read before the claim, so the shown total can be checked as this value plus
            // 50.
            gold = (int)game.Eval("GameData", "GetInstance", "gold");
            game.Run("click UIRoot/UIMain/Button_Game_SOLO");
            string screen = game.WaitFor("UIRoot/UIMapChapterList/Button_reward");
            // The rewardtip on point1 marks a star reward waiting to be claimed.
            Assert.Contains(Chapter + "PointList/point1/UIani_rewardtip", screen);
            game.Run("click " + Chapter + "PointList/point1/finish/button");
            game.Run("click UIRoot/UIMapChapterList/Button_reward");
            Assert.Contains(Star1 + "btn_Receive/Text  Text \"领取\"", game.Run("show"));
            // Two taps in a row; the total rising by 50 and not 100 shows that the second tap paid
            // nothing.
            game.Run("click " + Star1 + "btn_Receive");
            game.Run("click " + Star1 + "btn_Receive");
            // WaitForGone returns the dump once the Receive button is no longer in it.
            screen = game.WaitForGone(Star1 + "btn_Receive");
            Assert.DoesNotContain(Star1 + "btn_Receive", screen);
            Assert.Contains("UIRoot/UIMain/UIDataInfo/textGold  Text \"" + (gold + 50) + "\"", screen);
        }
        // A third login checks the server's side: gold is still the claimed total, condition1
        // shows its received text with no button, and condition2's button is untouched.
        using (var game = Start())
        {
            Login(game);
            Assert.Equal(gold + 50, (int)game.Eval("GameData", "GetInstance", "gold"));
            game.Run("click UIRoot/UIMain/Button_Game_SOLO");
            game.WaitFor("UIRoot/UIMapChapterList/Button_reward");
            game.Run("click " + Chapter + "PointList/point1/finish/button");
            game.Run("click UIRoot/UIMapChapterList/Button_reward");
            string screen = game.Run("show");
            Assert.Contains(Star1 + "Receive/Text  Text \"已通过\"", screen);
            Assert.DoesNotContain(Star1 + "btn_Receive", screen);
            Assert.Contains(Chapter + "All/UIMapChapterCondition/Condition/condition2/btn_Receive  Button", screen);
        }
    }
}

// The last level of chapter 1, reached by playing each level after the other: a boss that attacks, and the
// player's missiles, picked up on the road, that hit it until it dies; its death ends the race (the level's road
// has no finish line), and its stars count the player's hp.
public class BossRaceTests : GameTests
{
    [Fact]
    public void EveryLevelLeadsToTheNextAndTheBossRaceEndsWhenThePlayersMissilesKillTheBoss()
    {
        using (var game = Start())
        {
            ToLobby(game, "story13");
            game.Run("click UIRoot/UIMain/Button_Game_SOLO");
            game.WaitFor("UIRoot/UIMapChapterList/Button_Ok");
            // One level has been raced before the loop. Each pass checks that the previous result
            // offers NextMap and then races one more level, so passes 1 to 5 are the second to
            // sixth races and pass 5 is the boss race.
            string screen = StoryTests.PlayChosenLevel(game);
            for (int level = 1; level <= 5; level++)
            {
                Assert.Contains("UIRoot/UIOverLevelInfo/Button_NextMap  Button  Image", screen);
                game.Run("click UIRoot/UIOverLevelInfo/Button_NextMap");
                game.WaitFor("UIRoot/UIInGame/Rank/rankText", 30);
                // On the boss race, the boss's hp bar is waited on, with a limit of 60, until its
                // fill shows 0.00.
                if (level == 5)
                    Assert.Contains("UIRoot/Boss_Hp/Hp/hp  Image fill 0.00", game.WaitFor("Boss_Hp/Hp/hp  Image fill 0.00", 60));
                screen = game.WaitFor("UIRoot/UIOverLevelInfo/All", 90);
            }
            // The boss's death ended the race (BossController.DeadAni), not a finish line that a car passed.
            Assert.Equal(true, game.Eval("PVPMgrProvider", "Get", "GetMgr", "GetFrameHandler", "GetBossInfo", "isDead"));
            // The elements' type is not named in this code, so each isFinishLine is read by
            // reflection.
            foreach (var car in (IEnumerable)game.Eval("PVPMgrProvider", "Get", "GetMgr", "GetFrameHandler", "GetCarInfos"))
                Assert.False((bool)car.GetType().GetProperty("isFinishLine").GetValue(car));
            Assert.Contains("UIOverLevelInfo/info/target/title  Text \"Boss挑战\"", screen);
            // The value is any whole number followed by %; selfCondiiton is the element's name as
            // it stands.
            Assert.Matches("selfCondiiton/value  Text \"\\d+%\"", screen);
            Assert.Contains("UIRoot/UIOverLevelInfo/All/adventure/1  Image", screen);
            Assert.Contains("UIRoot/UIOverLevelInfo/All/adventure/mapName  Text \"通关\"", screen);
        }
    }
}

// An activity from the operator's list, its detail, rule and ranking, and its race played offline: the server
// scores the reported result by the activity's kind (a time trial: the shortest time).
public class ActivityTests : GameTests
{
    [Fact]
    public void AnActivityRaceIsScoredAndRanked()
    {
        using (var game = Start())
        {
            ToLobby(game, "story14");
            // The lobby's new-activity icon is waited for before Challenge is opened.
            game.WaitFor("UIRoot/UIMain/Button_Challenge/ActivityNewIcon");
            game.Run("click UIRoot/UIMain/Button_Challenge");
            string screen = game.WaitFor("UIRoot/UIActivityInfo/infoUI/maxNum");
            Assert.Contains("UIRoot/UIActivityInfo/info_choose/name  Text \"城市计时赛\"", screen);
            // maxNum is 3 before the race; a new login after it reads 2, so the server counted the
            // one attempt.
            Assert.Contains("UIRoot/UIActivityInfo/infoUI/maxNum  Text \"3\"", screen);
            game.Run("click UIRoot/UIActivityInfo/Button_Rule");
            Assert.Contains("UIRoot/UIActivityRule/Content/info  Text \"到达终点才计成绩", game.WaitFor("UIActivityRule/Content/info"));
            game.Run("click UIRoot/UIActivityRule/Button_Back");

            game.Run("click UIRoot/UIActivityInfo/Button_ready");
            game.WaitFor("UIRoot/UIBuildChoose/Button_Ok");
            game.Run("click UIRoot/UIBuildChoose/Button_Ok");
            game.WaitFor("UIRoot/UIInGame/Rank/rankText", 30);
            screen = game.WaitFor("UIRoot/UIOverInfo/Button_Ok", 90);
            // The rank is one of 1 to 4, and the time is captured as 00:ss.ff so the ranking's
            // grade can be compared with it.
            Assert.Matches("UIRoot/UIOverInfo/rank/value  Text \"[1-4]\"", screen);
            string time = Regex.Match(screen, "UIRoot/UIOverInfo/time/value  Text \"(00:\\d\\d\\.\\d\\d)\"").Groups[1].Value;
            game.Run("click UIRoot/UIOverInfo/Button_Ok");
            game.Run("click UIRoot/UIActivityInfo/Button_Rank");
            // The ranking's top row has a generated player name with exactly the captured time as
            // its grade, and the self row shows image 1.
            screen = game.WaitFor("rankList/other_rank_item0/grade");
            Assert.Matches("rankList/other_rank_item0/name  Text \"player\\d+\"", screen);
            Assert.Contains("rankList/other_rank_item0/grade  Text \"" + time + "\"", screen);
            Assert.Contains("UIRoot/UIActivityInfo/rankUI/self/1  Image", screen);
            game.Run("click UIRoot/UIActivityInfo/Button_back");
            // The lobby's ranking lists the same activity as a button, and its list also has a top
            // row.
            game.Run("click UIRoot/UIMain/Button_Rank");
            game.WaitFor("UIRoot/UIRanking/ButtonAct/name  Text \"城市计时赛\"");
            game.Run("click UIRoot/UIRanking/ButtonAct");
            Assert.Matches("arc_other_rank_item0/name  Text \"player\\d+\"", game.WaitFor("arc_other_rank_item0/grade"));
        }
        using (var game = Start())
        {
            Login(game);
            game.WaitFor("UIRoot/UIMain/Button_Challenge/ActivityNewIcon");
            game.Run("click UIRoot/UIMain/Button_Challenge");
            Assert.Contains("UIRoot/UIActivityInfo/infoUI/maxNum  Text \"2\"", game.WaitFor("UIActivityInfo/infoUI/maxNum"));
        }
    }

    // A new player in the lobby, the race's clock being the wall clock (which online races keep); the player's name.
    internal static string OnlinePlayer(GameHost game, string accountName)
    {
        // The name is taken from the lobby dump that ToLobby returns; \w+ stops at the closing
        // quote. captureFramerate is set to 0 only after the lobby is reached, so it applies to
        // the races that follow.
        string name = Regex.Match(ToLobby(game, accountName), "UIRoot/UIMain/userName  Text \"(\\w+)\"").Groups[1].Value;
        game.captureFramerate = 0;
        return name;
    }

    // From UIBuildChoose, the online race to its result UIActivityOver, whose row of the player has its mark and the
    // rank shown; its screen, and the player's grade there. The result closes.
    internal static string RaceToActivityOver(GameHost game, string name, out string grade)
    {
        // The caller must be heading to the build choice, and the result is waited for with a
        // limit of 150.
        game.WaitFor("UIRoot/UIBuildChoose/Button_Ok");
        game.Run("click UIRoot/UIBuildChoose/Button_Ok");
        string screen = game.WaitFor("UIRoot/UIActivityOver/Button_Ok", 150);
        Assert.Contains("UIRoot/UIActivityOver/icon  Image \"UI/img/activity/icon_disAct\"", screen);
        // The player's row is three consecutive dump lines: the row's one-digit index with the
        // player's name, its grade, then the selfbg mark. The name goes into the pattern
        // unescaped, which holds for the \w+ names that OnlinePlayer returns.
        var self = Regex.Match(screen, "UIActivityOver/(\\d)/name  Text \"" + name + "\"\\n.*/grade  Text \"(\\d+)\"\\n.*selfbg");
        // The dump is the failure message, so a missing row shows the whole screen.
        Assert.True(self.Success, screen);
        // The row index must equal the shown rank; for example, a player in row 2 needs rankNum 2.
        Assert.Contains("UIRoot/UIActivityOver/rankNum  Text \"" + self.Groups[1].Value + "\"", screen);
        game.Run("click UIRoot/UIActivityOver/Button_Ok");
        grade = self.Groups[2].Value;
        return screen;
    }

    // The online activity from the list: matched with robots, raced on the battle server, its result and the
    // player's distance scored and ranked by the server.
    [Fact]
    public void AnOnlineActivityRaceIsScoredAndRanked()
    {
        using (var game = Start())
        {
            string name = OnlinePlayer(game, "story16");
            // The lobby's Button_Shop opens EightcraftMain, and its Button_Old opens the activity
            // list.
            game.Run("click UIRoot/UIMain/Button_Shop");
            game.WaitFor("UIRoot/EightcraftMain/Button_Old");
            game.Run("click UIRoot/EightcraftMain/Button_Old");
            Assert.Contains("item_activity(Clone)/1/name  Text \"城市争霸赛\"", game.WaitFor("UIActivityList/Content/item_activity(Clone)/1/name"));
            game.Run("click UIRoot/UIActivityList/Content/item_activity(Clone)");
            game.WaitFor("activity_info  Text \"与其他玩家同场比赛");
            game.Run("click UIRoot/UIActivityInfo/Button_ready");
            // A row numbered 4 means four racers: the player and the matched robots.
            Assert.Contains("UIRoot/UIActivityOver/4/name", RaceToActivityOver(game, name, out string grade));

            game.Run("click UIRoot/UIActivityInfo/Button_Rank");
            string screen = game.WaitFor("rankList/other_rank_item0/grade");
            // The grade the player had on the result is the grade of the ranking's top row.
            Assert.Contains("rankList/other_rank_item0/name  Text \"" + name + "\"", screen);
            Assert.Contains("rankList/other_rank_item0/grade  Text \"" + grade + "\"", screen);
        }
    }
}

// The Eightcraft tournament of the tables' stage (当前比赛活动id 1): its race situation and ranking, the final's
// bracket, support votes counted by the server, and at the vote's end (a copy of the tables whose vote ends soon)
// the vote_over message that shows the vote's result.
public class EightcraftTests : GameTests
{
    // A semifinal race with the semifinal robots (no other player comes within no_player_time_out): its result, and
    // the race's points added to the player's semifinal points, one race fewer left.
    [Fact]
    public void ASemifinalRaceAddsItsPointsToThePlayers()
    {
        using (var game = Start())
        {
            string name = ActivityTests.OnlinePlayer(game, "story17");
            game.Run("click UIRoot/UIMain/Button_Shop");
            game.WaitFor("UIRoot/EightcraftMain/Button_go");
            game.Run("click UIRoot/EightcraftMain/Button_go");
            game.WaitFor("UIRoot/EightcraftInfo/Button_ready");
            game.Run("click UIRoot/EightcraftInfo/Button_ready");
            // Only the robots' names are checked here; the grade is discarded.
            string screen = ActivityTests.RaceToActivityOver(game, name, out _);
            Assert.Contains("/name  Text \"复赛车手A\"", screen);
            Assert.Contains("/name  Text \"复赛车手B\"", screen);

            game.Run("click UIRoot/EightcraftMain/Button_go");
            // Reopening the semifinal shows 2 races left. The ranking's self row has a grade of at
            // least two digits (10 or more) and num4 of 9.
            Assert.Contains("UIRoot/EightcraftInfo/maxNum  Text \"2\"", game.WaitFor("UIRoot/EightcraftInfo/maxNum"));
            game.Run("click UIRoot/EightcraftInfo/Button_Rank");
            screen = game.WaitFor("arc_self_rank_item/grade");
            Assert.Matches("arc_self_rank_item/grade  Text \"[1-9]\\d+\"", screen);
            Assert.Contains("arc_self_rank_item/num4  Text \"9\"", screen);
        }
    }

    [Fact]
    public void ASemifinalIsEnteredAVoteCountedAndItsResultShownWhenTheVoteEnds()
    {
        // A fresh temporary copy of every file in the output's Resources/Config, so the vote end
        // can be moved without touching the shared tables.
        string config = Path.Combine(Path.GetTempPath(), "race-config-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(config);
        foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "Config")))
            File.Copy(file, Path.Combine(config, Path.GetFileName(file)));
        var end = DateTime.Now.AddSeconds(150);
        string semifinals = Path.Combine(config, "game_config_semifinals.json");
        // voteEnd, whatever its quoted value, becomes local time 150 seconds ahead in yyyy-MM-dd
        // HH:mm:ss; the entry and the vote below must finish before then.
        File.WriteAllText(semifinals, Regex.Replace(File.ReadAllText(semifinals), "\"voteEnd\":\"[^\"]*\"", "\"voteEnd\":\"" + end.ToString("yyyy-MM-dd HH:mm:ss") + "\""));
        int port = GameHost.FreePort();
        // This test's own server on a free port serves the copy. The game is built on it directly
        // instead of through Start, and is disposed before the server.
        using (GameServer.Start(port, config))
        using (var game = new GameHost(mData, port))
        {
            // The login screen is waited for, followed by a short wait, before ToLobby.
            game.WaitFor("UIRoot/UILogin/Bundle");
            game.Run("wait 0.1");
            ToLobby(game, "story15");
            game.Run("click UIRoot/UIMain/Button_Shop");
            game.WaitFor("UIRoot/EightcraftMain/Button_go");
            game.Run("click UIRoot/EightcraftMain/Button_go");
            string screen = game.WaitFor("UIRoot/EightcraftInfo/maxNum");
            // The new entrant has 3 races left and its num4 shows ?, while the first rank row
            // belongs to a named racer from the tables.
            Assert.Contains("UIRoot/EightcraftInfo/maxNum  Text \"3\"", screen);
            game.Run("click UIRoot/EightcraftInfo/Button_Rank");
            screen = game.WaitFor("arcList/arc_other_rank_item7/name");
            Assert.Contains("arcList/arc_other_rank_item0/name  Text \"风驰电掣\"", screen);
            Assert.Contains("arc_self_rank_item/num4  Text \"?\"", screen);
            game.Run("click UIRoot/EightcraftRank/Button_Back");
            game.Run("click UIRoot/EightcraftInfo/Button_back");

            game.Run("click UIRoot/EightcraftMain/Button_guess");
            screen = game.WaitFor("voteList/voteItem7/name");
            Assert.Contains("UIRoot/EightcraftSupport/surplusVoteCount  Text \"3\"", screen);
            Assert.Contains("voteList/voteItem6/name  Text \"追风少年\"", screen);
            // heart1 asks for confirmation in UIPopupOptionalBox. Once confirmed, the votes left
            // fall from 3 to 2, and voteItem6 has one vote and a heart2 button.
            game.Run("click UIRoot/EightcraftSupport/voteList/voteItem6/heart1");
            game.WaitFor("UIRoot/UIPopupOptionalBox/Button_OK");
            game.Run("click UIRoot/UIPopupOptionalBox/Button_OK");
            screen = game.WaitFor("surplusVoteCount  Text \"2\"");
            Assert.Contains("voteList/voteItem6/voteNum  Text \"1\"", screen);
            Assert.Contains("voteList/voteItem6/heart2  Button", screen);

            game.Run("click UIRoot/EightcraftSupport/Button_rank");
            // The bracket shows the voted racer as P2 of its 2to1 pair, with a win mark.
            screen = game.WaitFor("UIRoot/EightcraftPK/2to1/P2/win");
            Assert.Contains("EightcraftPK/2to1/P2/name  Text \"追风少年\"", screen);
            game.Run("click UIRoot/EightcraftPK/Button_back");
            game.Run("click UIRoot/EightcraftSupport/Button_back");

            // Waits in steps of one game wait until a second past voteEnd on the wall clock, so
            // the vote's end has passed when the support page opens again.
            while (DateTime.Now < end.AddSeconds(1))
                game.Run("wait 1");
            game.Run("click UIRoot/EightcraftMain/Button_guess");
            screen = game.WaitFor("UIRoot/EightcraftGuessResult/voteTitle", 30);
            Assert.Contains("UIRoot/EightcraftGuessResult/voteTitle  Text \"你支持的追风少年获胜了\"", screen);
            Assert.Contains("UIRoot/EightcraftGuessResult/resultList/resultItem(Clone)/name  Text \"追风少年\"", screen);
        }
    }
}
