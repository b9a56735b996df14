/*
 * Plays the settings window, the new-player guide, the ad SDK answers, the console and a few
 * public calls, reaching the game's and the engine's classes by name through reflection and
 * dynamic. Type looks a name up in the assembly of Main's class, or of its base class for engine
 * types such as GameObject, and Static, Find, Pos and Focus build on it to read singletons, find
 * scene objects and read their positions. Logs hooks the engine's log event so a test can check
 * what the SDK code printed. Several tests close a session and open its save folder again,
 * sometimes after Backdate has moved the quit time an hour back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.GameSession;

namespace Tests
{
    public class OutOfGameJobTests
    {
        /// <summary>
        /// Path prefix of the setting controls inside the setting window's scroll content.
        /// </summary>
        const string Set = "TopCanvas/DialogRoot/SettingWindow/Content/Scroll View/Viewport/Content/";

        /// <summary>
        /// With engine set, the base class of Main's class is used, whose assembly holds the
        /// UnityEngine types looked up here; otherwise the game's own assembly. Assembly.GetType
        /// gives null for a name that assembly lacks.
        /// </summary>
        static Type Type(GameSession g, string name, bool engine = false) =>
            (engine ? ((object)g.Main).GetType().BaseType : ((object)g.Main).GetType()).Assembly.GetType(name);

        /// <summary>
        /// Reads a static property, such as a manager's Instance or HasInstance, with null as the
        /// target.
        /// </summary>
        static dynamic Static(GameSession g, string type, string property) => Type(g, type).GetProperty(property).GetValue(null);

        /// <summary>
        /// Calls the static GameObject.Find with a full hierarchy path; the guide test expects null
        /// once the object is gone.
        /// </summary>
        static dynamic Find(GameSession g, string path) =>
            Type(g, "UnityEngine.GameObject", true).GetMethod("Find").Invoke(null, new object[] { path });

        static string Pos(GameSession g, string path) => Find(g, path).transform.position.ToString();

        /// <summary>
        /// The anchored position of the guide's control target, compared as text with the value
        /// each guide step sets.
        /// </summary>
        static string Focus(GameSession g) => Find(g, "MainCanvas/NewGuideView/controlTarget02").transform.anchoredPosition.ToString();

        static List<string> Logs(GameSession g)
        {
            var logs = new List<string>();
            EventInfo ev = Type(g, "UnityEngine.Application", true).GetEvent("logMessageReceived");
            // One expression parameter per parameter of the handler's Invoke, so the compiled
            // lambda has exactly the delegate type the event needs.
            var ps = ev.EventHandlerType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            // The handler adds its first argument, the log message, to the list and is never
            // removed, so the list grows for the rest of the session; tests count entries added
            // after a known point.
            ev.AddEventHandler(null, Expression.Lambda(ev.EventHandlerType,
                Expression.Call(Expression.Constant(logs), typeof(List<string>).GetMethod("Add"), ps[0]), ps).Compile());
            return logs;
        }

        static void Backdate(string folder)
        {
            string file = Path.Combine(folder, "player.json");
            // The pattern needs one space after the colon, as in a save a session writes; each
            // quit time found moves 3600 s back, say 5000 to 1400, so the next start sees an hour
            // offline.
            File.WriteAllText(file, Regex.Replace(File.ReadAllText(file), "\"lastQuitTime\": (\\d+)",
                m => "\"lastQuitTime\": " + (long.Parse(m.Groups[1].Value) - 3600)));
        }

        /// <summary>
        /// AllCars holds null for empty slots, which are skipped; states are compared as ints, such
        /// as the 2 and 3 the console and gift tests produce.
        /// </summary>
        static int Cars(GameSession g, int state) =>
            ((IEnumerable<object>)g.Player.CarMgr.AllCars).Count(c => c != null && (int)((dynamic)c).CarState == state);

        [Fact]
        public void SettingsMuteAndChangeLanguageAndAreSaved()
        {
            string folder;
            using (var game = new GameSession(null, 1, "NewPlayerGuide=false"))
            {
                folder = game.SaveFolder;
                game.Run("wait 1", "tap MainCanvas/GamingUI/SettingBtn", "wait 1");
                Assert.Contains("SettingWindow", game.Show());
                dynamic audio = Static(game, "AudioManager", "Instance");
                // Both Off buttons mute music and sound; turning music on again leaves only sound
                // muted, which is what the second session reads back.
                game.Run("tap " + Set + "MusicSet/Off1", "tap " + Set + "SoundSet/Off1", "wait 0.5");
                Assert.True((bool)audio.MuteBGM && (bool)audio.MuteAC);
                game.Run("tap " + Set + "MusicSet/On1", "wait 0.5");
                Assert.False((bool)audio.MuteBGM);
                Assert.Equal(0, (int)game.Player.LanguageTag);
                // Picking the second dropdown entry moves LanguageTag from 0 to 1.
                game.Run("tap " + Set + "Language/Dropdown", "tap " + Set + "Language/Dropdown/Dropdown List/Item 1", "wait 0.5");
                Assert.Equal(1, (int)game.Player.LanguageTag);
                // GetMethod with generic count 0 picks the non-generic Resources.Load(string); its
                // asset must be the very object the music label's Image shows after the switch.
                object chinese = Type(game, "UnityEngine.Resources", true).GetMethod("Load", 0, new[] { typeof(string) })
                    .Invoke(null, new object[] { "Textures/language01/music" });
                Assert.Same(chinese, Find(game, Set + "MusicSet/Name").GetComponent(Type(game, "UnityEngine.UI.Image", true)).sprite);
                game.Run("tap TopCanvas/DialogRoot/SettingWindow/Content/CloseBtn", "wait 1");
                Assert.DoesNotContain("SettingWindow", game.Show());
                Assert.Equal(0, (int)game.Host.ErrorCount);
            }
            // Opening the same folder again shows that the music, sound and language choices were
            // saved.
            using (var again = new GameSession(folder))
            {
                Assert.True((bool)again.Player.IsMusicOn);
                Assert.False((bool)again.Player.IsSoundOn);
                Assert.True((bool)Static(again, "AudioManager", "Instance").MuteAC);
                Assert.Equal(1, (int)again.Player.LanguageTag);
            }
        }

        [Fact]
        public void GuideLeadsThroughBuyMergeRaceAndCallBackThenEnds()
        {
            const string Hand = "MainCanvas/EffectLayer/NoviceguidanceEffect";
            string folder;
            // Without options the guide runs; each step is checked through NewPlayerStep, the hand
            // effect's position and the focus target.
            using (var game = new GameSession())
            {
                folder = game.SaveFolder;
                dynamic guide = Static(game, "NewPlayerGuideManager", "Instance");
                game.Run("wait 1");
                // Buy is a tap command; dropping its first four characters leaves the button's
                // path, where the hand must sit.
                Assert.Equal(Pos(game, Buy.Substring(4)), Pos(game, Hand));
                Assert.Equal("(-99.0, -557.0)", Focus(game));
                // After two buys the guide is at step 2, pointing at slot 1 for the merge.
                game.Run(Buy, "wait 1", Buy, "wait 1");
                Assert.Equal(2, (int)guide.NewPlayerStep);
                Assert.Equal(Pos(game, Slot(1)), Pos(game, Hand));
                Assert.Equal("(5.0, 448.0)", Focus(game));
                // Merging, waiting out the animation and closing the new-car window give step 3,
                // pointing at slot 0 with its level 2 car.
                game.Run("drag " + Slot(0) + " " + Slot(1), "wait 3", "tap TopCanvas/DialogRoot/NewCarShow/closeButton", "wait 2");
                Assert.Equal(3, (int)guide.NewPlayerStep);
                Assert.Equal(2, (int)game.Player.CarMgr.AllCars[0].Level);
                Assert.Equal(Pos(game, Slot(0)), Pos(game, Hand));
                Assert.Equal("(-466.0, -133.0)", Focus(game));
                // The screen dump between Btn1 and Btn2 must hold no car_02 icon.
                Assert.DoesNotContain("car_02", game.Show().Split("Btn1")[1].Split("Btn2")[0]);
                // Sending the car to the track gives step 4 and removes the hand until, 6 s later,
                // it points at slot 0 again.
                game.Run("drag " + Slot(0) + " " + Track, "wait 1");
                Assert.Equal(4, (int)guide.NewPlayerStep);
                Assert.Null(Find(game, Hand));
                game.Run("wait 6");
                Assert.Equal(Pos(game, Slot(0)), Pos(game, Hand));
                Assert.Equal("(-145.0, 435.0)", Focus(game));
                Assert.False((bool)Static(game, "GiftManager", "HasInstance"));
                // The last tap ends the guide: its manager is gone, the gift manager exists and
                // the guide view is removed.
                game.Run("tap " + Slot(0), "wait 1");
                Assert.False((bool)Static(game, "NewPlayerGuideManager", "HasInstance"));
                Assert.True((bool)Static(game, "GiftManager", "HasInstance"));
                Assert.DoesNotContain("NewGuideView", game.Show());
                Assert.Equal(0, (int)game.Host.ErrorCount);
            }
            // A restart from the same folder comes up without the guide and with the gift manager.
            using (var again = new GameSession(folder))
            {
                again.Run("wait 1");
                Assert.DoesNotContain("NewGuideView", again.Show());
                Assert.True((bool)Static(again, "GiftManager", "HasInstance"));
            }
        }

        [Fact]
        public void AdsAnswerBeforeRewardSpeedUpExitAndFreeBuyAct()
        {
            string folder;
            using (var game = new GameSession(null, 1, "NewPlayerGuide=false"))
            {
                folder = game.SaveFolder;
                // The first session leaves one car racing; Backdate then gives the second start an
                // hour offline, so the collect window shows.
                game.Run(Buy, "wait 1", "drag " + Slot(0) + " " + Track, "wait 1");
            }
            Backdate(folder);
            using (var game = new GameSession(folder, 1, "UseSDK=true"))
            {
                // Hooked before the first wait so every SDK log line of this session is caught.
                List<string> logs = Logs(game);
                game.Run("wait 1");
                long money = (long)game.Player.Money;
                // With the SDK on, the reward tap pays nothing at once; money arrives only with
                // the SDK's answer, within 0.2 s, and is over 1000.
                game.Run("tap TopCanvas/DialogRoot/CollectNotifyView/rewardButton");
                Assert.Equal(money, (long)game.Player.Money);
                game.Run("wait 0.2");
                Assert.True((long)game.Player.Money > money + 1000);
                Assert.Contains("* SDK.onMsgFromSDK do sucess()", logs);
                // The log line checked here appears between 3.5 s and 4 s after the reward.
                game.Run("wait 3.5");
                Assert.DoesNotContain("底部广告加载成功 !", logs);
                game.Run("wait 0.5");
                Assert.Contains("底部广告加载成功 !", logs);

                // The speed-up buff also waits for the ad answer: absent at once, present 0.2 s
                // later.
                game.Run("tap MainCanvas/GamingUI/SpeedUpBtn/SpeedUpBtn");
                Assert.Null(game.Player.CarMgr.GetGlobalBuff("GlobalRushBuff"));
                game.Run("wait 0.2");
                Assert.NotNull(game.Player.CarMgr.GetGlobalBuff("GlobalRushBuff"));

                // Ten shop open and close rounds add exactly one ad request.
                int asked = logs.Count(l => l.StartsWith("* SDK.RequestAd"));
                for (int i = 0; i < 10; i++)
                {
                    game.Run("tap MainCanvas/GamingUI/ShopGroup/ShopMenuBtn", "wait 0.5", "tap TopCanvas/Shop/Content/CloseBtn", "wait 0.5");
                }
                Assert.Equal(asked + 1, logs.Count(l => l.StartsWith("* SDK.RequestAd")));
                Assert.Null(Find(game, "TopCanvas/Shop"));

                // A window opened with a close callback answers it on every close, also when its
                // exit ad fails.
                int closed = 0;
                for (int i = 0; i < 10; i++)
                {
                    // Opens the shop window directly with a no-op buy callback and a close
                    // callback that counts calls.
                    Type(game, "ShopWindowView").GetMethod("CreateShopWindow").Invoke(null, new object[] {
                        game.Main.TopCanvas.transform, 0L, (Action<int, long>)((id, p) => { }), (Action)(() => closed++) });
                    game.Run("wait 0.5");
                    int seen = logs.Count;
                    game.Run("tap TopCanvas/Shop/Content/CloseBtn");
                    string request = logs.Skip(seen).FirstOrDefault(l => l.StartsWith("* SDK.RequestAd"));
                    if (request != null)
                        Find(game, "SDKManager").SendMessage("onMsgFromAndroid", request.Substring(request.IndexOf("= ") + 2) + "@fail");
                    game.Run("wait 0.5");
                }
                Assert.Contains("* SDK.onMsgFromSDK do fail()", logs);
                // All ten closes reached the callback, including those whose ad failed.
                Assert.Equal(10, closed);
                Assert.Null(Find(game, "TopCanvas/Shop"));

                game.Run("wait 300", "tap " + Slot(1), "wait 3", "tap MainCanvas/GamingUI/ShopGroup/ShopMenuBtn", "wait 0.5",
                    "drag " + Slot(1) + " MainCanvas/GamingUI/TrashBtn");
                // The free buy too waits for the ad answer: no car in state 3 right after the tap,
                // one 0.2 s later.
                game.Run("tap TopCanvas/Shop/Content/Scroll View/Viewport/Content/ShopItem/FreeBtn");
                Assert.Equal(0, Cars(game, 3));
                game.Run("wait 0.2");
                Assert.Equal(1, Cars(game, 3));
                Assert.Equal(0, (int)game.Host.ErrorCount);
            }
        }

        [Fact]
        public void ConsoleShowsTheLogAndDropsGiftBoxes()
        {
            using (var game = new GameSession(null, 1, "UseConsoleView=true", "HiddenConsoleOnAwake=false", "NewPlayerGuide=false"))
            {
                // The first gift button yields a state 2 car in slot 0, the second a state 3 car
                // with level -1 in slot 1; the console lists a LoadData warning.
                game.Run("wait 1", "tap TopCanvas/ConsoleView/CreateRGift", "wait 3", "tap TopCanvas/ConsoleView/CreateSGift", "wait 3");
                Assert.Contains("Log \"[Warning] LoadData", game.Show());
                dynamic cars = game.Player.CarMgr.AllCars;
                Assert.Equal(2, (int)cars[0].CarState);
                Assert.Equal(3, (int)cars[1].CarState);
                Assert.Equal(-1, (int)cars[1].Level);
                Assert.Equal(0, (int)game.Host.ErrorCount);
            }
        }

        [Fact]
        public void PublicCallsShowTextFillSlotsAndTranslate()
        {
            string folder;
            using (var first = new GameSession(null, 1, "NewPlayerGuide=false"))
            {
                // The first session only makes a save, so Backdate has a quit time to move.
                folder = first.SaveFolder;
            }
            Backdate(folder);
            using (var game = new GameSession(folder, 1, "NewPlayerGuide=false"))
            {
                game.Run("wait 1");
                Assert.Equal(0, Cars(game, 2));
                // After an hour offline, a direct GetOfflineGiftBox call adds four state 2 cars
                // where there were none.
                Static(game, "GiftManager", "Instance").GetOfflineGiftBox();
                Assert.Equal(4, Cars(game, 2));

                // The text shows as a label within 0.3 s and is gone 2 s later.
                Static(game, "DialogManger", "Instance").OpenTextDialog("hello");
                game.Run("wait 0.3");
                Assert.Contains("Label \"hello\"", game.Show());
                game.Run("wait 2");
                Assert.DoesNotContain("hello", game.Show());

                // Reads the loaded dictionary field directly and checks its "music" entry.
                Assert.Equal("音乐", (string)Static(game, "LanguageManager", "Instance")._dic["music"]);
                Assert.Equal(0, (int)game.Host.ErrorCount);
            }
        }
    }
}
