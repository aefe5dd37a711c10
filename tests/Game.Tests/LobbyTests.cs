using Xunit;

// What every lobby screen rests on, as a player reaches it from the launcher's console: pages turned by a swipe,
// and the messages the server hands out (the operator's notice in the marquee).
public class LobbyTests : GameTests
{
    [Fact]
    public void GuidePagesTurnByDragAndCloseOnTheLastPage()
    {
        using (var game = Start())
        {
            ToLobby(game, "racer11");
            game.Run("click UIRoot/UIMain/Button_NewGuide");
            string screen = game.WaitFor("UIRoot/UINewGuide/boot_scroll_page_list");
            Assert.Contains("ImageBoot  Image \"UI/img/NewGuide/2\"", screen);
            Assert.DoesNotContain("UIRoot/UINewGuide/Button_OK", screen);

            // A swipe right on the first page stays there. A swipe left reaches the last page, the
            // only one with OK.
            game.Run("drag UIRoot/UINewGuide/boot_scroll_page_list/BootContainer/boot_page(Clone) 100 0");
            Assert.DoesNotContain("UIRoot/UINewGuide/Button_OK", game.Run("show"));
            game.Run("drag UIRoot/UINewGuide/boot_scroll_page_list/BootContainer/boot_page(Clone) -100 0");
            Assert.Contains("UIRoot/UINewGuide/Button_OK  Button", game.Run("show"));
            game.Run("click UIRoot/UINewGuide/Button_OK");
            game.Run("wait 0.1");
            Assert.DoesNotContain("UINewGuide", game.Run("show"));
        }
    }

    [Fact]
    public void OperatorsNoticeRunsInTheMarqueeAfterLoginForItsTime()
    {
        // The notice comes after a login, so the account is made first.
        using (var game = Start())
            ToLobby(game, "racer12");
        using (var game = Start())
        {
            Login(game);
            string screen = game.WaitFor("UIRoot/HorseRaceLamp/content");
            Assert.Contains("UIRoot/HorseRaceLamp/content  Text \"欢迎来到赛车世界！", screen);
            // The notice is shown for less than 11 s of game time.
            game.Run("wait 11");
            Assert.DoesNotContain("HorseRaceLamp", game.Run("show"));
        }
    }
}
