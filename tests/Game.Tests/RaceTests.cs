/*
 * Plays whole races through a GameHost console, as a player would: clicks and key presses go in as
 * text commands, and results come back from the `show` dump of UI paths and texts and from Eval
 * chains that walk from PVPMgrProvider to the player's CarInfo. Each test registers a new account
 * and then follows the race that comes after it, and three of the four wait for the reward screen.
 */
using System;
using Xunit;

// The race as a player runs it from the launcher's console.
public class RaceTests : GameTests
{
    [Fact]
    public void GuideRaceAfterRegisteringRunsToItsResultAndTheLobby()
    {
        using (var game = Start())
        {
            Register(game, "racer05");
            Assert.Contains("UIRoot/UIInGame/Rank/rankText", game.WaitFor("UIRoot/UIInGame/Rank/rankText"));
            game.WaitFor("UIRoot/UIInGame/PropSkill  Button");
            // The click is expected to print nothing in reply; the wait above makes sure the skill
            // button is on screen first.
            Assert.Equal("", game.Run("click UIRoot/UIInGame/PropSkill"));
            // Each \d stands for one digit after 电脑, so the hit message must name two such rivals.
            Assert.Matches("message_txt  Text \"技能命中：电脑\\d,电脑\\d\"", game.WaitFor("技能命中"));
            // The race must run to its end here, hence the larger wait argument of 60.
            string screen = game.WaitFor("UIRoot/UINGReward/ranks", 60);

            // The dump writes a line break inside a text as a backslash and n, so "\\\\n" in the
            // C# string is the regex \\n that matches it, as in 1. A\n2. B\n3. C\n.
            Assert.Matches("UIRoot/UINGReward/ranks  Text \"1\\. .+\\\\n2\\. .+\\\\n3\\. .+\\\\n\"", screen);
            Assert.Contains("player", screen);
            game.Run("click UIRoot/UINGReward/Button_Ok");
            game.Run("click UIRoot/UIName/Button_Back");
            screen = game.Run("show");
            Assert.Contains("UIRoot/UIMain/Button_Single  Button", screen);
            Assert.DoesNotContain("UIInGame", screen);
        }
    }

    [Fact]
    public void TiltingThePhoneSteersThePlayersCarIntoTheSideAndBackAndTheRaceEnds()
    {
        using (var game = Start())
        {
            Register(game, "racer06");
            game.WaitFor("UIRoot/UIInGame/Rank/rankText");
            game.Run("wait 4");
            float x = X(game);
            game.Run("key right");
            // At most 300 waits of 0.1 s (30 s of game time) for the car to reach x = 165, the x
            // the wall test in RaceRulesTests also drives to.
            for (int i = 0; i < 300 && X(game) < 165; i++)
                game.Run("wait 0.1");
            float right = X(game);
            game.Run("key left");
            // Steers back until x is no more than 100 below the rightmost point: from 170, for
            // example, until x is 70 or less.
            for (int i = 0; i < 300 && X(game) > right - 100; i++)
                game.Run("wait 0.1");
            float left = X(game);
            game.Run("key center");
            Assert.True(right >= 165 && left < right - 100, x + " " + right + " " + left);

            string screen = game.WaitFor("UIRoot/UINGReward/ranks", 60);
            Assert.Matches("UIRoot/UINGReward/ranks  Text \"1\\. .+\\\\n2\\. .+\\\\n3\\. .+\\\\n\"", screen);
            Assert.Contains("player", screen);
        }
    }

    [Fact]
    public void TiltingThePhoneForwardMountsTheBoostThatSpendsTheTiltEnergy()
    {
        using (var game = Start())
        {
            Register(game, "racer08");
            game.WaitFor("UIRoot/UIInGame/Rank/rankText");
            game.Run("wait 4");
            float speed = Car(game, "SpeedY"), energy = Car(game, "SpeedSp");
            game.Run("key up");
            game.Run("wait 1");
            Assert.Equal(true, game.Eval("PVPMgrProvider", "Get", "GetMgr", "GetMyCarInfo", "isHaveSpeedSpBuff"));
            // Tilting forward must both raise SpeedY and spend SpeedSp, each read before the key
            // press above.
            Assert.True(Car(game, "SpeedY") > speed && Car(game, "SpeedSp") < energy, speed + " " + energy);
        }
    }

    static float Car(GameHost game, string member)
    {
        // Convert.ToSingle takes any boxed numeric type, unlike the direct unboxing cast in X,
        // which needs a boxed float such as Vector3.x.
        return Convert.ToSingle(game.Eval("PVPMgrProvider", "Get", "GetMgr", "GetMyCarInfo", member));
    }

    static float X(GameHost game)
    {
        return (float)game.Eval("PVPMgrProvider", "Get", "GetMgr", "GetMyCarInfo", "position", "x");
    }

    [Fact]
    public void SingleRaceFromTheLobbyRunsToItsResultAndBack()
    {
        using (var game = Start())
        {
            Register(game, "racer07");
            // No input is given: the race after registering runs to its reward screen by itself.
            game.WaitFor("UIRoot/UINGReward/Button_Ok", 60);
            game.Run("click UIRoot/UINGReward/Button_Ok");
            game.Run("click UIRoot/UIName/Button_Back");
            game.Run("click UIRoot/UIMain/Button_Single");
            Assert.Contains("mapItem(Clone)/name  Text \"城市赛道\"", game.Run("show"));
            game.Run("click UIRoot/UIMapChoose/scroll/MapList/mapItem(Clone)/ButtonSelect");
            game.WaitFor("UIRoot/UIBuildChoose/Button_Ok");
            game.Run("click UIRoot/UIBuildChoose/Button_Ok");
            Assert.Contains("UIRoot/UIInGame/Rank/rankText", game.WaitFor("UIRoot/UIInGame/Rank/rankText"));
            string screen = game.WaitFor("UIRoot/UIOverLevelInfo/info/target/value  Text \"9500m\"", 60);

            Assert.Contains("UIRoot/UIOverLevelInfo/Button_Back  Button", screen);
            game.Run("click UIRoot/UIOverLevelInfo/Button_Back");
            game.WaitFor("UIRoot/UIMapChapterList/Button_Back");
            game.Run("click UIRoot/UIMapChapterList/Button_Back");
            game.Run("wait 0.5");
            game.Run("click UIRoot/UIMapChoose/Button_Back");
            screen = game.WaitFor("UIRoot/UIMain/Button_Single");
            Assert.Contains("UIRoot/UIMain/Button_Single  Button", screen);
            // Backing out through the chapter list and map choice must leave the main screen with
            // no level-over panel.
            Assert.DoesNotContain("UIOverLevelInfo", screen);
        }
    }
}
