/*
 * Checks that the main menu lists its six items, and that PLAY replaces the menu with a countdown
 * from 05:00.
 */
using Xunit;

namespace CosmicIntern.Tests
{
    public class StartTests : SceneTest
    {
        [Fact]
        public void MainMenuShowsItsItemsAndPlayStartsTheTimer()
        {
            foreach (var item in new[] { "PLAY", "ACHIEVEMENTS", "RULES", "CREDITS", "SETTINGS", "QUIT" })
                Assert.Contains(item, Screen.Split('\n'));

            Click("PLAY");
            // A short wait follows the click before the screen is checked.
            Example.Host.Wait(0.02f);
            Assert.DoesNotContain("ACHIEVEMENTS", Screen.Split('\n'));
            Assert.Contains("05:00", Screen.Split('\n'));

            // Waiting 2 should count the timer down from 05:00 to 04:58.
            Example.Host.Wait(2);
            Assert.Contains("04:58", Screen.Split('\n'));
        }
    }
}
