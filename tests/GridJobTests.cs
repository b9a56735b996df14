// The grid, shop and track jobs, each played through the host as a player would.
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.GameSession;

namespace Tests
{
    public class GridJobTests
    {
        /// <summary>
        /// Dragging a car onto this button sells it; the sell test shows it pays unless the car is
        /// the last one left.
        /// </summary>
        private const string Trash = "MainCanvas/GamingUI/TrashBtn";

        /// <summary>
        /// Builds a drag command from the path Slot gives for index from to any target path, which
        /// may be another slot, Track, Trash or a background object.
        /// </summary>
        private static string Drag(int from, string to) => "drag " + Slot(from) + " " + to;

        /// <summary>
        /// Each grid test gets a session with a null folder, so a new save folder, with 1 as second
        /// argument and the new-player guide off.
        /// </summary>
        private static GameSession NewGame() => new GameSession(null, 1, "NewPlayerGuide=false");

        /// <summary>The level of the car in a slot, 0 for none.</summary>
        private static int Level(GameSession game, int slot)
        {
            // Read through dynamic, since the car's type is only known at run time; an empty slot
            // gives null.
            dynamic car = game.Player.CarMgr.GetCarByIndex(slot);
            return car == null ? 0 : (int)car.Level;
        }

        /// <summary>
        /// Counts non-overlapping literal matches; Regex.Escape keeps brackets and quotes in texts
        /// such as "CarIcon [car_01]" from acting as pattern syntax.
        /// </summary>
        private static int Count(string screen, string text) => Regex.Matches(screen, Regex.Escape(text)).Count;

        [Fact]
        public void QuickBuyPutsACarInTheFirstFreeSlotOrShowsWhyNot()
        {
            using (var game = NewGame())
            {
                // The first buy fills slot 0 and leaves 800; the button then shows 214 as the next
                // price.
                string screen = game.Run("wait 1", Buy, "wait 2", "show");
                Assert.Equal(1, Level(game, 0));
                Assert.Equal(800, (long)game.Player.Money);
                Assert.Contains("Text \"800\"", screen);
                Assert.Contains("Price \"214\"", screen);
                // Three more buys fill slots 1 to 3 and spend 687 in all (800 to 113); the fifth
                // press spends nothing and shows the no-more-cultivate-dish image instead.
                screen = game.Run(Buy, Buy, Buy, "wait 2", Buy, "wait 0.5", "show");
                Assert.Equal(1, Level(game, 3));
                Assert.Contains("Img [no-more-cultivate-dish]", screen);
                Assert.Equal(113, (long)game.Player.Money);
                // Merging slot 0 into slot 1 frees slot 0, but 113 is below the next price, so the
                // buy shows no-money and slot 0 stays empty.
                screen = game.Run(Drag(0, Slot(1)), "wait 3", Buy, "wait 0.5", "show");
                Assert.Contains("Img [no-money]", screen);
                Assert.Equal(0, Level(game, 0));
                Assert.Equal(113, (long)game.Player.Money);
                // Each test ends by checking that the host counted no errors while the session
                // ran.
                Assert.Equal(0, (int)game.Host.ErrorCount);
            }
        }

        [Fact]
        public void ShopWindowListsTheCarsBuysTheSecondOnceUnlockedAndCloses()
        {
            const string content = "TopCanvas/Shop/Content/";
            // The save holds money 1000, top level 6, no cars, guide step -1 and a quit time of
            // now, so almost no offline time has passed at start.
            string folder = Directory.CreateTempSubdirectory("game-test").FullName;
            File.WriteAllText(Path.Combine(folder, "player.json"), "{\"PlayerSaveDatas\":[{\"lastQuitTime\":"
                + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ",\"newGuideStep\":-1,\"money\":1000,\"maxCarLevel\":6,\"cars\":[]}]}");
            using (var game = new GameSession(folder, 1, "NewPlayerGuide=false"))
            {
                string screen = game.Run("wait 1", "tap MainCanvas/GamingUI/ShopGroup/ShopMenuBtn", "wait 1", "show");
                // 30 shop items with 28 buy buttons off leaves two buyable; the shown 370 is the
                // price the buy below pays.
                Assert.Equal(30, Count(screen, "ShopItem"));
                Assert.Contains("Label \"370\"", screen);
                Assert.Equal(28, Count(screen, "BuyBtn (off)"));
                Assert.Contains("UnlockLevelTex \"7\"", screen);
                // Buying the second item puts a level 2 car in slot 0 and takes 370 (1000 to 630);
                // its label then rises to 434.
                screen = game.Run("tap " + content + "Scroll View/Viewport/Content/ShopItem#2/BuyBtn", "wait 1.5", "show");
                Assert.Equal(2, Level(game, 0));
                Assert.Equal(630, (long)game.Player.Money);
                Assert.Contains("MoneyNum \"630\"", screen);
                Assert.Contains("Label \"434\"", screen);
                screen = game.Run("tap " + content + "CloseBtn", "wait 1", "show");
                Assert.DoesNotContain("ShopItem", screen);
                Assert.Equal(0, (int)game.Host.ErrorCount);
            }
        }

        [Fact]
        public void MergeMakesTheNextLevelAndANewTopOpensTheNewCarWindowWhileOtherLevelsSwap()
        {
            string folder = Directory.CreateTempSubdirectory("game-test").FullName;
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // Slots 0, 1 and 3 hold level 1 cars and slot 2 a level 2 car; the top level is 2 and
            // experience 4.
            File.WriteAllText(Path.Combine(folder, "player.json"), "{\"PlayerSaveDatas\":[{\"lastQuitTime\":" + now
                + ",\"newGuideStep\":-1,\"experience\":4,\"maxCarLevel\":2,\"cars\":[{\"level\":1,\"slotIndex\":0},"
                + "{\"level\":1,\"slotIndex\":1},{\"level\":2,\"slotIndex\":2},{\"level\":1,\"slotIndex\":3}]}]}");
            using (var game = new GameSession(folder, 1, "NewPlayerGuide=false"))
            {
                // 0.1 s into the merge the CarMerge effect runs and only slot 2 shows a car_02
                // icon; after 3 s slot 1 holds a second level 2 car, slot 0 is empty and
                // experience is 6.
                string screen = game.Run("wait 1", Drag(0, Slot(1)), "wait 0.1", "show");
                Assert.Contains("CarMerge", screen);
                Assert.Equal(1, Count(screen, "CarIcon [car_02]"));
                screen = game.Run("wait 3", "show");
                Assert.Equal(2, Count(screen, "CarIcon [car_02]"));
                Assert.Equal(new[] { 0, 2 }, new[] { Level(game, 0), Level(game, 1) });
                Assert.Equal(6, (int)game.Player.Experience);
                // Level 2 is not above the saved top level 2, so no new-car window opens.
                Assert.DoesNotContain("NewCarShow", screen);
                // Merging the two level 2 cars makes level 3 in slot 2, a new top, which opens the
                // new-car window with car_03.
                screen = game.Run(Drag(1, Slot(2)), "wait 3", "show");
                Assert.Equal(3, Level(game, 2));
                Assert.Contains("newCarImage [car_03]", screen);
                // Dropping the level 1 car of slot 3 on the level 3 car swaps them instead of
                // merging; experience stands at 10 after the second merge and the swap.
                screen = game.Run("tap TopCanvas/DialogRoot/NewCarShow/closeButton", Drag(3, Slot(2)), "wait 1", "show");
                Assert.Equal(new[] { 1, 3 }, new[] { Level(game, 2), Level(game, 3) });
                Assert.Equal(10, (int)game.Player.Experience);
                Assert.Equal(0, (int)game.Host.ErrorCount);
            }
        }

        [Fact]
        public void MoveToAnEmptySlotAndDropOnTheBackgroundSendsBack()
        {
            using (var game = NewGame())
            {
                // Dragging onto an empty slot moves the car: slot 0 empties and slot 3 takes the
                // level 1 car.
                game.Run("wait 1", Buy, "wait 1", Drag(0, Slot(3)), "wait 0.5");
                Assert.Equal(new[] { 0, 1 }, new[] { Level(game, 0), Level(game, 3) });
                // A drop on the background shows the tmpFlyObj copy flying back; a second later it
                // is gone and the car is still in slot 3.
                string screen = game.Run(Drag(3, "StaticCanvas/Background"), "show");
                Assert.Contains("tmpFlyObj", screen);
                screen = game.Run("wait 1", "show");
                Assert.DoesNotContain("tmpFlyObj", screen);
                Assert.Equal(1, Level(game, 3));
                Assert.Equal(2, Count(screen, "CarIcon [car_01]")); // slot 3 and the quick-buy button
                Assert.Equal(0, (int)game.Host.ErrorCount);
            }
        }

        [Fact]
        public void SellPaysTheCarsPriceButNotForTheLastCar()
        {
            using (var game = NewGame())
            {
                // Two buys leave 586: 800 after the first, minus 214 for the second.
                game.Run("wait 1", Buy, Buy, "wait 2");
                // Selling slot 0 adds 50 (586 to 636), shown as the MakeMoneyEffect text.
                string screen = game.Run(Drag(0, Trash), "wait 1.5", "show");
                Assert.Equal(0, Level(game, 0));
                Assert.Equal(636, (long)game.Player.Money);
                Assert.Contains("MakeMoneyEffect\n      Text \"50\"", screen);
                // Slot 1 now holds the only car, so the sale is refused: the car stays and money
                // stays 636.
                game.Run( Drag(1, Trash), "wait 1");
                Assert.Equal(1, Level(game, 1));
                Assert.Equal(636, (long)game.Player.Money);
                Assert.Equal(0, (int)game.Host.ErrorCount);
            }
        }

        [Fact]
        public void RacingCarsPayEachLapAndFillTheTrack()
        {
            using (var game = NewGame())
            {
                // Three buys leave 358 (800, minus 214, minus 228), and the track counter reads
                // 0/2.
                string screen = game.Run("wait 1", Buy, Buy, Buy, "wait 2", "show");
                Assert.Contains("Text \"0/2\"", screen);
                Assert.Equal(0, Count(screen, "StarArrowBtn (off)"));
                // The first two cars fill the two track places and their slots' star buttons go
                // off; the third drop is refused with the no-place-on-the-track image and that car
                // stays parked.
                screen = game.Run(Drag(0, Track), Drag(1, Track), "wait 0.2", Drag(2, Track), "wait 0.2", "show");
                Assert.Contains("Text \"2/2\"", screen);
                Assert.Equal(2, Count(screen, "StarArrowBtn (off)"));
                // Two level 1 cars at 2 a second each show as 4/SEC.
                Assert.Contains("Text \"4/SEC\"", screen);
                Assert.Equal(2, Count(screen, "CarImage [racingcar_01]"));
                Assert.Equal(2, Count(screen, "state [racing]")); // on the racing cars' slots, not the parked one's
                Assert.Contains("Img [no-place-on-the-track]", screen);
                Assert.Equal(2, (int)game.Player.RacingCarNum);
                Assert.Equal(358, (long)game.Player.Money);
                // The view of the slot 0 car on the track; its position is boxed before the wait
                // so the later value can be compared with it by value.
                dynamic view = game.Main.CarGroup.GetRacingCarView(game.Player.CarMgr.GetCarByIndex(0));
                object from = view.transform.position;
                screen = game.Run("wait 5", "show");
                Assert.NotEqual(from, (object)view.transform.position); // on along the loop
                // Five seconds at 4 a second add 20 (358 to 378), paid as two lap rewards of 10.
                Assert.Equal(378, (long)game.Player.Money);
                Assert.Equal(2, Count(screen, "MakeMoneyEffect"));
                Assert.Contains("Text \"10\"", screen);
                Assert.Equal(0, (int)game.Host.ErrorCount);
            }
        }
    }
}
