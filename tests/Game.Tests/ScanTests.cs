/*
 * Each test brings a fresh player to the lobby, grants the server a car key or gift code through
 * mServer when it wants one accepted, and then scans or types it, checking the popups, award
 * screens and GameData values that follow. Scan retries until a scan screen is filming, JoinRoom
 * carries a player from the main screen into the on-site room, and Activate types a key in through
 * Settings and comes back to the main screen with the car added. Several games can share one
 * server through mPort, which the room tests use to put players together.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Scanning as a player does it from the launcher's console: the phone's camera sees the code that `scan TEXT` shows
// it. The server holds no car key and no gift code: each test adds the ones it means to be granted.
public class ScanTests : GameTests
{
    /// <summary>
    /// Granted as car 1002 only once a test calls AddCarKey or Activate with it; the first test
    /// scans it before that to see it refused.
    /// </summary>
    const string Key = "RACE1002KEY001";

    [Fact]
    public void ScannedKeyIsRefusedUntilBoughtThenActivatesItsCarOnce()
    {
        using (var game = Start())
        {
            ToLobby(game, "scanner1");
            game.Run("click UIRoot/UIMain/Button_Scan");
            Scan(game, Key);
            Assert.Contains("UIRoot/UIPopupIf/ifText  Text \"序列号无效\"", game.WaitFor("UIPopupIf"));

            // The key is granted while the refusal popup is still up, so the same key scanned
            // again below is accepted.
            mServer.AddCarKey(Key, 1002);
            game.Run("click UIRoot/UIPopupIf/Button_OK");
            game.Run("wait 2.1");
            Scan(game, Key);
            // The add panel's name carries the car id, as Activate also builds it from carId.
            Assert.Contains("UIRoot/UIScanAdd1002/textword  Text \"免疫眩晕\"", game.WaitFor("UIRoot/UIScanAdd1002/Button_Ok"));
            game.Run("click UIRoot/UIScanAdd1002/Button_Ok");
            string screen = game.WaitFor("激活成功");
            Assert.Contains("UIRoot/UIPopupInfo/infoText  Text \"激活成功猎豹\"", screen);
            Assert.DoesNotContain("UIScanKey", screen);
            // A fresh player holds one car (as the award test below checks), so activating the key
            // raises the count to 2.
            Assert.Equal(2, game.Eval("CarManager", "GetInstance", "GetCarCount"));

            game.Run("click UIRoot/UIPopupWarn/Button_Back");
            game.Run("click UIRoot/UIMain/Button_Scan");
            Scan(game, Key);
            // The activation spent the key: a third scan is refused with the used text.
            Assert.Contains("UIRoot/UIPopupIf/ifText  Text \"序列号已被使用\"", game.WaitFor("UIPopupIf"));
        }
    }

    [Fact]
    public void KeyForACarThePlayerHasPaysTheCarAwardInstead()
    {
        using (var game = Start())
        {
            ToLobby(game, "scanner2");
            // Car 1001 is the one a new player already races with (the room screen shows
            // car_1001), so this key pays gold and gems instead of a car.
            mServer.AddCarKey("RACE1001KEY001", 1001);
            game.Run("click UIRoot/UIMain/Button_Scan");
            Scan(game, "RACE1001KEY001");
            string screen = game.WaitFor("UIRoot/UIScanAward/Button_Ok");
            Assert.Contains("UIRoot/UIScanAward/gold/gold_num  Text \"1000\"", screen);
            Assert.Contains("UIRoot/UIScanAward/gem/gem_num  Text \"20\"", screen);
            Assert.DoesNotContain("UIScanKey", screen);
            // Read while the award screen is still open, so the check below sees the 1000 gold
            // that its OK button credits.
            int gold = (int)game.Eval("GameData", "GetInstance", "gold");

            game.Run("click UIRoot/UIScanAward/Button_Ok");
            Assert.Contains("UIRoot/UIPopupInfo/infoText  Text \"操作成功\"", game.WaitFor("操作成功"));
            Assert.Equal(gold + 1000, game.Eval("GameData", "GetInstance", "gold"));
            Assert.Equal(1, game.Eval("CarManager", "GetInstance", "GetCarCount"));
        }
    }

    [Fact]
    public void TypedGiftCodeOpensItsAwardOnceAndIsThenUsed()
    {
        using (var game = Start())
        {
            ToLobby(game, "scanner3");
            game.Run("click UIRoot/UIMain/Button_Set");
            game.Run("click UIRoot/UISet/activate/Button_Activate");
            game.Run("type UIRoot/UIInputSerial/input GIFT2024");
            game.Run("click UIRoot/UIInputSerial/Button_OK");
            // A typed code is refused through UIPopupWarn, where a scanned one gets UIPopupIf.
            Assert.Contains("UIRoot/UIPopupWarn/warnText  Text \"序列号无效\"", game.WaitFor("UIPopupWarn"));
            game.Run("click UIRoot/UIPopupWarn/Button_OK");

            mServer.AddGiftCode("GIFT2024", "{\"gem\":30}");
            // The input screen is still open after the warning, so the same code is typed again
            // without reopening it.
            int gem = (int)game.Eval("GameData", "GetInstance", "gem");
            game.Run("type UIRoot/UIInputSerial/input GIFT2024");
            game.Run("click UIRoot/UIInputSerial/Button_OK");
            string screen = game.WaitFor("UIRoot/UIMailReceive/List/Item(Clone)");
            Assert.Contains("UIRoot/UIMailReceive/List/Item(Clone)/cost  Text \"30\"", screen);
            Assert.DoesNotContain("UIInputSerial", screen);
            Assert.Equal(gem + 30, game.Eval("GameData", "GetInstance", "gem"));

            // Back on the settings screen after the receipt closes, to enter the now used code
            // once more.
            game.Run("click UIRoot/UIMailReceive/Button_close");
            game.Run("click UIRoot/UISet/activate/Button_Activate");
            game.Run("type UIRoot/UIInputSerial/input GIFT2024");
            game.Run("click UIRoot/UIInputSerial/Button_OK");
            Assert.Contains("UIRoot/UIPopupWarn/warnText  Text \"序列号已被使用\"", game.WaitFor("UIPopupWarn"));
        }
    }

    [Fact]
    public void ScanningAnActivatedKeyAtLoginLogsItsOwnerIn()
    {
        string name;
        using (var game = Start())
        {
            name = Regex.Match(ToLobby(game, "scanner4"), "UIRoot/UIMain/userName  Text \"(\\w+)\"").Groups[1].Value;
            // Binds the key to this account before the game closes, so the second game can log in
            // with it.
            Activate(game, Key, 1002);
        }
        using (var game = Start())
        {
            game.Run("click UIRoot/UILogin/switch");
            game.Run("click UIRoot/UISignIn/scan_key");
            // The login's scan screen is expected to show no button child.
            Assert.DoesNotContain("UIRoot/UIScanKey/button", game.WaitFor("UIRoot/UIScanKey"));
            // This key was never granted in this test, so it is refused before the bound key is
            // tried.
            Scan(game, "RACE1001KEY001");
            Assert.Contains("UIRoot/UIPopupIf/ifText  Text \"序列号无效\"", game.WaitFor("UIPopupIf"));
            game.Run("click UIRoot/UIPopupIf/Button_OK");
            game.Run("wait 2.1");
            Scan(game, Key);
            // Logging in by key lands on the main screen under the first game's user name.
            Assert.Contains("UIRoot/UIMain/userName  Text \"" + name + "\"", game.WaitFor("UIRoot/UIMain/userName", 60));
        }
    }

    [Fact]
    public void ScannedToyCarIsPickedForTheRaceWhenItIsThePlayers()
    {
        using (var game = Start())
        {
            ToLobby(game, "scanner5");
            Activate(game, Key, 1002);
            game.Run("click UIRoot/UIMain/Button_Single");
            game.Run("click UIRoot/UIMapChoose/scroll/MapList/mapItem(Clone)/ButtonSelect");
            game.Run("click UIRoot/UIBuildChoose/Button_Scan");
            // Neither "ab" nor "1003" is a car the player holds: the refusal popup shows and the
            // race's build data keeps car 1001.
            Scan(game, "ab");
            Scan(game, "1003");
            Assert.Contains("UIRoot/UIPopupIf/ifText  Text \"序列号无效\"", game.WaitFor("UIPopupIf"));
            game.Run("click UIRoot/UIPopupIf/Button_OK");
            Assert.Matches("\"carId\" *: *\"1001\"", game.Eval("GameData", "GetInstance", "jsonBuildData").ToString());

            // Car 1002 was activated above, so scanning it picks it for the race.
            Scan(game, "1002");
            string screen = game.WaitFor("UIRoot/UIPopupIf/ifText  Text \"游戏中\"");
            Assert.Contains("UIRoot/UIPopupIf/ifText  Text \"游戏中\"", screen);
            Assert.Matches("\"carId\" *: *\"1002\"", game.Eval("GameData", "GetInstance", "jsonBuildData").ToString());
            game.Run("click UIRoot/UIPopupIf/Button_OK");
            Assert.DoesNotContain("UIScanCarNew", game.WaitForGone("UIScanCarNew"));
        }
    }

    [Fact]
    public void ScannedRoomCodeJoinsTheOnSiteRoomWhereThePlayersMeet()
    {
        using (var first = Start())
        {
            ToLobby(first, "scanner6");
            JoinRoom(first, "1|1|R7Q2");
            // A second game on its own data folder and the same server port, as a second player.
            using (var second = new GameHost(GameHost.NewDataPath(), mPort))
            {
                second.WaitFor("UIRoot/UILogin/Bundle");
                second.Run("wait 0.1");
                string name = Regex.Match(ToLobby(second, "scanner7"), "UIRoot/UIMain/userName  Text \"(\\w+)\"").Groups[1].Value;
                second.Run("click UIRoot/UIMain/Button_Scan");
                // An unknown room code gets a warning and leaves the player on the scan screen,
                // which is closed before JoinRoom starts from the main screen.
                Scan(second, "1|1|WRONG");
                Assert.Contains("UIRoot/UIPopupWarn/warnText  Text \"房间不存在\"", second.WaitFor("UIPopupWarn"));
                second.Run("click UIRoot/UIPopupWarn/Button_OK");
                second.Run("click UIRoot/UIScanKey/Button_Back");
                second.Run("wait 0.1");
                JoinRoom(second, "1|1|R7Q2");

                // The first sees the second player's name in slot 1, and the second's screen also
                // has a name in slot 1 beginning with player.
                Assert.Contains("UIRoot/UIBuildSoloActivity/teamList/1/info/name  Text \"" + name + "\"", first.WaitFor("teamList/1/info/name  Text \"player"));
                Assert.Contains("UIRoot/UIBuildSoloActivity/teamList/1/info/name  Text \"player", second.WaitFor("teamList/1/info/name  Text \"player"));
            }
            first.Run("click UIRoot/UIBuildSoloActivity/Button_Back");
            Assert.DoesNotContain("UIBuildSoloActivity", first.WaitForGone("UIBuildSoloActivity"));
        }
    }

    // Three players who scanned the room's code race each other on the battle server; the race's result asks each for
    // a name and phone for the prize (with the race's points), and it empties the room.
    [Fact]
    public void AFullOnSiteRoomRacesAndItsResultEmptiesTheRoom()
    {
        // The first game uses Start's default folder and the other two new ones, so each has a
        // data folder of its own.
        var games = new[] { Start(), Start(GameHost.NewDataPath()), Start(GameHost.NewDataPath()) };
        try
        {
            for (int i = 0; i < games.Length; i++)
            {
                ToLobby(games[i], "scanner" + (8 + i));
                games[i].captureFramerate = 0;
                JoinRoom(games[i], "1|1|R7Q2");
            }
            var clock = System.Diagnostics.Stopwatch.StartNew();
            // Polls the three in turn, each advancing 0.05 s per round, until all show the user
            // info form's OK button or 120 s of real time pass.
            while (!games.All(g => g.Run("show").Contains("UIRoot/UIActivityUserInfo/Button_OK")) && clock.Elapsed.TotalSeconds < 120)
                foreach (var game in games)
                    game.Run("wait 0.05");
            // Each is then expected to show the form's phone input, which also fails the test if
            // the poll ran out.
            Assert.All(games, g => Assert.Contains("UIRoot/UIActivityUserInfo/input_tel", g.Run("show")));

            // Only the first player fills in and sends the form.
            games[0].Run("type UIRoot/UIActivityUserInfo/input_name 张小明");
            games[0].Run("type UIRoot/UIActivityUserInfo/input_tel 13800000000");
            games[0].Run("click UIRoot/UIActivityUserInfo/Button_OK");
            Assert.Contains("UIRoot/UIMain/Button_Scan", games[0].WaitFor("UIRoot/UIMain/Button_Scan"));
            // Rejoining the same room code after the race: slot 1 still has an empty name 5 s
            // later, so the race left nobody else in the room.
            JoinRoom(games[0], "1|1|R7Q2");
            games[0].Run("wait 5");
            Assert.Contains("UIRoot/UIBuildSoloActivity/teamList/1/info/name  Text \"\"", games[0].Run("show"));
        }
        finally
        {
            // Each started game is disposed whether the test passes or fails.
            foreach (var game in games)
                game.Dispose();
        }
    }

    // Holds the code up to the camera once a scan screen films it (the screen opens a frame or more after its button).
    static void Scan(GameHost game, string code)
    {
        // Retries for up to 20 s of real time, with 0.1 s game waits, while the reply says no
        // camera is filming; after that it returns without failing, leaving the caller's next
        // check to fail.
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (game.Run("scan " + code).Contains("no camera is filming") && clock.Elapsed.TotalSeconds < 20)
            game.Run("wait 0.1");
    }

    static void JoinRoom(GameHost game, string code)
    {
        game.Run("click UIRoot/UIMain/Button_Scan");
        Scan(game, code);
        // The room code opens the room's info screen, whose name must read 线下赛车嘉年华; ready then
        // leads to the room screen showing the car_1001 image.
        string screen = game.WaitFor("UIRoot/UIActivityLocaleInfo/Button_ready");
        Assert.Contains("UIRoot/UIActivityLocaleInfo/name  Text \"线下赛车嘉年华\"", screen);
        game.Run("click UIRoot/UIActivityLocaleInfo/Button_ready");
        Assert.Contains("UIRoot/UIBuildSoloActivity/imageCar  Image \"UI/img/car/car_1001_0\"", game.WaitFor("UIRoot/UIBuildSoloActivity/userName"));
    }

    // The player types a key that the test gave the server and activates its car, keeping the car they race with.
    void Activate(GameHost game, string key, int carId)
    {
        // The key is granted first, since a key the server lacks is refused.
        mServer.AddCarKey(key, carId);
        game.Run("click UIRoot/UIMain/Button_Set");
        game.Run("click UIRoot/UISet/activate/Button_Activate");
        game.Run("type UIRoot/UIInputSerial/input " + key);
        game.Run("click UIRoot/UIInputSerial/Button_OK");
        // For carId 1002 this waits for UIRoot/UIScanAdd1002/Button_Ok.
        game.WaitFor("UIRoot/UIScanAdd" + carId + "/Button_Ok");
        game.Run("click UIRoot/UIScanAdd" + carId + "/Button_Ok");
        game.WaitFor("UIRoot/UIPopupWarn/Button_Back");
        game.Run("click UIRoot/UIPopupWarn/Button_Back");
        game.Run("click UIRoot/UISet/Button_Back");
    }
}
