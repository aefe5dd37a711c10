/*
 * Drives a started game through text commands (show, click, type, wait) and checks the screen dump
 * they return. Each element in the dump is a line made of its path, two spaces, its kind and any
 * quoted text. Where state must last, a test runs two games in sequence on the same data, and the
 * first is disposed before the next starts. The config test edits files under mData between the
 * two games.
 */
using System.IO;
using Xunit;

// The start as the launcher runs it: the login screen, registering, logging in again after a restart of the
// game (not of the server), the lobby, its change-name box, and the branches they rest on.
public class StartTests : GameTests
{
    [Fact]
    public void LoginScreenShowsVersionAndButtons()
    {
        using (var game = Start())
        {
            string screen = game.Run("show");
            // Contains matches a substring of the whole dump, so each assertion only checks that
            // one such line is present.
            Assert.Contains("UIRoot/UILogin/Bundle  Text \"V.103\"", screen);
            Assert.Contains("UIRoot/UILogin/Button_SacnKey  Button", screen);
            Assert.Contains("UIRoot/UILogin/switch  Button", screen);
            Assert.Contains("UIRoot/UILogin/account/Text  Text \"未登录账号\"", screen);
        }
    }

    [Fact]
    public void NewAccountRegistersAfterTheWarningForAShortName()
    {
        using (var game = Start())
        {
            // The two-letter name gets the warning and no lobby; after OK, the same register box
            // takes a longer name.
            string screen = Register(game, "ab");
            Assert.Contains("UIPopupWarn/warnText  Text \"账号格式不正确\"", screen);
            Assert.DoesNotContain("UIMain", screen);

            game.Run("click UIRoot/UIPopupWarn/Button_OK");
            game.Run("type UIRoot/UIregister/input_name racer01");
            game.Run("click UIRoot/UIregister/Button_OK");
            screen = game.WaitFor("UIRoot/UIMain/userName");

            // The quote is left open, so any user name that begins with player passes.
            Assert.Contains("UIRoot/UIMain/userName  Text \"player", screen);
            Assert.Contains("UIRoot/UIMain/pvpinfo/gloryNum  Text \"0\"", screen);
            Assert.Contains("UIRoot/UIMain/Button_Single  Button", screen);
        }
    }

    [Fact]
    public void SameAccountLogsInAgainAfterARestartAndRenames()
    {
        using (var game = Start())
        {
            Register(game, "racer02");
            game.WaitFor("UIRoot/UINGReward/Button_Ok", 60);
            game.Run("click UIRoot/UINGReward/Button_Ok");
            // Back closes the name box that follows the reward, so the rename goes through the
            // lobby's Button_Name instead.
            game.Run("click UIRoot/UIName/Button_Back");
            game.Run("click UIRoot/UIMain/Button_Name");
            game.Run("wait 1");
            game.Run("type UIRoot/UIName/InputField/input Speedy77");
            game.Run("click UIRoot/UIName/Button_OK");
            Assert.Contains("UIRoot/UIMain/userName  Text \"Speedy77\"", game.WaitFor("userName  Text \"Speedy77\""));
        }
        using (var game = Start())
        {
            // The second game on the same data shows the registered account before any login, and
            // Login returns the lobby with the new name.
            Assert.Contains("UIRoot/UILogin/account/Text  Text \"当前账号：racer02\"", game.Run("show"));
            Assert.Contains("UIRoot/UIMain/userName  Text \"Speedy77\"", Login(game));
        }
    }

    [Fact]
    public void WrongPasswordGetsTheServersRefusal()
    {
        using (var game = Start())
            Register(game, "racer03");
        using (var game = Start())
        {
            game.Run("click UIRoot/UILogin/switch");
            game.Run("type UIRoot/UISignIn/input_num wrong12");
            game.Run("click UIRoot/UISignIn/Button_OK");
            string screen = game.WaitFor("UIPopupWarn/warnText");

            Assert.Contains("UIRoot/UIPopupWarn/warnText  Text \"账号或密码错误\"", screen);
            Assert.DoesNotContain("UIMain", screen);
        }
    }

    // A table whose md5 differs from the server's is downloaded again; one whose md5 matches is kept.
    [Fact]
    public void ConfigDownloadFollowsTheMd5s()
    {
        using (var game = Start())
            Register(game, "racer04");
        string dir = Path.Combine(mData, "Config");
        string list = File.ReadAllText(Path.Combine(dir, "GameConfigFile.json"));
        string md5 = SimpleJSON.JSON.Parse(list)["name_config"];
        // Replacing name_config's md5 in the list with stale makes it differ from the server's,
        // while game_config_loading_tip keeps its md5. Both tables are overwritten with small
        // marker content.
        File.WriteAllText(Path.Combine(dir, "GameConfigFile.json"), list.Replace(md5, "stale"));
        File.WriteAllText(Path.Combine(dir, "name_config.json"), "[{\"surname\":\"X\",\"name\":\"Y\"}]");
        File.WriteAllText(Path.Combine(dir, "game_config_loading_tip.json"), "[]");

        using (var game = Start())
        {
            Login(game);
        }

        // After the login the changed table holds the server's content again, the other keeps its
        // [], and the list has the server's md5 back.
        Assert.Contains("快乐的", File.ReadAllText(Path.Combine(dir, "name_config.json")));
        Assert.Equal("[]", File.ReadAllText(Path.Combine(dir, "game_config_loading_tip.json")));
        Assert.Contains(md5, File.ReadAllText(Path.Combine(dir, "GameConfigFile.json")));
    }
}
