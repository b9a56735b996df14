/*
 * Drives a fresh GameSession through scripted commands and checks the first screen dump for
 * starting money, level, slot buttons, income and the guide effect, then taps quick-buy and quits.
 * A second session opened on the same folder must load a player.json showing 800 money, which
 * shows the purchase was saved.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void NewGameStartsToItsMainScreenAndTheNextStartFindsTheSave()
        {
            // The folder is captured before the first session is disposed so the second session
            // can reopen the same save.
            string folder;
            using (var game = new GameSession())
            {
                folder = game.SaveFolder;
                string screen = game.Run("wait 2", "show");
                Assert.Contains("Text \"1.00K\"", screen);
                Assert.Contains("Level \"1\"", screen);
                Assert.Contains("Btn1", screen);
                Assert.DoesNotContain("Btn4", screen);
                Assert.Contains("Text \"0/SEC\"", screen);
                Assert.Contains("NoviceguidanceEffect", screen);
                Assert.Equal(0, (int)game.Host.ErrorCount);
                game.Run("tap MainCanvas/GamingUI/ShopGroup/QuickBuyBtn", "wait 1", "quit");
            }
            Assert.True(File.Exists(Path.Combine(folder, "player.json")));
            using (var again = new GameSession(folder))
            {
                Assert.Equal(800, (long)again.Player.Money);
                Assert.Equal(0, (int)again.Host.ErrorCount);
            }
        }
    }
}
