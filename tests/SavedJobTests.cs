/*
 * Checks what survives a quit and a new start, and what a start or a resume pays for the time
 * away. Each test plays a session, often ends it with quit, edits its player.json where needed and
 * opens the same folder again. Race buys cars and puts the car of slot 0 on the track, EditSave
 * and Saved rewrite or read a number in the save by regular expression, and Bgm asks the audio
 * manager, found by reflection, whether a music path is playing.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.GameSession;

namespace Tests
{
    public class SavedJobTests
    {
        /// <summary>
        /// The window that shows time-away earnings, with its reward and close buttons.
        /// </summary>
        const string Collect = "TopCanvas/DialogRoot/CollectNotifyView";

        // Buys `cars` cars and sends the one in slot 0 to the track.
        static void Race(GameSession g, int cars = 1)
        {
            g.Run("wait 1");
            // Each Buy fills the next free slot, so slot 0 holds the first car bought.
            for (int i = 0; i < cars; i++) g.Run(Buy);
            g.Run("wait 1", "drag " + Slot(0) + " " + Track, "wait 1");
        }

        static bool Bgm(GameSession g, string path)
        {
            // AudioManager is found by name in the game's assembly through the Main object.
            dynamic audio = ((object)g.Main).GetType().Assembly.GetType("AudioManager").GetProperty("Instance").GetValue(null);
            return audio.IsBGMPlaying(path);
        }

        // Sets a number or empty list of the save to a value, as a save made for the test.
        static void EditSave(string file, string field, string value)
        {
            string json = File.ReadAllText(file);
            // Matches only the layout a session writes, one space after the colon, and a value of
            // digits or an empty list; any other value is left as it was.
            File.WriteAllText(file, Regex.Replace(json, "\"" + field + "\": (\\[\\]|\\d+)", "\"" + field + "\": " + value));
        }

        static long Saved(string file, string field)
        {
            // Reads the first run of digits after the field; with no match the group is empty and
            // long.Parse throws.
            return long.Parse(Regex.Match(File.ReadAllText(file), "\"" + field + "\": (\\d+)").Groups[1].Value);
        }

        [Fact]
        public void QuitSavesAndANewStartRestoresAllWithTheRacingCarOnTheTrack()
        {
            string folder;
            long money;
            using (var game = new GameSession(null, 1, "NewPlayerGuide=false"))
            {
                folder = game.SaveFolder;
                // Music goes off before racing, so the restart can show the choice was saved.
                game.Run("tap MainCanvas/GamingUI/SettingBtn", "wait 1",
                    "tap TopCanvas/DialogRoot/SettingWindow/Content/Scroll View/Viewport/Content/MusicSet/Off1",
                    "tap TopCanvas/DialogRoot/SettingWindow/Content/CloseBtn");
                // Four buys with slot 0 racing; then slot 2 merges into slot 3 and the racing car
                // is tapped before quit.
                Race(game, 4);
                game.Run("drag " + Slot(2) + " " + Slot(3), "wait 3", "tap MainCanvas/CarGroup/car", "quit");
                money = (long)game.Player.Money;
                Assert.Equal(0, (int)game.Host.ErrorCount);
            }
            using (var again = new GameSession(folder, 1, "NewPlayerGuide=false"))
            {
                dynamic p = again.Player, cars = p.CarMgr.AllCars;
                // Up to 8 more than at quit allows for earnings in the short gap between sessions.
                Assert.InRange((long)p.Money, money, money + 8);
                Assert.Equal(2, (int)p.MaxCarLevel);
                Assert.True((int)p.Experience > 0);
                Assert.Equal(4, (int)p.CarBuyCount[0]);
                Assert.False((bool)p.IsMusicOn);
                // The racing car comes back racing with the LocalRushBuff the tap gave it; slot 2
                // is empty after the merge and slot 3 holds the level 2 car.
                Assert.Equal("Racing", cars[0].CarState.ToString());
                Assert.NotNull(cars[0].GetLocalBuff("LocalRushBuff"));
                Assert.Equal(1, (int)cars[1].Level);
                Assert.Null(cars[2]);
                Assert.Equal(2, (int)cars[3].Level);
                // The racing car's view is rebuilt under CarGroup.
                Assert.Contains("CarGroup\n    car\n", again.Show());
                Assert.Equal(0, (int)again.Host.ErrorCount);
            }
        }

        [Fact]
        public void AStartLongAfterTheLastQuitPaysTheOfflineEarningsWithTheBuffWhileItLasted()
        {
            string folder;
            using (var game = new GameSession(null, 1, "NewPlayerGuide=false"))
            {
                folder = game.SaveFolder;
                Race(game);
                game.Run("quit");
            }
            string save = Path.Combine(folder, "player.json");
            long money = Saved(save, "money");
            // The quit time moves 600 s back and the empty buff list becomes a GlobalRushBuff with
            // 40 s of life.
            EditSave(save, "lastQuitTime", (Saved(save, "lastQuitTime") - 600).ToString());
            EditSave(save, "globalBuffs", "[{\"typeName\": \"GlobalRushBuff\", \"name\": \"GlobalRushBuff\", \"survive\": 40}]");
            using (var again = new GameSession(folder, 1, "NewPlayerGuide=false"))
            {
                // A level 1 car earns 2 a second: 40 s doubled, 560 s plain.
                long earned = (long)again.Player.Money - money;
                // 40 × 4 + 560 × 2 = 1280; the few extra allow for seconds between quit and start,
                // and the window shows it as 1.28K.
                Assert.InRange(earned, 1280, 1284);
                Assert.Contains("CollectNotifyView\n", again.Show());
                Assert.Contains("Text \"1.28K\"", again.Show());
                again.Run("tap " + Collect + "/rewardButton");
                // The reward button pays the time-away amount once more, so the total gain is
                // twice what the start paid.
                Assert.Equal(money + 2 * earned, (long)again.Player.Money);
                Assert.DoesNotContain("CollectNotifyView", again.Run("wait 1", "show"));
                Assert.Equal(0, (int)again.Host.ErrorCount);
            }
        }

        [Fact]
        public void ResumePaysWhatTheRacingCarsEarnedWhilePausedAndShowsItAfterAMinute()
        {
            using (var game = new GameSession(null, 1, "NewPlayerGuide=false"))
            {
                Race(game);
                long money = (long)game.Player.Money;
                game.Run("pause");
                // Pausing writes the money to the save at once.
                Assert.Equal(money, Saved(game.SaveFile, "money"));
                game.Run("wait 10", "resume");
                // 10 s paused at 2 a second pays 19 or 20 on resume, and the collect window stays
                // closed for so short a pause.
                Assert.InRange((long)game.Player.Money, money + 19, money + 20);
                Assert.DoesNotContain("CollectNotifyView", game.Show());
                money = (long)game.Player.Money;
                game.Run("pause", "wait 70", "resume");
                long earned = (long)game.Player.Money - money;
                // 70 s pays 139 or 140 and the window opens, showing the plain number since it is
                // below 1000.
                Assert.InRange(earned, 139, 140);
                Assert.Contains("CollectNotifyView\n", game.Show());
                Assert.Contains("Text \"" + earned + "\"", game.Show());
                game.Run("tap " + Collect + "/Close", "wait 1");
                Assert.DoesNotContain("CollectNotifyView", game.Show());
                Assert.Equal(0, (int)game.Host.ErrorCount);
            }
        }

        [Fact]
        public void SpeedUpDoublesTheRacingCarsFor45SecondsAcrossANewStart()
        {
            string folder;
            using (var game = new GameSession(null, 1, "NewPlayerGuide=false"))
            {
                folder = game.SaveFolder;
                Race(game);
                float speed = (float)game.Player.CarMgr.AllCars[0].CarSpeed;
                // The banner starts away from its target and has slid to (0, 0, 0) a second later.
                game.Run("tap MainCanvas/GamingUI/SpeedUpBtn/SpeedUpBtn", "wait 0.1");
                dynamic banner = game.Main.TopCanvas.transform.Find("DoubleSpeedView");
                Assert.NotEqual("(0.0, 0.0, 0.0)", banner.position.ToString());
                game.Run("wait 1");
                Assert.Equal("(0.0, 0.0, 0.0)", banner.position.ToString()); // slid in to its target
                game.Run("wait 3.9");
                // About 5 s after the tap the speed is doubled, 40 of the 45 s remain and the rush
                // music plays.
                Assert.Equal(2 * speed, (float)game.Player.CarMgr.AllCars[0].CarSpeed);
                Assert.Contains("SpeedTime \"0:40\"", game.Show());
                Assert.True(Bgm(game, "Audio/rush"));
                game.Run("quit");
            }
            using (var again = new GameSession(folder, 1, "NewPlayerGuide=false"))
            {
                // The saved buff carries on: the start reads the doubled speed, and a second later
                // the timer shows 0:3 and a digit.
                float speed = (float)again.Player.CarMgr.AllCars[0].CarSpeed;
                Assert.Contains("SpeedTime \"0:3", again.Run("wait 1", "show"));
                Assert.True(Bgm(again, "Audio/rush"));
                again.Run("wait 40");
                Assert.DoesNotContain("SpeedTime", again.Show());
                // Its end halves the speed read at start and brings the main music back.
                Assert.Equal(speed / 2, (float)again.Player.CarMgr.AllCars[0].CarSpeed);
                Assert.True(Bgm(again, "Audio/main"));
                Assert.False(Bgm(again, "Audio/rush"));
                Assert.Equal(0, (int)again.Host.ErrorCount);
            }
        }

        [Fact]
        public void GiftBoxesDropAndOpenIntoCarsAndTheUniversalCarMergesWithAnyCar()
        {
            string folder;
            using (var game = new GameSession(null, 11, "NewPlayerGuide=false"))
            {
                folder = game.SaveFolder;
                // One buy and quit make a save to edit.
                game.Run("wait 1", Buy, "quit");
            }
            // Level 3 has the six slots that universal boxes need; seed 11 drops one first.
            EditSave(Path.Combine(folder, "player.json"), "experience", "12");
            using (var game = new GameSession(folder, 11, "NewPlayerGuide=false"))
            {
                // No egg in the first 9 s; by 35 s slot 1 holds an egg package.
                Assert.DoesNotContain("egg01", game.Run("wait 9", "show"));
                Assert.Contains("Btn1\n            IconRect\n              CarIcon\n              Text\n            state\n            PackageState [egg01]", game.Run("wait 26", "show"));
                // Opening it gives the universal car, whose superidle glow turns and scales from
                // one frame to the next.
                Assert.Contains("CarIcon [carrierdisplay_scene01_lv-1]", game.Run("tap " + Slot(1), "wait 3", "show"));
                dynamic glow = game.Main.EffectLayer.Find("superidle");
                float turn = glow.eulerAngles.z, size = glow.localScale.x;
                game.Run("wait 0.04");
                Assert.NotEqual(turn, (float)glow.eulerAngles.z);
                Assert.NotEqual(size, (float)glow.localScale.x);
                // A second egg lands in slot 2 by 85 s and opens into a standby level 1 car.
                Assert.Contains("Btn2\n            IconRect\n              CarIcon\n              Text\n            state\n            PackageState [egg01]", game.Run("wait 50", "show"));
                game.Run("tap " + Slot(2), "wait 3");
                dynamic cars = game.Player.CarMgr.AllCars;
                Assert.Equal("Standby", cars[2].CarState.ToString());
                Assert.Equal(1, (int)cars[2].Level);
                // Dropping the universal car of slot 1 on it empties slot 1 and leaves a normal
                // car of level 1 or 2 in slot 2.
                game.Run("drag " + Slot(1) + " " + Slot(2), "wait 3");
                Assert.Null(cars[1]);
                Assert.Equal("Normal", cars[2].InfoType.ToString());
                Assert.InRange((int)cars[2].Level, 1, 2);
                Assert.Equal(0, (int)game.Host.ErrorCount);
            }
        }

        [Fact]
        public void ThePlaneDropsACrateThatPaysTheTopCarLevelSquaredTimes100()
        {
            using (var game = new GameSession(null, 1, "NewPlayerGuide=false"))
            {
                // Two buys merged give top level 2.
                game.Run("wait 1", Buy, Buy,
                    "wait 1", "drag " + Slot(0) + " " + Slot(1), "wait 3");
                Assert.Equal(2, (int)game.Player.MaxCarLevel);
                // No crate in the first 15 s; then up to 20 checks 0.5 s apart wait for it.
                Assert.DoesNotContain("AirdropContent", game.Run("wait 15", "show"));
                string screen = "";
                for (int i = 0; i < 20 && !screen.Contains("AirdropContent"); i++) screen = game.Run("wait 0.5", "show");
                Assert.Contains("AirdropContent", screen);
                long money = (long)game.Player.Money;
                game.Run("tap MainCanvas/AirdropContent");
                // Top level 2, so 2 × 2 × 100 = 400.
                Assert.Equal(money + 400, (long)game.Player.Money);
                Assert.Equal(0, (int)game.Host.ErrorCount);
            }
        }
    }
}
