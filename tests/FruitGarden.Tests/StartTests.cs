/*
 * Checks the start screen of a game created with no saved preferences: the loading bar, the menu
 * buttons, the sound and music switches, and the SDK calls behind More and Rank. It also reads the
 * preferences the game writes.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace FruitGarden.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartFillsTheLoadingBarThenShowsTheMenu()
        {
            var g = new Game();
            // The bar is shown at once, again after 0.3 s, and with the whole LoginPage after 2 s
            // more. Its value is 0 first and then at least 0.1, and by the end the buttons have
            // replaced the bar.
            var early = g.Run("show LoginPage/LoadingBar", "wait 0.3", "show LoginPage/LoadingBar", "wait 2", "show LoginPage");
            Assert.Contains("value=0", early);
            Assert.Matches(new Regex(@"value=0\.[1-9]"), early);
            foreach (var b in new[] { "Button-Play", "Button-More", "Button-Sound", "Button-Music", "Button-Rank" })
                Assert.Contains(b, early.Substring(early.IndexOf("Buttons")));
            Assert.DoesNotContain("LoadingBar", early.Substring(early.IndexOf("Buttons")));
            // The fallback -1 differs from the expected 0, so these checks pass only when the game
            // stored the key itself.
            Assert.Equal(0, g.Pref("/START_COUNT/1", -1)); // the first launch starts level 1's stars and score
            Assert.Equal(0, g.Pref("/SCORE/1", -1));
            Assert.False(g.Prefs().ContainsKey("/START_COUNT/0"));
            Assert.Empty(g.Errors);
        }

        [Fact]
        public void SoundAndMusicSwitchesSwapToTheirMuteTwinAndLastAfterARestart()
        {
            var g = new Game();
            var off = g.Run("wait 2", "click Button-Sound", "click Button-Music", "show LoginPage/Buttons");
            Assert.Contains("Button-Sound-mute", off);
            Assert.Contains("Button-Music-mute", off);
            // The trailing space tells the plain button line apart from its "-mute" twin.
            Assert.DoesNotContain("Button-Sound ", off);
            Assert.DoesNotContain("Button-Music ", off);

            // A second Run on the same Game still shows both switches off. Turning sound back on
            // stores 1, while music stays at 0.
            var again = g.Run("wait 2", "show LoginPage/Buttons", "click Button-Sound-mute", "show LoginPage/Buttons");
            var before = again.Substring(0, again.LastIndexOf("Buttons"));
            var after = again.Substring(again.LastIndexOf("Buttons"));
            Assert.Contains("Button-Sound-mute", before);
            Assert.Contains("Button-Music-mute", before);
            Assert.Contains("Button-Sound ", after);
            Assert.Contains("Button-Music-mute", after);
            Assert.Equal(1, g.Pref("/SOUND_EFFECT/"));
            Assert.Equal(0, g.Pref("/BACK_SOUND/", 1));
            Assert.Empty(g.Errors);
        }

        [Fact]
        public void MoreAndRankReachTheSdk()
        {
            var g = new Game();
            var o = g.Run("wait 2", "click Button-More", "click Button-Rank", "wait 1", "show Button-More");
            // SDK calls do not appear on screen. They are logged in g.Err as "SDK request" lines
            // with their number and name.
            Assert.Contains("SDK request 12 POP_GAME", g.Err);
            Assert.Contains("SDK request 41 SUBMIT_SCORE {\"ID\":41,\"intValue\":0", g.Err);
            Assert.Contains("SDK request 38 ShowGameRank", g.Err);
            Assert.DoesNotContain("red_dot", o);
            Assert.Empty(g.Errors);
        }
    }
}
