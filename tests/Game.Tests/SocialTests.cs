using System.Collections;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

// The lobby's social screens as players reach them from the launcher's console: mail, the glory ranking, the
// ladder and friends (two accounts on one server are two players). Each account gets a data folder of its own
// and is logged in again after registering, so that its lobby comes without the guide race.
public abstract class SocialTests : GameTests
{
    protected GameHost NewPlayer(string account, out string name)
    {
        return LoggedIn(NewAccount(account), out name);
    }

    // Registers an account in a new data folder; the folder.
    protected string NewAccount(string account)
    {
        string data = GameHost.NewDataPath();
        using (var game = new GameHost(data, mPort))
        {
            game.WaitFor("UIRoot/UILogin/Bundle");
            game.Run("wait 0.1");
            Register(game, account);
        }
        return data;
    }

    // The game started on the data folder and logged in to the lobby; the player's name.
    protected GameHost LoggedIn(string data, out string name)
    {
        var host = new GameHost(data, mPort);
        host.WaitFor("UIRoot/UILogin/Bundle");
        host.Run("wait 0.1");
        name = Regex.Match(Login(host), "UIMain/userName  Text \"(\\w+)\"").Groups[1].Value;
        return host;
    }

    // A player's glory as the server keeps it, set here as race results would set it (a test's own call on the server).
    protected void SetGlory(string name, int glory)
    {
        var users = (IDictionary)typeof(GameServer).GetField("mUsers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mServer);
        foreach (var user in users.Values)
            if ((string)user.GetType().GetField("name").GetValue(user) == name)
                user.GetType().GetField("glory").SetValue(user, glory);
    }
}

public class MailTests : SocialTests
{
    const string Row = "UIRoot/UIMail/scroll/mailList/mailItem(Clone)";

    [Fact]
    public void MailIsReadCollectedOnceDeletedAndKeptForThePlayer()
    {
        string name, data = NewAccount("mailer01");
        int gold;
        using (var game = LoggedIn(data, out name))
        {
            game.Run("click UIRoot/UIMain/Button_Mail");
            string screen = game.WaitFor(Row + "/weidu");
            Assert.Contains("UIRoot/UIMail/mailNum  Text \"2\"", screen);

            // The unread mails come first: the one without an attachment is read and closed, then the gift is first.
            game.Run("click " + Row + "/enterMail");
            screen = game.WaitFor("UIRoot/UIMailopen/word/content");
            Assert.Contains("UIRoot/UIMailopen/head  Text \"赛季说明\"", screen);
            Assert.DoesNotContain("UIMailopen/Button_lingqu", screen);
            game.Run("click UIRoot/UIMailopen/Button_close");
            game.WaitFor(Row + "/yidu");
            game.Run("click " + Row + "/enterMail");
            screen = game.WaitFor("UIRoot/UIMailopen/word/content");
            Assert.Contains("UIRoot/UIMailopen/head  Text \"新手礼包\"", screen);
            Assert.Contains("attachmentItem(Clone)/name  Text \"金币\"", screen);
            Assert.Contains("attachmentItem(Clone)/cost  Text \"500\"", screen);

            gold = (int)game.Eval("GameData", "GetInstance", "gold") + 500;
            game.Run("click UIRoot/UIMailopen/Button_lingqu");
            screen = game.WaitFor("UIRoot/UIMailReceive/List/Item(Clone)");
            Assert.Contains("UIRoot/UIMailReceive/Button_Back  Text \"领取成功\"", screen);
            Assert.Contains("UIRoot/UIMailReceive/List/Item(Clone)/cost  Text \"20\"", screen);
            Assert.Equal(gold, (int)game.Eval("GameData", "GetInstance", "gold"));

            // Both read now: collecting all finds nothing more, and the first is deleted.
            game.Run("click UIRoot/UIMailReceive/Button_close");
            game.Run("wait 0.5");
            game.Run("click UIRoot/UIMail/Button_lingqu");
            Assert.Contains("UIRoot/UIPopupInfo/infoText  Text \"没有奖励\"", game.WaitFor("UIPopupInfo"));
            game.Run("click " + Row + "/enterMail");
            game.WaitFor("UIRoot/UIMailopen/word/content");
            game.Run("click UIRoot/UIMailopen/Button_del");
            game.WaitFor("UIRoot/UIPopupInfo/infoText  Text \"操作成功\"");
            Assert.Contains("UIRoot/UIMail/mailNum  Text \"1\"", game.WaitFor("mailNum  Text \"1\""));
        }
        using (var game = LoggedIn(data, out name))
        {
            // The server keeps the player's mails as they were left (nothing new, the deleted one gone) and the gold.
            Assert.Equal(gold, (int)game.Eval("GameData", "GetInstance", "gold"));
            Assert.DoesNotContain("UIRoot/UIMain/Button_Mail", game.Run("show"));
            game.Run("click UIRoot/UIMain/Button_Set");
            game.Run("click UIRoot/UISet/Button_mail");
            string screen = game.WaitFor(Row + "/yidu");
            Assert.Contains("UIRoot/UIMail/mailNum  Text \"1\"", screen);
        }
    }

    [Fact]
    public void CollectAllGivesEveryAttachmentOnce()
    {
        string name;
        using (var game = NewPlayer("mailer03", out name))
        {
            int gem = (int)game.Eval("GameData", "GetInstance", "gem");
            game.Run("click UIRoot/UIMain/Button_Set");
            game.Run("click UIRoot/UISet/Button_mail");
            game.WaitFor(Row + "/weidu");
            game.Run("click UIRoot/UIMail/Button_lingqu");
            string screen = game.WaitFor("UIRoot/UIMailReceive/List/Item(Clone)");
            Assert.Contains("UIRoot/UIMailReceive/List/Item(Clone)/cost  Text \"500\"", screen);
            Assert.Equal(gem + 20, (int)game.Eval("GameData", "GetInstance", "gem"));

            game.Run("click UIRoot/UIMailReceive/Button_close");
            game.Run("click UIRoot/UIMail/Button_lingqu");
            Assert.Contains("UIRoot/UIPopupInfo/infoText  Text \"没有奖励\"", game.WaitFor("UIPopupInfo"));
            Assert.Equal(gem + 20, (int)game.Eval("GameData", "GetInstance", "gem"));
        }
    }
}

public class RankTests : SocialTests
{
    [Fact]
    public void RankingListsTheServersPlayersByGloryWithThePlayersOwnRow()
    {
        string first, second, third;
        NewPlayer("ranker01", out first).Dispose();
        NewPlayer("ranker02", out second).Dispose();
        SetGlory(first, 2500);
        using (var game = NewPlayer("ranker03", out third))
        {
            SetGlory(third, 1500);
            game.Run("click UIRoot/UIMain/Button_Rank");
            string screen = game.WaitFor("other_rank_item2/name");
            const string list = "UIRoot/UIRanking/rank_content/gloryRank/gloryList/content/other_rank_item";
            Assert.Contains(list + "0/num1  Image", screen);
            Assert.Contains(list + "0/name  Text \"" + first + "\"", screen);
            Assert.Contains(list + "0/glory  Text \"2500\"", screen);
            Assert.Contains(list + "0/Groryicon  Image \"UI/img/glory/glory_2\"", screen);
            Assert.Contains(list + "1/name  Text \"" + third + "\"", screen);
            Assert.Contains(list + "1/Groryicon  Image \"UI/img/glory/glory_1\"", screen);
            Assert.Contains(list + "2/name  Text \"" + second + "\"", screen);
            Assert.Contains(list + "2/glory  Text \"0\"", screen);

            const string self = "UIRoot/UIRanking/rank_content/gloryRank/self_rank_item";
            Assert.Contains(self + "/2  Image", screen);
            Assert.Contains(self + "/name  Text \"" + third + "\"", screen);
            Assert.Contains(self + "/glory  Text \"1500\"", screen);
            // No activity yet: its tab has no name and stays on the glory list.
            Assert.Contains("UIRoot/UIRanking/ButtonAct/name  Text \"\"", screen);
            game.Run("click UIRoot/UIRanking/ButtonAct");
            Assert.Contains(self + "/2  Image", game.Run("show"));
        }
    }

    [Fact]
    public void LadderShowsThePlayersTierAndEachTiersSeasonReward()
    {
        string name, data = NewAccount("climber01");
        LoggedIn(data, out name).Dispose();
        SetGlory(name, 1500);
        using (var game = LoggedIn(data, out name))
        {
            game.Run("click UIRoot/UIMain/pvpinfo");
            game.Run("wait 0.5");
            string screen = game.WaitFor("UIRoot/UITiantixinxi/jindu/num2");
            Assert.Contains("UIRoot/UITiantixinxi/jindu/num1  Text \"1000\"", screen);
            Assert.Contains("UIRoot/UITiantixinxi/jindu/num2  Text \"2000\"", screen);
            Assert.Contains("UIRoot/UITiantixinxi/jindu/zhizhen/num  Text \"1500\"", screen);
            Assert.Contains("ladder_page(Clone)/ImageLadder/font  Text \"王者\"", screen);
            Assert.Contains("UIRoot/UITiantixinxi/left  Button", screen);
            game.Run("click UIRoot/UITiantixinxi/Reward/Prize_Button");
            screen = game.Run("show");
            Assert.Contains("UIRoot/UITiantixinxi/Reward/Prize/0/num  Text \"1000\"", screen);
            Assert.Contains("UIRoot/UITiantixinxi/Reward/Prize/1/num  Text \"10\"", screen);

            // A swipe turns to the next tier: its reward, without the player's progress; the last tier has no right arrow.
            game.Run("drag UIRoot/UITiantixinxi/ladder_scroll_list -100 0");
            game.Run("wait 1");
            screen = game.Run("show");
            Assert.Contains("UIRoot/UITiantixinxi/Reward/Prize/0/num  Text \"2000\"", screen);
            Assert.Contains("UIRoot/UITiantixinxi/Reward/Prize/1/num  Text \"30\"", screen);
            Assert.DoesNotContain("UIRoot/UITiantixinxi/jindu", screen);
            game.Run("drag UIRoot/UITiantixinxi/ladder_scroll_list -100 0");
            game.Run("wait 1");
            screen = game.Run("show");
            Assert.Contains("UIRoot/UITiantixinxi/Reward/Prize/0/num  Text \"5000\"", screen);
            Assert.DoesNotContain("UIRoot/UITiantixinxi/right", screen);
            game.Run("click UIRoot/UITiantixinxi/Button_OK");
            game.Run("wait 0.1");
            Assert.DoesNotContain("UITiantixinxi", game.Run("show"));
        }
    }
}
