using System;
using System.IO;
using Xunit;

// The race as a player runs it from the launcher's console.
public class RaceTests : IDisposable
{
    readonly int mPort = GameHost.FreePort();
    readonly string mData = GameHost.NewDataPath();
    readonly GameServer mServer;

    public RaceTests()
    {
        mServer = GameServer.Start(mPort, Path.Combine(AppContext.BaseDirectory, "Resources", "Config"));
    }

    public void Dispose()
    {
        mServer.Dispose();
    }

    [Fact]
    public void GuideRaceAfterRegisteringRunsToItsResultAndTheLobby()
    {
        using (var game = StartTests.Start(mData, mPort))
        {
            StartTests.Register(game, "racer05");
            Assert.Contains("UIRoot/UIInGame/Rank/rankText", game.WaitFor("UIRoot/UIInGame/Rank/rankText"));
            string screen = game.WaitFor("UIRoot/UINGReward/ranks", 60);

            Assert.Matches("UIRoot/UINGReward/ranks  Text \"1\\. .+\\\\n2\\. .+\\\\n3\\. .+\\\\n\"", screen);
            Assert.Contains("player", screen);
            game.Run("click UIRoot/UINGReward/Button_Ok");
            game.Run("click UIRoot/UIName/Button_Back");
            screen = game.Run("show");
            Assert.Contains("UIRoot/UIMain/Button_Single  Button", screen);
            Assert.DoesNotContain("UIInGame", screen);
        }
    }
}
