/*
 * The abstract base gives its test classes helpers over the shared server: NewAccount registers
 * and closes a game, LoggedIn opens another on that folder and reads the user name off the main
 * screen, NewPlayer does both, Answered runs a game until its requests are answered, and SetGlory
 * writes glory straight into the server's user records by reflection. MailTests, RankTests and
 * FriendTests build on these, keeping either a folder (to log in again and see what the server
 * kept) or a live game per player. FriendTests runs two or three games at once, so each action is
 * followed by a wait on the screen that should answer it.
 */
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

// The lobby's social screens as players reach them from the launcher's console: mail, the glory ranking, the
// ladder and friends (two accounts on one server are two players). Each account gets a data folder of its own
// and is logged in again after registering, so that its lobby comes without the guide race.
public abstract class SocialTests : GameTests
{
    /// <summary>
    /// The caller owns the returned game and disposes it.
    /// </summary>
    protected GameHost NewPlayer(string account, out string name)
    {
        return LoggedIn(NewAccount(account), out name);
    }

    // Registers an account in a new data folder; the folder.
    protected string NewAccount(string account)
    {
        string data = GameHost.NewDataPath();
        // The registering game is disposed before the folder is returned, so LoggedIn later starts
        // a fresh game on the folder.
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
        // The name is the run of word characters in the main screen's userName text; without a
        // match the name comes back empty.
        name = Regex.Match(Login(host), "UIMain/userName  Text \"(\\w+)\"").Groups[1].Value;
        return host;
    }

    // Runs the game until no request waits for its answer (the wait screen is gone).
    protected static void Answered(GameHost game)
    {
        // At least one 0.1 s wait runs; it then stops once the dump no longer contains httpWait,
        // or after 20 s of real time without failing.
        var clock = Stopwatch.StartNew();
        do
            game.Run("wait 0.1");
        while (game.Run("show").Contains("httpWait") && clock.Elapsed.TotalSeconds < 20);
    }

    // A player's glory as the server keeps it, set here as race results would set it (a test's own call on the server).
    protected void SetGlory(string name, int glory)
    {
        // Reads the server's private mUsers field by reflection as a non-generic IDictionary; if
        // the field is renamed, GetField returns null and the GetValue call on it throws.
        var users = (IDictionary)typeof(GameServer).GetField("mUsers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mServer);
        // Each user whose public name field matches gets the glory; with no match nothing changes
        // and nothing is raised.
        foreach (var user in users.Values)
            if ((string)user.GetType().GetField("name").GetValue(user) == name)
                user.GetType().GetField("glory").SetValue(user, glory);
    }
}

public class MailTests : SocialTests
{
    /// <summary>
    /// Every mail row has this same path; the clicks below land on the top row, which the order the
    /// test checks relies on.
    /// </summary>
    const string Row = "UIRoot/UIMail/scroll/mailList/mailItem(Clone)";

    [Fact]
    public void MailIsReadCollectedOnceDeletedAndKeptForThePlayer()
    {
        // The folder is kept so the second login below sees what the server stored.
        string name, data = NewAccount("mailer01");
        int gold;
        using (var game = LoggedIn(data, out name))
        {
            game.Run("click UIRoot/UIMain/Button_Mail");
            // Waits for a row's weidu child before checking that two mails are counted.
            string screen = game.WaitFor(Row + "/weidu");
            Assert.Contains("UIRoot/UIMail/mailNum  Text \"2\"", screen);

            // The unread mails come first: the one without an attachment is read and closed, then the gift is first.
            game.Run("click " + Row + "/enterMail");
            screen = game.WaitFor("UIRoot/UIMailopen/word/content");
            Assert.Contains("UIRoot/UIMailopen/head  Text \"赛季说明\"", screen);
            // This mail has no collect button, and Answered lets its request finish before it is
            // closed.
            Assert.DoesNotContain("UIMailopen/Button_lingqu", screen);
            Answered(game);
            game.Run("click UIRoot/UIMailopen/Button_close");
            // The read row then shows yidu, which is waited for before the gift is opened.
            game.WaitFor(Row + "/yidu");
            game.Run("click " + Row + "/enterMail");
            screen = game.WaitFor("UIRoot/UIMailopen/word/content");
            Assert.Contains("UIRoot/UIMailopen/head  Text \"新手礼包\"", screen);
            Assert.Contains("attachmentItem(Clone)/name  Text \"金币\"", screen);
            Assert.Contains("attachmentItem(Clone)/cost  Text \"500\"", screen);

            // Expected gold is taken before collecting: current gold plus the 500 the attachment
            // shows.
            gold = (int)game.Eval("GameData", "GetInstance", "gold") + 500;
            game.Run("click UIRoot/UIMailopen/Button_lingqu");
            screen = game.WaitFor("UIRoot/UIMailReceive/List/Item(Clone)");
            Assert.Contains("UIRoot/UIMailReceive/Button_Back  Text \"领取成功\"", screen);
            // The receipt also lists an item of 20; the collect-all test sees the same gift raise
            // gems by 20.
            Assert.Contains("UIRoot/UIMailReceive/List/Item(Clone)/cost  Text \"20\"", screen);
            Assert.Equal(gold, (int)game.Eval("GameData", "GetInstance", "gold"));

            // Both read now: collecting all finds nothing more, and the first is deleted.
            game.Run("click UIRoot/UIMailReceive/Button_close");
            Answered(game);
            // With every attachment collected, collect-all finds nothing and shows the 没有奖励 popup.
            game.Run("click UIRoot/UIMail/Button_lingqu");
            Assert.Contains("UIRoot/UIPopupInfo/infoText  Text \"没有奖励\"", game.WaitFor("UIPopupInfo"));
            game.Run("click " + Row + "/enterMail");
            game.WaitFor("UIRoot/UIMailopen/word/content");
            // Deleting the open mail leaves one, and mailNum is waited for since it changes only
            // after the answer.
            game.Run("click UIRoot/UIMailopen/Button_del");
            game.WaitFor("UIRoot/UIPopupInfo/infoText  Text \"操作成功\"");
            Assert.Contains("UIRoot/UIMail/mailNum  Text \"1\"", game.WaitFor("mailNum  Text \"1\""));
        }
        using (var game = LoggedIn(data, out name))
        {
            // The server keeps the player's mails as they were left (nothing new, the deleted one gone) and the gold.
            Assert.Equal(gold, (int)game.Eval("GameData", "GetInstance", "gold"));
            // On this login the main screen has no mail button, so the list is reached through
            // Settings.
            Assert.DoesNotContain("UIRoot/UIMain/Button_Mail", game.Run("show"));
            game.Run("click UIRoot/UIMain/Button_Set");
            game.Run("click UIRoot/UISet/Button_mail");
            // The one left is the read mail, shown with yidu.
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
            // Gems are read before collect-all, which must give the gift's 20 once: the second try
            // below adds nothing.
            int gem = (int)game.Eval("GameData", "GetInstance", "gem");
            game.Run("click UIRoot/UIMain/Button_Set");
            game.Run("click UIRoot/UISet/Button_mail");
            game.WaitFor(Row + "/weidu");
            game.Run("click UIRoot/UIMail/Button_lingqu");
            string screen = game.WaitFor("UIRoot/UIMailReceive/List/Item(Clone)");
            // The receipt lists the gift's 500 gold item.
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
        // These two games close at once, since only the names are needed; the second player keeps
        // glory 0.
        NewPlayer("ranker01", out first).Dispose();
        NewPlayer("ranker02", out second).Dispose();
        // Glory is written on the server before the ranking is requested, so the list is expected
        // as 2500, 1500, 0.
        SetGlory(first, 2500);
        using (var game = NewPlayer("ranker03", out third))
        {
            // Set after this player's login, and still seen by the ranking request below.
            SetGlory(third, 1500);
            game.Run("click UIRoot/UIMain/Button_Rank");
            // Waits until the third row (index 2) is drawn.
            string screen = game.WaitFor("other_rank_item2/name");
            const string list = "UIRoot/UIRanking/rank_content/gloryRank/gloryList/content/other_rank_item";
            Assert.Contains(list + "0/num1  Image", screen);
            Assert.Contains(list + "0/name  Text \"" + first + "\"", screen);
            Assert.Contains(list + "0/glory  Text \"2500\"", screen);
            // The icon follows glory: glory_2 at 2500 here, glory_1 at 1500 below.
            Assert.Contains(list + "0/Groryicon  Image \"UI/img/glory/glory_2\"", screen);
            Assert.Contains(list + "1/name  Text \"" + third + "\"", screen);
            Assert.Contains(list + "1/Groryicon  Image \"UI/img/glory/glory_1\"", screen);
            Assert.Contains(list + "2/name  Text \"" + second + "\"", screen);
            Assert.Contains(list + "2/glory  Text \"0\"", screen);

            const string self = "UIRoot/UIRanking/rank_content/gloryRank/self_rank_item";
            // The player's own row holds an image named 2, matching their second place in the
            // list.
            Assert.Contains(self + "/2  Image", screen);
            Assert.Contains(self + "/name  Text \"" + third + "\"", screen);
            Assert.Contains(self + "/glory  Text \"1500\"", screen);
            Assert.Contains("UIRoot/UIRanking/ButtonAct/name  Text \"城市计时赛\"", screen);
            game.Run("click UIRoot/UIRanking/ButtonAct");
            // The activity's own ranking, empty while nobody has raced it.
            screen = game.WaitFor("UIRoot/UIRanking/ButtonAct1/name");
            Assert.Contains("UIRoot/UIRanking/tip  Image", screen);
            Assert.DoesNotContain("gloryRank", screen);
        }
    }

    [Fact]
    public void LadderShowsThePlayersTierAndEachTiersSeasonReward()
    {
        string name, data = NewAccount("climber01");
        // This login only yields the name that SetGlory looks up, since NewAccount returns just
        // the folder.
        LoggedIn(data, out name).Dispose();
        // Set while no game runs, so the next login's lobby carries 1500.
        SetGlory(name, 1500);
        using (var game = LoggedIn(data, out name))
        {
            string screen = OpenLadder(game);
            // 1500 lies in the tier from 1000 to 2000, and the pointer shows 1500.
            Assert.Contains("UIRoot/UITiantixinxi/jindu/num1  Text \"1000\"", screen);
            Assert.Contains("UIRoot/UITiantixinxi/jindu/num2  Text \"2000\"", screen);
            Assert.Contains("UIRoot/UITiantixinxi/jindu/zhizhen/num  Text \"1500\"", screen);
            Assert.Contains("ladder_page(Clone)/ImageLadder/font  Text \"王者\"", screen);
            Assert.Contains("UIRoot/UITiantixinxi/left  Button", screen);
            // The tier's rewards: 1000 in the first slot and 10 in the second.
            game.Run("click UIRoot/UITiantixinxi/Reward/Prize_Button");
            screen = game.Run("show");
            Assert.Contains("UIRoot/UITiantixinxi/Reward/Prize/0/num  Text \"1000\"", screen);
            Assert.Contains("UIRoot/UITiantixinxi/Reward/Prize/1/num  Text \"10\"", screen);

            // A swipe turns to the next tier: its reward, without the player's progress; the last tier has no right arrow.
            game.Run("drag UIRoot/UITiantixinxi/ladder_scroll_list -100 0");
            // The drag of -100 in x above is the swipe; 1 s of game time passes before the next
            // dump.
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
        // Past the last tier's bound, the top tier's bar runs from its bound to the player's glory.
        SetGlory(name, 4500);
        using (var game = LoggedIn(data, out name))
        {
            string screen = OpenLadder(game);
            Assert.Contains("UIRoot/UITiantixinxi/jindu/num1  Text \"3000\"", screen);
            // With 4500, for example, the bar runs from 3000 to 4500.
            Assert.Contains("UIRoot/UITiantixinxi/jindu/num2  Text \"4500\"", screen);
        }
    }

    static string OpenLadder(GameHost game)
    {
        // Opens the ladder from the main screen's pvpinfo and returns the dump once jindu/num2 is
        // shown.
        game.Run("click UIRoot/UIMain/pvpinfo");
        game.Run("wait 0.5");
        return game.WaitFor("UIRoot/UITiantixinxi/jindu/num2");
    }
}

public class FriendTests : SocialTests
{
    // The player finds the other by name and asks them to be friends.
    static void Ask(GameHost game, string name)
    {
        Find(game, name);
        // The add button sits in a row named after the player searched for.
        game.Run("click UIRoot/UIFriendSelect/ItemList/" + name + "/Button_Add");
        game.WaitFor("UIPopupInfo/infoText  Text \"操作成功\"");
    }

    // The player searches the other's name from the friends screen: the search's result.
    static string Find(GameHost game, string name)
    {
        // Opens the friends screen only when it is not already up, so Find also works from the
        // friends screen, as the asker's second search does.
        if (!game.Run("show").Contains("UIRoot/UIFriendInvite"))
            game.Run("click UIRoot/UIMain/Button_Friend");
        game.WaitFor("UIRoot/UIFriendInvite/addFriend");
        game.Run("click UIRoot/UIFriendInvite/addFriend");
        game.WaitFor("UIRoot/UIAddFriend/input");
        game.Run("type UIRoot/UIAddFriend/input " + name);
        game.Run("click UIRoot/UIAddFriend/Button_OK");
        // Returns the dump once that name's add button shows.
        return game.WaitFor("UIRoot/UIFriendSelect/ItemList/" + name + "/Button_Add");
    }

    [Fact]
    public void FriendRequestFromOneAccountIsAcceptedByTheOther()
    {
        string asker, other;
        using (var a = NewPlayer("friend01", out asker))
        using (var b = NewPlayer("friend02", out other))
        {
            Ask(a, other);

            // The other player is told with their next answer: the popup and the marks on the friends button.
            b.Run("click UIRoot/UIMain/Button_Friend");
            string screen = b.WaitFor("UIRoot/UIani_FriendAdd/name");
            Assert.Contains("UIRoot/UIani_FriendAdd/name  Text \"" + asker + "\"", screen);
            Assert.Contains("UIRoot/UIMain/Button_Friend/tipFriend  Image", screen);
            Assert.Contains("UIRoot/UIFriendInvite/Button_Friend/tip_friend  Image", b.WaitFor("tip_friend"));
            // The popup is dismissed with No, and the request is accepted from the request list
            // instead.
            b.Run("click UIRoot/UIani_FriendAdd/Button_No");
            b.Run("click UIRoot/UIFriendInvite/Button_Friend");
            screen = b.WaitFor("UIRoot/UIAddFriendOpen/InviteList/Item(Clone)/name");
            Assert.Contains("UIRoot/UIAddFriendOpen/InviteList/Item(Clone)/name  Text \"" + asker + "\"", screen);
            b.Run("click UIRoot/UIAddFriendOpen/InviteList/Item(Clone)/Button_OK");
            b.WaitFor("UIPopupWarn/warnText  Text \"操作成功\"");
            b.Run("click UIRoot/UIPopupWarn/Button_OK");
            b.Run("click UIRoot/UIAddFriendOpen/Button_Back");
            screen = b.WaitFor("UIRoot/UIFriendInvite/List/" + asker + "/Name");
            // The new friend's row carries New and a free image, and the request mark is gone.
            Assert.Contains("UIRoot/UIFriendInvite/List/" + asker + "/New", screen);
            Assert.Contains("UIRoot/UIFriendInvite/List/" + asker + "/free  Image", screen);
            Assert.DoesNotContain("tip_friend", screen);

            // The asker is told, and finds the other among friends; asking again is refused.
            a.Run("click UIRoot/UIFriendInvite/return");
            // The asker leaves and reopens the friends screen to see the new friend.
            a.Run("click UIRoot/UIMain/Button_Friend");
            screen = a.WaitFor("UIRoot/UIFriendInvite/List/" + other + "/Name");
            Assert.Contains("UIRoot/UIPopupInfo/infoText  Text \"已添加" + other + "为好友\"", a.WaitFor("已添加"));
            // Searching for the friend again shows 好友 on the add button, and clicking it is
            // refused.
            Assert.Contains("ItemList/" + other + "/Button_Add/word  Text \"好友\"", Find(a, other));
            a.Run("click UIRoot/UIFriendSelect/ItemList/" + other + "/Button_Add");
            Assert.Contains("UIRoot/UIPopupWarn/warnText  Text \"对方已是你的好友\"", a.WaitFor("UIPopupWarn"));
        }
    }

    [Fact]
    public void FriendsDetailsBlacklistAndDeleteAreKeptByTheServer()
    {
        string asker, other;
        using (var a = NewPlayer("friend03", out asker))
        using (var b = NewPlayer("friend04", out other))
        {
            Ask(a, other);

            // Accepted from the popup while the request list is open: the list's row is then out of date.
            b.Run("click UIRoot/UIMain/Button_Friend");
            // b waits for both the popup's OK and the friends screen, then opens the request list
            // before answering the popup.
            b.WaitFor("UIRoot/UIani_FriendAdd/Button_OK");
            b.WaitFor("UIRoot/UIFriendInvite/Button_Friend");
            b.Run("click UIRoot/UIFriendInvite/Button_Friend");
            b.WaitFor("UIRoot/UIAddFriendOpen/InviteList/Item(Clone)/Button_OK");
            b.Run("click UIRoot/UIani_FriendAdd/Button_OK");
            b.WaitFor("UIPopupInfo/infoText  Text \"操作成功\"");
            // Clicking the list's stale row after the popup's acceptance gets 好友不存在.
            b.Run("click UIRoot/UIAddFriendOpen/InviteList/Item(Clone)/Button_OK");
            Assert.Contains("UIRoot/UIPopupWarn/warnText  Text \"好友不存在\"", b.WaitFor("UIPopupWarn/warnText"));
            b.Run("click UIRoot/UIPopupWarn/Button_OK");
            b.Run("click UIRoot/UIAddFriendOpen/Button_Back");

            // The friend's details: the car with its attributes from its levels.
            string row = "UIRoot/UIFriendInvite/List/" + asker;
            // b opens the friend's details from the asker's row.
            b.WaitFor(row + "/Button");
            b.Run("click " + row + "/Button");
            string screen = b.WaitFor("UIRoot/UIFriendDelete/friendname");
            Assert.Contains("UIRoot/UIFriendDelete/friendname  Text \"" + asker + "\"", screen);
            Assert.Contains("UIRoot/UIFriendDelete/carName  Text \"闪电\"", screen);
            Assert.Contains("UIRoot/UIFriendDelete/skillLevel/car_attrt_hp/word  Text \"耐久\"", screen);
            // Shows hp as 100 of 200, with the 100 in a white color tag.
            Assert.Contains("UIRoot/UIFriendDelete/skillLevel/car_attrt_hp/num  Text \"<color=#ffffffff>100/</color>200\"", screen);

            b.Run("click UIRoot/UIFriendDelete/Button_Blacklist");
            // Blacklisting disables its button.
            Assert.Contains("UIRoot/UIFriendDelete/Button_Blacklist  Button (disabled)", b.WaitFor("(disabled)"));
            b.Run("click UIRoot/UIFriendDelete/Button_Back");
            screen = b.WaitFor(row + "/Black");
            // In b's list the row shows Black and no Invite.
            Assert.DoesNotContain(row + "/Invite", screen);

            // The blacklist is the player's own: the other still sees a friend they may invite.
            a.Run("click UIRoot/UIFriendInvite/return");
            a.Run("click UIRoot/UIMain/Button_Friend");
            screen = a.WaitFor("UIRoot/UIFriendInvite/List/" + other + "/Invite");
            Assert.DoesNotContain("UIRoot/UIFriendInvite/List/" + other + "/Black", screen);

            // Deleted by one, gone for both.
            b.Run("click " + row + "/Button");
            // b deletes from the details screen; the asker then reopens its friends screen and
            // finds none.
            b.WaitFor("UIRoot/UIFriendDelete/Button_Delete");
            b.Run("click UIRoot/UIFriendDelete/Button_Delete");
            b.WaitFor("UIPopupInfo/infoText  Text \"操作成功\"");
            a.Run("click UIRoot/UIFriendInvite/return");
            a.Run("click UIRoot/UIMain/Button_Friend");
            Assert.Contains("UIRoot/UIFriendInvite/nofriendtxt  Text \"没有好友\"", a.WaitFor("nofriendtxt"));
        }
    }

    [Fact]
    public void RequestsRefusedAllOrOneByOneLeaveNoFriendAndMayBeSentAgain()
    {
        string first, second, asked;
        using (var a = NewPlayer("friend05", out first))
        using (var c = NewPlayer("friend06", out second))
        using (var b = NewPlayer("friend07", out asked))
        {
            // Every request row shares this path.
            const string open = "UIRoot/UIAddFriendOpen/InviteList/Item(Clone)";
            // Two requests to the same player, first's and then second's.
            Ask(a, asked);
            Ask(c, asked);
            b.Run("click UIRoot/UIMain/Button_Friend");
            b.WaitFor("UIRoot/UIFriendInvite/Button_Friend");
            b.Run("click UIRoot/UIFriendInvite/Button_Friend");
            // Waits until the later request, second's, is listed before AllNo.
            b.WaitFor(open + "/name  Text \"" + second + "\"");
            b.Run("click UIRoot/UIAddFriendOpen/Button_AllNo");
            b.WaitFor("UIPopupInfo/infoText  Text \"操作成功\"");
            Answered(b);
            // After Answered, no request row is left.
            Assert.DoesNotContain(open, b.Run("show"));
            b.Run("click UIRoot/UIAddFriendOpen/Button_AllYes");
            // AllYes with no requests left shows 没有可邀请的好友.
            Assert.Contains("UIRoot/UIPopupInfo/infoText  Text \"没有可邀请的好友\"", b.WaitFor("没有可邀请的好友"));

            // Both ask again, now second first.
            Ask(c, asked);
            Ask(a, asked);
            b.Run("click UIRoot/UIAddFriendOpen/Button_Back");
            b.Run("click UIRoot/UIFriendInvite/Button_Friend");
            // Waits for first's row and checks that second's is listed too.
            Assert.Contains(open + "/name  Text \"" + second + "\"", b.WaitFor(open + "/name  Text \"" + first + "\""));
            // The row path matches both rows; this No refuses second's request, the one sent
            // first, as the check after Answered shows.
            b.Run("click " + open + "/Button_No");
            b.WaitFor("UIPopupWarn/warnText  Text \"操作成功\"");
            b.Run("click UIRoot/UIPopupWarn/Button_OK");
            Answered(b);
            Assert.DoesNotContain(open + "/name  Text \"" + second + "\"", b.Run("show"));
            // AllYes accepts what is left, first's request.
            b.Run("click UIRoot/UIAddFriendOpen/Button_AllYes");
            b.WaitFor("UIPopupInfo/infoText  Text \"操作成功\"");
            b.Run("click UIRoot/UIAddFriendOpen/Button_Back");
            // The friends list is shown again once the requests' popups are closed.
            for (int i = 0; i < 4; i++)
            {
                // Four rounds of No on the request popup, one per request this test sent, each
                // followed by 0.1 s.
                b.Run("click UIRoot/UIani_FriendAdd/Button_No");
                b.Run("wait 0.1");
            }
            string screen = b.WaitFor("UIRoot/UIFriendInvite/List/" + first + "/Name");
            Assert.Contains("UIRoot/UIFriendInvite/List/" + first + "/Name", screen);
            // Only first became a friend: second's row is absent.
            Assert.DoesNotContain("UIRoot/UIFriendInvite/List/" + second, screen);
        }
    }
}
