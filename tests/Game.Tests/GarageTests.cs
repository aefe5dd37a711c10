/*
 * Plays the garage, girls, props, shop and payment screens from the lobby through GameHost's
 * console, against the server fixture from GameTests, and checks the amounts they show. Most tests
 * run two games in turn on the same data folder. The first registers with ToLobby and spends; the
 * second logs the saved account in with Login and checks that the change is still there. A new
 * account starts with 1000 gold and 100 gems, and the assertions count from these. The payment
 * tests read the order id from Purchase and mark it paid on mServer between games, so the goods
 * should appear only in a game started after that.
 */
using System.Text.RegularExpressions;
using Xunit;

// The garage, the girls, the props, the shop and the payments as a player reaches them from the lobby at the
// launcher's console, each showing what the server computed; money paid for real arrives only once a test has
// marked its order paid.
public class GarageTests : GameTests
{
    [Fact]
    public void GaragePagesToALockedCarWhosePriceLeadsToTheShopAndRenamesTheOwnedCarFreeOnce()
    {
        using (var game = Start())
        {
            ToLobby(game, "garage01");
            // The garage opens on the owned car, whose OK button shows disabled.
            Assert.Contains("UIRoot/UICarChoose/Button_OK  Button (disabled)", OpenGarage(game));
            // The first rename is offered free. Once applied, the new name shows as the car's
            // name.
            game.Run("click UIRoot/UICarChoose/Button_Name");
            game.Run("wait 0.5");
            Assert.Contains("UIRoot/UIName/free  Text", game.Run("show"));
            game.Run("type UIRoot/UIName/InputField/input Thunder01");
            game.Run("click UIRoot/UIName/Button_OK");
            game.WaitFor("UIRoot/UICarChoose/car_name  Text \"Thunder01\"");

            // Dragging the page list by 100 to the left shows the next car, a locked one. Its
            // unlock button carries a price of 30 and it has no OK button.
            game.Run("drag UIRoot/UICarChoose/car_scroll_page_list -100 0");
            string screen = game.Run("show");
            Assert.Contains("UIRoot/UICarChoose/car_name  Text \"猎豹\"", screen);
            Assert.Contains("UIRoot/UICarChoose/Button_Deblock/cost  Text \"30\"", screen);
            Assert.DoesNotContain("UIRoot/UICarChoose/Button_OK", screen);
            // The price leads to the shop's car tab, which lists that car at the same fee of 30.
            game.Run("click UIRoot/UICarChoose/Button_Deblock");
            screen = game.WaitFor("UIRoot/ShopRoot/Content/item(Clone)/obj");
            Assert.Contains("UIRoot/ShopRoot/shopButtonCar/tableCar", screen);
            Assert.Contains("UIRoot/ShopRoot/Content/item(Clone)/obj  Text \"猎豹\"", screen);
            Assert.Contains("UIRoot/ShopRoot/Content/item(Clone)/fee_num  Text \"30\"", screen);
        }
        // Second game on the same data folder: the new name was kept, and a second rename is no
        // longer free but costs 50.
        using (var game = Start())
        {
            Login(game);
            Assert.Contains("UIRoot/UICarChoose/car_name  Text \"Thunder01\"", OpenGarage(game));
            game.Run("click UIRoot/UICarChoose/Button_Name");
            game.Run("wait 0.5");
            string screen = game.Run("show");
            Assert.DoesNotContain("UIRoot/UIName/free", screen);
            Assert.Contains("UIRoot/UIName/info/cost  Text \"50\"", screen);
        }
    }

    [Fact]
    public void UpgradeRaisesTheAttributeForTheGoldOfTheNextLevelsRow()
    {
        using (var game = Start())
        {
            ToLobby(game, "garage02");
            OpenUpgrade(game);
            string screen = game.Run("show");
            // Before the upgrade the attribute reads 900 and the next level costs 100 gold.
            Assert.Contains("UIRoot/UIIntensify/progress/v/3/pointer/num  Text \"900\"", screen);
            Assert.Contains("UIRoot/UIIntensify/Button_Intensify/cost  Text \"100\"", screen);
            game.Run("click UIRoot/UIIntensify/Button_Intensify");
            // After one upgrade the attribute reads 915, gold falls from 1000 to 900 and the next
            // level costs 200.
            screen = game.WaitFor("pointer/num  Text \"915\"");
            Assert.Contains("UIRoot/UIMain/UIDataInfo/textGold  Text \"900\"", screen);
            Assert.Contains("UIRoot/UIIntensify/Button_Intensify/cost  Text \"200\"", screen);
        }
        using (var game = Start())
        {
            Login(game);
            OpenUpgrade(game);
            // After a fresh login the attribute shows 915 out of its top value 1050, so the level
            // was kept.
            Assert.Contains("UIRoot/UIIntensify/car_attr/car_attrt_v/num  Text \"<color=#ffffffff>915/</color>1050\"", game.Run("show"));
        }
    }

    [Fact]
    public void UpgradeStopsAtTheTopLevelAndIsRefusedWithoutGold()
    {
        using (var game = Start())
        {
            ToLobby(game, "garage03");
            // Five gold purchases at 1000 each raise the starting 1000 gold to 6000.
            for (int i = 0; i < 5; i++)
                BuyGold(game);
            Assert.Contains("UIRoot/UIMain/UIDataInfo/textGold  Text \"6000\"", game.Run("show"));
            // BuyGold leaves the shop open, so it is closed before the garage is entered.
            game.Run("click UIRoot/ShopRoot/Button_Back");
            OpenUpgrade(game);
            // Level i costs 100·(i−1) gold, so after reaching level i the gold is 6000 −
            // 50·i·(i−1). That is 5900 at level 2, 5700 at level 3 and 500 at level 11. Waiting
            // for each exact amount keeps one tap per level.
            for (int i = 2; i <= 11; i++)
            {
                game.Run("click UIRoot/UIIntensify/Button_Intensify");
                game.WaitFor("UIRoot/UIMain/UIDataInfo/textGold  Text \"" + (6000 - 50 * i * (i - 1)) + "\"");
            }
            string screen = game.Run("show");
            // At level 11 the attribute reads 1050, the max marker shows and the upgrade button is
            // gone.
            Assert.Contains("UIRoot/UIIntensify/progress/v/3/pointer/num  Text \"1050\"", screen);
            Assert.Contains("UIRoot/UIIntensify/intensifyMax", screen);
            Assert.DoesNotContain("UIRoot/UIIntensify/Button_Intensify", screen);

            // Switching to hp: its upgrades cost 100 and then 200, taking gold from 500 to 400 and
            // then 200. The third needs more than the 200 left, so the popup refuses it, and hp
            // stays at 120 and gold at 200.
            game.Run("click UIRoot/UIIntensify/car_attr/car_attrt_hp");
            game.Run("click UIRoot/UIIntensify/Button_Intensify");
            game.WaitFor("UIRoot/UIMain/UIDataInfo/textGold  Text \"400\"");
            // Two seconds of game time pass between taps, after each new gold amount has shown.
            game.Run("wait 2");
            game.Run("click UIRoot/UIIntensify/Button_Intensify");
            game.WaitFor("UIRoot/UIMain/UIDataInfo/textGold  Text \"200\"");
            game.Run("wait 2");
            game.Run("click UIRoot/UIIntensify/Button_Intensify");
            screen = game.WaitFor("UIRoot/UIPopupInfo/infoText  Text \"货币不足\"");
            Assert.Contains("UIRoot/UIIntensify/progress/hp/1/pointer/num  Text \"120\"", screen);
            Assert.Contains("UIRoot/UIMain/UIDataInfo/textGold  Text \"200\"", screen);
        }
    }

    [Fact]
    public void PaintIsUnlockedWithGemsWornAndTheSkinScreenOpensOnIt()
    {
        using (var game = Start())
        {
            ToLobby(game, "garage04");
            OpenGarage(game);
            game.Run("click UIRoot/UICarChoose/Button_CarSkin");
            game.Run("wait 0.5");
            // The right arrow moves to the next paint, which adds 20 to the attribute's 900 and
            // whose unlock asks for 100 gems in a confirm popup.
            game.Run("click UIRoot/UICarSkin/right");
            string screen = game.Run("show");
            Assert.Contains("UIRoot/UICarSkin/Name/word  Text \"海洋蓝\"", screen);
            Assert.Contains("UIRoot/UICarSkin/skillLevel/car_attrt_v/num  Text \"<color=#ffffffff>900</color><size=41> +20</size>\"", screen);
            game.Run("click UIRoot/UICarSkin/Button_unlock");
            Assert.Contains("UIRoot/UIPopupIf/ifText  Text \"需要解锁：100钻石\"", game.Run("show"));
            game.Run("click UIRoot/UIPopupIf/Button_OK");
            // After the confirm, gems fall from 100 to 0, the unlock button disappears and OK
            // shows disabled, as for the paint already worn.
            screen = game.WaitFor("UIRoot/UIPopupInfo/infoText  Text \"操作成功\"");
            Assert.Contains("UIRoot/UIMain/UIDataInfo/gem/textGem  Text \"0\"", screen);
            Assert.Contains("UIRoot/UICarSkin/Button_OK  Button (disabled)", screen);
            Assert.DoesNotContain("UIRoot/UICarSkin/Button_unlock", screen);
        }
        using (var game = Start())
        {
            Login(game);
            // In the next game the garage shows that paint's car image, and the skin screen opens
            // on it with OK still disabled.
            Assert.Contains("UIRoot/UICarChoose/ImageCar  Image \"UI/img/car/car_1001_1\"", OpenGarage(game));
            game.Run("click UIRoot/UICarChoose/Button_CarSkin");
            string screen = game.Run("show");
            Assert.Contains("UIRoot/UICarSkin/Name/word  Text \"海洋蓝\"", screen);
            Assert.Contains("UIRoot/UICarSkin/Button_OK  Button (disabled)", screen);
        }
    }

    [Fact]
    public void AGirlIsUnlockedWithGemsAndPickedForTheRaces()
    {
        using (var game = Start())
        {
            ToLobby(game, "garage05");
            game.Run("click UIRoot/UIMain/Button_nvlang");
            // The girl screen opens on the first girl's skill. A drag shows the next girl, locked
            // at 100 gems.
            game.WaitFor("UIRoot/UIGirlChoose/skill/skill_name  Text \"闪电冲刺\"");
            game.Run("drag UIRoot/UIGirlChoose/girl_scroll_page_list -100 0");
            string screen = game.Run("show");
            Assert.Contains("UIRoot/UIGirlChoose/skill/skill_name  Text \"冰冻\"", screen);
            Assert.Contains("UIRoot/UIGirlChoose/Button_Deblock/cost  Text \"100\"", screen);
            game.Run("click UIRoot/UIGirlChoose/Button_Deblock");
            game.Run("click UIRoot/UIPopupIf/Button_OK");
            // Button_Ok showing its image marks the unlock, and gems drop from 100 to 0.
            screen = game.WaitFor("UIRoot/UIGirlChoose/Button_Ok  Button  Image");
            Assert.Contains("UIRoot/UIMain/UIDataInfo/gem/textGem  Text \"0\"", screen);
            // Picking her is checked in the next game: the map choice's build screen shows her
            // skill.
            game.Run("click UIRoot/UIGirlChoose/Button_Ok");
            game.WaitFor("UIRoot/UIGirlChoose/girl_choose");
        }
        using (var game = Start())
        {
            Login(game);
            Assert.Contains("UIRoot/UIBuildChoose/skillName  Text \"冰冻\"", ChooseMap(game));
        }
    }

    [Fact]
    public void AfterARaceALockedPropIsBoughtAndChosenForTheRaces()
    {
        using (var game = Start())
        {
            ToLobby(game, "garage06");
            // One single race from the map choice. Its result screen offers the promotion, and
            // from there the props screen opens.
            ChooseMap(game);
            game.Run("click UIRoot/UIBuildChoose/Button_Ok");
            game.WaitFor("UIRoot/UIOverLevelInfo/UIPromote/Button", 60);
            game.Run("click UIRoot/UIOverLevelInfo/UIPromote/Button");
            game.Run("click UIRoot/UIOverLevelInfo/UIPromote/AD/Button_Props");
            // The slot under Content/3 holds a locked prop costing 50 gems, while the slot under
            // Content/0 carries the default flag.
            string item = "UIRoot/UIPropChoose/Content/3/prop_item(Clone)";
            string screen = game.WaitFor(item + "/cost");
            Assert.Contains(item + "/lock", screen);
            Assert.Contains(item + "/cost  Text \"50\"", screen);
            Assert.Contains("UIRoot/UIPropChoose/Content/0/prop_item(Clone)/defaultFlag/Text  Text \"默认\"", screen);
            game.Run("click " + item);
            game.Run("click UIRoot/UIPropChoose/propInfo2/Button_Click");
            // Confirming leaves 50 of the 100 gems and takes the lock and the mask off the slot.
            game.Run("click UIRoot/UIPopupIf/Button_OK");
            screen = game.WaitFor("UIRoot/UIPopupWarn/warnText  Text \"恭喜护盾解锁成功\"");
            Assert.Contains("UIRoot/UIMain/UIDataInfo/gem/textGem  Text \"50\"", screen);
            Assert.DoesNotContain(item + "/lock", screen);
            Assert.DoesNotContain(item + "/mask", screen);
            game.Run("click UIRoot/UIPopupWarn/Button_OK");
            game.Run("click UIRoot/UIPropChoose/Button_Back");
            // WaitForGone returns once the props screen has closed.
            Assert.DoesNotContain("UIPropChoose", game.WaitForGone("UIPropChoose"));
        }
        using (var game = Start())
        {
            Login(game);
            // In the next game the selected props, as JSON, are these four ids in this order, and
            // the bought prop's entry in jsonPropLock is 0.
            Assert.Equal("[\"12004\",\"12001\",\"12002\",\"12003\"]", game.Eval("PropManager", "GetInstance", "GetSelectPropJson").ToString());
            Assert.Contains("\"12003\":0", game.Eval("GameData", "GetInstance", "jsonPropLock").ToString());
        }
    }

    [Fact]
    public void GoldIsBoughtWithGemsUntilTheGemsAreTooFew()
    {
        using (var game = Start())
        {
            ToLobby(game, "garage07");
            // The gold button opens the shop on its gold tab, whose item gives 1000 gold for 10
            // gems after a confirm.
            game.Run("click UIRoot/UIMain/UIDataInfo/Button_Gold");
            string screen = game.WaitFor("UIRoot/ShopRoot/Content/item(Clone)/fee_num");
            Assert.Contains("UIRoot/ShopRoot/shopButtonGold/tableGold", screen);
            Assert.Contains("UIRoot/ShopRoot/Content/item(Clone)/obj_num  Text \"1000\"", screen);
            game.Run("click UIRoot/ShopRoot/Content/item(Clone)");
            Assert.Contains("UIRoot/UIPopupWarn/warnText  Text \"是否花费 10 钻石 购买 1000 金币?\"", game.Run("show"));
            game.Run("click UIRoot/UIPopupWarn/Button_OK");
            // After the first purchase gold is 1000 + 1000 = 2000 and gems 100 − 10 = 90.
            screen = game.WaitFor("UIRoot/UIMain/UIDataInfo/textGold  Text \"2000\"");
            Assert.Contains("UIRoot/UIMain/UIDataInfo/gem/textGem  Text \"90\"", screen);
            // Nine more purchases make gold 2000 + 9·1000 = 11000 and gems 90 − 9·10 = 0. The next
            // tap is refused by the popup and neither count changes.
            for (int i = 0; i < 9; i++)
                BuyGold(game);
            game.Run("click UIRoot/ShopRoot/Content/item(Clone)");
            screen = game.WaitFor("UIRoot/UIPopupInfo/infoText  Text \"货币不足\"");
            Assert.Contains("UIRoot/UIMain/UIDataInfo/textGold  Text \"11000\"", screen);
            Assert.Contains("UIRoot/UIMain/UIDataInfo/gem/textGem  Text \"0\"", screen);
        }
    }

    [Fact]
    public void GemsBoughtWithMoneyComeOnlyAfterTheOrderIsMarkedPaid()
    {
        string order;
        using (var game = Start())
        {
            ToLobby(game, "garage08");
            // The first-charge offer leads to the shop's gem tab, whose first item gives 60 gems
            // for a fee of 6.
            game.Run("click UIRoot/UIMain/Button_ADFirst_Charge");
            game.Run("click UIRoot/ADFirstRecharge/Button_Recharge");
            game.WaitFor("UIRoot/ShopRoot/shopButtonGem/tableGem");
            game.Run("click UIRoot/ShopRoot/Content/item(Clone)");
            string screen = game.Run("show");
            Assert.Contains("UIRoot/UIPayMenu/com_num  Text \"60\"", screen);
            Assert.Contains("UIRoot/UIPayMenu/fee_num  Text \"6元\"", screen);
            game.Run("click UIRoot/UIPayMenu/Button_WX");
            // Paying yields an order id of pay followed by digits. Gems stay at 100 and no
            // purchase popup shows while the order is unpaid.
            order = OrderId(game);
            Assert.Matches("^pay\\d+$", order);
            screen = game.Run("show");
            Assert.Contains("UIRoot/UIMain/UIDataInfo/gem/textGem  Text \"100\"", screen);
            Assert.DoesNotContain("UIPopupMsg", screen);
        }
        using (var game = Start())
        {
            // After a fresh login, two seconds later, the first-charge button and the 100 gems are
            // unchanged.
            string screen = Login(game);
            game.Run("wait 2");
            Assert.Contains("UIRoot/UIMain/Button_ADFirst_Charge  Button", game.Run("show"));
            Assert.Contains("UIRoot/UIMain/UIDataInfo/gem/textGem  Text \"100\"", game.Run("show"));
        }
        // MarkPaid succeeds once; a second call on the same order returns false.
        Assert.True(mServer.MarkPaid(order));
        Assert.False(mServer.MarkPaid(order));
        // The login after marking shows the purchase popup with 60, gems at 100 + 60 = 160 and the
        // first-charge button gone.
        using (var game = Start())
        {
            Login(game);
            string screen = game.WaitFor("UIRoot/UIPopupMsg/obj_text");
            Assert.Contains("UIRoot/UIPopupMsg/msgText  Text \"购买成功\"", screen);
            Assert.Contains("UIRoot/UIPopupMsg/obj_text  Text \"60\"", screen);
            Assert.Contains("UIRoot/UIMain/UIDataInfo/gem/textGem  Text \"160\"", screen);
            Assert.DoesNotContain("Button_ADFirst_Charge", screen);
        }
    }

    [Fact]
    public void ACarBoughtWithMoneyComesOnceItsOrderIsMarkedPaidAndRacesWhenPicked()
    {
        string order;
        using (var game = Start())
        {
            ToLobby(game, "garage09");
            OpenGarage(game);
            // Pages to the locked car and follows its price into the shop. The purchase asks to
            // confirm, costs 30 and is paid with the other payment button.
            game.Run("drag UIRoot/UICarChoose/car_scroll_page_list -100 0");
            game.Run("click UIRoot/UICarChoose/Button_Deblock");
            game.WaitFor("UIRoot/ShopRoot/Content/item(Clone)/obj");
            game.Run("click UIRoot/ShopRoot/Content/item(Clone)");
            Assert.Contains("UIRoot/UIPopupWarn/warnText  Text \"购买赛车猎豹？\"", game.Run("show"));
            game.Run("click UIRoot/UIPopupWarn/Button_OK");
            Assert.Contains("UIRoot/UIPayMenu/fee_num  Text \"30元\"", game.Run("show"));
            game.Run("click UIRoot/UIPayMenu/Button_Ali");
            order = OrderId(game);
            // Until the order is paid, the player still owns only one car.
            Assert.Equal(1, (int)game.Eval("CarManager", "GetInstance", "GetCarCount"));
        }
        Assert.True(mServer.MarkPaid(order));
        using (var game = Start())
        {
            Login(game);
            // After the order is marked, the login shows the car arriving in the popup.
            string screen = game.WaitFor("UIRoot/UIPopupMsg/obj_text");
            Assert.Contains("UIRoot/UIPopupMsg/obj_text  Text \"猎豹\"", screen);
            game.Run("click UIRoot/UIPopupMsg/Button_OK");
            OpenGarage(game);
            // Pages to the new car and selects it; OK turning disabled shows it is the chosen car.
            game.Run("drag UIRoot/UICarChoose/car_scroll_page_list -100 0");
            game.Run("click UIRoot/UICarChoose/Button_OK");
            game.WaitFor("UIRoot/UICarChoose/Button_OK  Button (disabled)");
            game.Run("click UIRoot/UICarChoose/Button_Back");
            Assert.Contains("UIRoot/UIBuildChoose/carName  Text \"猎豹\"", ChooseMap(game));
            game.Run("click UIRoot/UIBuildChoose/Button_Ok");
            game.WaitFor("UIRoot/UIInGame/Rank/rankText");
            // In the race, the player's car id read through the PVP manager chain is 1002.
            Assert.Equal(1002, (int)game.Eval("PVPMgrProvider", "Get", "GetMgr", "GetMyCarInfo", "GetCarId"));
        }
    }

    [Fact]
    public void TestDriveFromTheLobbyRunsARaceToItsResultAndBack()
    {
        using (var game = Start())
        {
            ToLobby(game, "garage10");
            // The lobby's test drive offers a car, races it, and ends with a screen reporting
            // 9500m.
            game.Run("click UIRoot/UIMain/Button_GuideGame");
            game.WaitFor("UIRoot/UICarTry/guide1/car");
            game.Run("click UIRoot/UICarTry/guide1/car");
            game.WaitFor("UIRoot/UIInGame/Rank/rankText");
            string screen = game.WaitFor("UIRoot/UIGuideOver/Button_Ok", 60);
            Assert.Contains("UIRoot/UIGuideOver/dis/num  Text \"9500m\"", screen);
            // Ok returns to the lobby with an info popup, the test drive button still present and
            // no race UI left.
            game.Run("click UIRoot/UIGuideOver/Button_Ok");
            screen = game.Run("show");
            Assert.Contains("UIRoot/UIPopupInfo/infoText  Text \"试驾这辆赛车\"", screen);
            Assert.Contains("UIRoot/UIMain/Button_GuideGame  Button", screen);
            Assert.DoesNotContain("UIInGame", screen);
        }
    }

    /// <summary>
    /// Opens the garage from the lobby and returns the screen once its Back button is up.
    /// </summary>
    static string OpenGarage(GameHost game)
    {
        game.Run("click UIRoot/UIMain/Button_saiche");
        return game.WaitFor("UIRoot/UICarChoose/Button_Back");
    }

    /// <summary>
    /// Taps single play and picks the first map in the list, returning the build screen where the
    /// car and skill names show before the race starts.
    /// </summary>
    static string ChooseMap(GameHost game)
    {
        game.Run("click UIRoot/UIMain/Button_Single");
        game.Run("click UIRoot/UIMapChoose/scroll/MapList/mapItem(Clone)/ButtonSelect");
        return game.WaitFor("UIRoot/UIBuildChoose/Button_Ok");
    }

    /// <summary>
    /// Enters the upgrade screen through the garage's Intensify button and returns once the upgrade
    /// button is up. Callers read the screen themselves.
    /// </summary>
    static void OpenUpgrade(GameHost game)
    {
        game.Run("click UIRoot/UIMain/Button_Car");
        game.WaitFor("UIRoot/UICarChoose/Button_Intensify");
        game.Run("click UIRoot/UICarChoose/Button_Intensify");
        game.WaitFor("UIRoot/UIIntensify/Button_Intensify");
    }

    // One gold item of the shop's gold tab, confirmed; the shop stays open.
    static void BuyGold(GameHost game)
    {
        // Opens the shop only when it is not already on screen, so repeated calls reuse the open
        // shop.
        if (!game.Run("show").Contains("UIRoot/ShopRoot"))
            game.Run("click UIRoot/UIMain/UIDataInfo/Button_Gold");
        // Reads the current gold from the screen, so the wait below expects exactly 1000 more.
        // With no match the value is empty and int.Parse throws.
        string gold = Regex.Match(game.WaitFor("UIRoot/ShopRoot/Content/item(Clone)/fee_num"), "textGold  Text \"(\\d+)\"").Groups[1].Value;
        game.Run("click UIRoot/ShopRoot/Content/item(Clone)");
        game.Run("click UIRoot/UIPopupWarn/Button_OK");
        game.WaitFor("textGold  Text \"" + (int.Parse(gold) + 1000) + "\"");
        // Two seconds of game time pass after each purchase before the next tap.
        game.Run("wait 2");
    }

    // The order the pay server made for the tapped payment, once its answer has come (real time, not game time).
    static string OrderId(GameHost game)
    {
        // Polls in real time for up to 20 seconds and returns null if no order id came.
        var clock = System.Diagnostics.Stopwatch.StartNew();
        string order;
        // Asks Purchase's instance for GetOrderId each round, one game step apart, until it is not
        // null.
        while ((order = (string)game.Eval("Purchase", "GetInstance", "GetOrderId")) == null && clock.Elapsed.TotalSeconds < 20)
            game.Run("wait 0.1");
        return order;
    }
}
