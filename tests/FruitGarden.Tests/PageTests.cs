/*
 * Builds a game with a returning player's saved preferences, drives it through scripted clicks,
 * keys and waits, and checks the text dumps printed by each "show" command. Game.Shows splits a
 * run's output into one block per "show", so the block indexes follow the order of the shows in
 * the script. g.Errors must stay empty at the end.
 */
using System.Collections.Generic;
using Xunit;

namespace FruitGarden.Tests
{
    // The pages reached from the start screen without playing a level, and the back key between them.
    public class PageTests
    {
        /// <summary>
        /// With "/FIRST_PLAY/" set, the Play button lands on the hub (GameMainPage) and not on a
        /// level's gift page. The 300 coins appear as the coin button's text.
        /// </summary>
        static Game Returning() => new Game(new Dictionary<string, string> { { "/FIRST_LAUNCH/", "1" }, { "/FIRST_PLAY/", "1" }, { "/COINS/", "300" } });

        [Fact]
        public void HubSettingsLevelMapStarRewardsAndGiftOpenWithTheirButtonsAndTexts()
        {
            var g = Returning();
            // The six shows give six blocks in order: hub, settings, level map, star rewards, gift
            // page, and the map again after the gift page is closed. Each "wait" lets a page
            // change finish before the next click.
            var s = Game.Shows(g.Run("wait 2", "click Button-Play", "wait 1", "show UIRoot/Canvas",
                "click Button-settings", "wait 1", "show SettingsPage", "click Button-Restart", "wait 1",
                "click Chapter1", "wait 1", "show UIRoot/Canvas",
                "click Button-box", "wait 1", "show StarsRewardsPage", "click StarsRewardsPage/Frame/Button-close", "wait 1",
                "click Level1/level", "wait 1", "show UIRoot/Canvas", "click GiftPage/Frame/Button-Close", "wait 1", "show UIRoot/Canvas"));
            Assert.Equal(6, s.Length);
            Assert.Contains("GameMainPage", s[0]);
            Assert.DoesNotContain("LoginPage", s[0]);
            // The first expected string spans a newline and indentation, so it matches only when
            // "300" sits directly under the coin button in the dump.
            foreach (var t in new[] { "Button-coins sprite:btn_coins [Button]\n          Text \"300\"", "Button-settings", "Chapter1 sprite:chapter1 [Button]", "Button-Home" })
                Assert.Contains(t, s[0]);
            foreach (var t in new[] { "Title \"Settings\"", "Button-Restart", "Button-Menu", "Button-Sound", "Button-Music" })
                Assert.Contains(t, s[1]);
            Assert.Contains("SmallLevelPage", s[2]);
            Assert.DoesNotContain("GameMainPage", s[2]);
            // The trailing newline makes this match Level1 only as a bare line, with nothing after
            // its name.
            Assert.Contains("Level1\n", s[2]);
            Assert.Contains("number \"1\"", s[2]);
            Assert.Contains("Button-box sprite:btn_box [Button]", s[2]);
            Assert.Contains("Title \"Star rewards\"", s[3]);
            Assert.Contains("Button-close", s[3]);
            Assert.Contains("GiftPage", s[4]);
            Assert.DoesNotContain("SmallLevelPage", s[4]);
            Assert.Contains("LevelText \"1\"", s[4]);
            Assert.Contains("Button-Play sprite:btn_play [Button]", s[4]);
            Assert.Contains("SmallLevelPage", s[5]);
            Assert.DoesNotContain("GiftPage", s[5]);
            Assert.Empty(g.Errors);
        }

        [Fact]
        public void BackKeyLeavesTheLevelMapForTheHubThenTheHubForTheStartScreen()
        {
            var g = Returning();
            // Escape is pressed twice, each time followed by a wait and a show, which gives
            // exactly the two blocks checked below.
            var s = Game.Shows(g.Run("wait 2", "click Button-Play", "wait 1", "click Chapter1", "wait 1",
                "key Escape", "wait 1", "show UIRoot/Canvas", "key Escape", "wait 1", "show UIRoot/Canvas"));
            Assert.Contains("GameMainPage", s[0]);
            Assert.DoesNotContain("SmallLevelPage", s[0]);
            Assert.DoesNotContain("LoginPage", s[0]);
            Assert.Contains("LoginPage", s[1]);
            Assert.Contains("Button-Play", s[1]);
            Assert.DoesNotContain("GameMainPage", s[1]);
            Assert.Empty(g.Errors);
        }
    }
}
