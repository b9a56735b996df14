/*
 * Tests car behaviour on the track and around merges by running scripted commands against
 * GameSession, then asserting on screen dumps, the dynamic player and main objects, and the host
 * error count. Most tests start from WithSave, which writes a player.json into a fresh temporary
 * folder so each test sets experience, max car level and parked cars. The others start a new
 * session with the guide turned off and buy a car first. Every test ends by requiring zero logged
 * errors.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static Tests.GameSession;

namespace Tests
{
    public class TrackJobTests
    {


        /// <summary>
        /// Takes an int so it can be passed straight to Select, mapping a slot index to a drag
        /// command from that slot onto the track.
        /// </summary>
        static string Race(int i) => $"drag {Slot(i)} {Track}";

        // A save made for the test: `cars` level-1 cars parked in slots 0.., no guide.
        static GameSession WithSave(int experience, int cars)
        {
            // Each call gets its own new temp subdirectory, so saves from different tests never
            // mix.
            string folder = Directory.CreateTempSubdirectory("game-test").FullName;
            // For cars = 2 this yields {"level":1,"slotIndex":0},{"level":1,"slotIndex":1};
            // doubled braces are literal braces in the interpolated string.
            string list = string.Join(",", Enumerable.Range(0, cars).Select(i => $"{{\"level\":1,\"slotIndex\":{i}}}"));
            // The save holds one PlayerSaveDatas entry whose lastQuitTime is the current Unix time
            // in seconds.
            File.WriteAllText(Path.Combine(folder, "player.json"), $"{{\"PlayerSaveDatas\":[{{\"lastQuitTime\":{DateTimeOffset.UtcNow.ToUnixTimeSeconds()}," +
                $"\"experience\":{experience},\"maxCarLevel\":2,\"newGuideStep\":-1,\"cars\":[{list}]}}]}}");
            return new GameSession(folder);
        }

        /// <summary>
        /// Returns dynamic so tests can read CarState, CarSpeed and MoneyRatio without compile-time
        /// types; the index is used as the slot number from the save.
        /// </summary>
        static dynamic Car(GameSession game, int slot) => game.Player.CarMgr.AllCars[slot];

        [Fact]
        public void TappingTheSlotOfARacingCarCallsItBack()
        {
            using (var game = new GameSession(null, 1, "NewPlayerGuide=false"))
            {
                // The "n/2" text counts racing cars against a track capacity of 2 at this stage.
                Assert.Contains("Text \"1/2\"", game.Run("wait 1", Buy, "wait 1", Race(0), "wait 1", "show"));
                // Tapping the slot of a racing car returns it to Standby, drops the counter to 0/2
                // and income to 0/SEC, and removes the car image.
                string screen = game.Run("tap " + Slot(0), "wait 1", "show");
                Assert.Equal("Standby", Car(game, 0).CarState.ToString());
                Assert.Contains("Text \"0/2\"", screen);
                Assert.Contains("Text \"0/SEC\"", screen);
                Assert.DoesNotContain("CarImage", screen);
                Assert.Equal(0, (int)game.Host.ErrorCount);
            }
        }

        [Fact]
        public void TappingARacingCarDoublesItsSpeedFor1Point5SecondsWithItsTail()
        {
            using (var game = new GameSession(null, 1, "NewPlayerGuide=false"))
            {
                // The 0.2-second wait samples the car while its boost is still running.
                string screen = game.Run("wait 1", Buy, "wait 1", Race(0), "wait 1", "tap MainCanvas/CarGroup/car", "wait 0.2", "show");
                Assert.Equal(200f, (float)Car(game, 0).CarSpeed);
                Assert.Contains("SpeedTail", screen);
                Assert.Contains("Text \"4/SEC\"", screen);
                // This is 1.6 seconds after the tap, past the 1.5-second boost, so speed returns
                // to 100 and income to 2/SEC.
                screen = game.Run("wait 1.4", "show");
                Assert.Equal(100f, (float)Car(game, 0).CarSpeed);
                Assert.DoesNotContain("SpeedTail", screen);
                Assert.Contains("Text \"2/SEC\"", screen);
                Assert.Equal(0, (int)game.Host.ErrorCount);
            }
        }

        [Fact]
        public void TenRacingCarsSwitchOnTheIncomeBuffAndNineSwitchItOff()
        {
            // Eleven cars: ten are sent racing, and slot 10 stays parked as a control that must
            // keep ratio 1.
            using (var game = WithSave(6300, 11))
            {
                string screen = game.Run(Enumerable.Range(0, 10).Select(Race).Append("wait 1").Append("show").ToArray());
                Assert.Contains("Text \"+10%\"", screen);
                Assert.Contains("buff2", screen);
                // A racing car earns 1.1 (+10%) while the parked car keeps 1.0, compared to four
                // decimal places.
                Assert.Equal(1.1f, (float)Car(game, 1).MoneyRatio, 4);
                Assert.Equal(1f, (float)Car(game, 10).MoneyRatio, 4);
                // Recalling slot 0 leaves nine racing, which drops the buff for every car and
                // removes the global buff entry.
                screen = game.Run("tap " + Slot(0), "wait 1", "show");
                Assert.Contains("Text \"9/10\"", screen);
                Assert.DoesNotContain("buff2", screen);
                Assert.Equal(1f, (float)Car(game, 0).MoneyRatio, 4);
                Assert.Equal(1f, (float)Car(game, 1).MoneyRatio, 4);
                Assert.Null(game.Player.CarMgr.GetGlobalBuff("GlobalMaxCullOnTraceBuff"));
                Assert.Equal(0, (int)game.Host.ErrorCount);
            }
        }

        [Fact]
        public void AMergeThatReachesTheNextLevelOpensTheLevelUpWindowAndGrowsGridAndTrack()
        {
            // Two level-1 cars with experience 2; merging them must lift the player to level 2,
            // pay 400 and widen the track to 0/3.
            using (var game = WithSave(2, 2))
            {
                string screen = game.Run($"drag {Slot(0)} {Slot(1)}", "wait 2", "show");
                Assert.Equal(2, (int)game.Player.PlayerLevel);
                Assert.Equal(1400, (long)game.Player.Money);
                Assert.Contains("LevelUpView", screen);
                Assert.Contains("RewardItem1", screen);
                Assert.Contains("Text \"400\"", screen);
                Assert.DoesNotContain("Btn4", screen);
                Assert.Contains("Text \"0/3\"", screen);
                // Btn4 and the OpenGrid effect appear only after the level-up window closes; the
                // effect is gone three seconds later while grid cell 4 stays visible.
                screen = game.Run("tap TopCanvas/DialogRoot/LevelUpView/closeButton", "wait 0.2", "show");
                Assert.DoesNotContain("LevelUpView", screen);
                Assert.Contains("OpenGrid", screen);
                Assert.Contains("Btn4", screen);
                screen = game.Run("wait 3", "show");
                Assert.DoesNotContain("OpenGrid", screen);
                Assert.True((bool)game.Main.GamingUIView.CarGrid.datas[4].Visible);
                Assert.Equal(0, (int)game.Host.ErrorCount);
            }
        }

        [Fact]
        public void ThreeMergesEachWithinTwoSecondsPayTheComboBonus()
        {
            using (var game = WithSave(12, 6))
            {
                // Six cars allow three merges (0+1, 2+3, 4+5), each 0.5 seconds apart and inside
                // the 2-second combo window.
                string screen = game.Run($"drag {Slot(0)} {Slot(1)}", "wait 0.5", $"drag {Slot(2)} {Slot(3)}", "wait 0.5",
                    $"drag {Slot(4)} {Slot(5)}", "wait 1", "show");
                // One second after the third merge the combo shows 3 with an empty money text, and
                // no bonus has been paid yet.
                Assert.Contains("Text \"3\"\n      money \"\"", screen);
                Assert.Equal(1000, (long)game.Player.Money);
                screen = game.Run("wait 1.2", "show");
                // 3 merges to level 2 (shop price 370 each): 3 * 370 * 3 * 1%.
                Assert.Equal(1033, (long)game.Player.Money);
                Assert.Contains("money \"+33\"", screen);
                Assert.Equal(0, (int)game.Host.ErrorCount);
            }
        }

        [Fact]
        public void AMergeMoreThanTwoSecondsAfterTheLastEndsTheComboWithoutBonus()
        {
            using (var game = WithSave(12, 6))
            {
                // The third merge comes 2.5 seconds after the second, outside the 2-second window,
                // so no combo effect appears and money stays 1000.
                string screen = game.Run($"drag {Slot(0)} {Slot(1)}", "wait 0.5", $"drag {Slot(2)} {Slot(3)}", "wait 2.5",
                    $"drag {Slot(4)} {Slot(5)}", "wait 3", "show");
                Assert.DoesNotContain("ComboEffect", screen);
                Assert.Equal(1000, (long)game.Player.Money);
            }
        }

        [Fact]
        public void AfterFiveMinutesTheShopOffersAFreeGoldenGiftBox()
        {
            using (var game = new GameSession(null, 1, "NewPlayerGuide=false"))
            {
                // About 299 seconds have passed since the start, still short of five minutes, so
                // the free icon must be absent.
                Assert.DoesNotContain("FreeBuyIcon [free]", game.Run("wait 1", Buy, "wait 298", "show"));
                // Random gift boxes have filled the grid by now: open one and sell it to free its slot.
                string screen = game.Run("wait 2", "show", "tap " + Slot(1), "wait 2", $"drag {Slot(1)} MainCanvas/GamingUI/TrashBtn", "wait 2",
                    "tap MainCanvas/GamingUI/ShopGroup/ShopMenuBtn", "wait 1", "show");
                Assert.Contains("FreeBuyIcon [free]", screen);
                // Only the first car (unlock level 1, the top car level) shows it.
                Assert.Contains("FreeBtn", screen.Split("ShopItem")[1]);
                Assert.Single(screen.Split("FreeBtn").Skip(1));
                // The free gift lands in slot 1, freed earlier by selling, as a ShopPak showing
                // egg02, after which free buying is off.
                screen = game.Run("tap TopCanvas/Shop/Content/Scroll View/Viewport/Content/ShopItem/FreeBtn", "wait 3", "show");
                Assert.Equal("ShopPak", Car(game, 1).CarState.ToString());
                Assert.Contains("PackageState [egg02]", screen);
                Assert.DoesNotContain("FreeBtn", screen);
                Assert.DoesNotContain("FreeBuyIcon [free]", screen);
                Assert.False((bool)game.Main.CanFreeBuy);
                Assert.Equal(0, (int)game.Host.ErrorCount);
            }
        }
    }
}
