/*
 * Starts the player with saved prefs that skip the first launch and play, drives it from the hub
 * or the chapter-one level map, and checks both the objects shown and the prefs saved. Player
 * builds those prefs, Hub and Map are the command prefixes that reach each screen, and Run appends
 * a test's commands and splits the output into one trimmed block per show. Each s[i] is therefore
 * the i-th show in the command list, and Pref reads saved values after the process exits. One test
 * runs the same Game twice, so prefs written by the first run are seen by the second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace FruitGarden.Tests
{
    // The hub (GameMainPage), the level map, star gifts, tasks, free coins, the leaderboard and the settings.
    public class HubTests
    {
        // A player past the first play, at the given level, with 100 coins, 3 stars on each of the first `stars3` levels.
        static Game Player(int level, int stars3 = 0, params string[] extra)
        {
            // No value carries the "s:" prefix, so each is written as an int pref.
            var p = new Dictionary<string, string>
            {
                { "/FIRST_LAUNCH/", "1" }, { "/FIRST_PLAY/", "1" }, { "/CURRENT_LEVEL/", level.ToString() }, { "/COINS/", "100" }
            };
            // Example: Player(5, 1, "/START_COUNT/2", "2") stores 3 stars for level 1 and 2 for
            // level 2, shown in the hub as 5/120.
            for (int i = 1; i <= stars3; i++)
                p["/START_COUNT/" + i] = "3";
            // extra is read as key, value pairs and may overwrite the keys above; an odd count
            // throws on the missing value.
            for (int i = 0; i < extra.Length; i += 2)
                p[extra[i]] = extra[i + 1];
            return new Game(p);
        }

        /// <summary>
        /// With /FIRST_PLAY/ set, Play on the start screen leads to the hub here, not to the gift
        /// page the guide tests pass through.
        /// </summary>
        static readonly string[] Hub = { "wait 3", "click Button-Play", "wait 1" };
        static readonly string[] Map = Hub.Concat(new[] { "click Chapter1", "wait 1" }).ToArray();

        // The output of each `show` in order, one trimmed line per object.
        static string[] Run(Game g, string[] start, params string[] more) => Game.Shows(g.Run(start.Concat(more).ToArray()), true);

        [Fact]
        public void HubShowsCoinsAndStarsScrollsToTheShopAndOpensTheLevelMap()
        {
            var g = Player(5, 1, "/START_COUNT/2", "2");
            var s = Run(g, Hub, "show GameMainPage/TopBarPage", "show Chapter2", "click TopBarPage/Frame/Button-coins", "wait 1",
                "show GameMainPage/BottomBar", "click Button-Home", "wait 1", "click Chapter1", "wait 1", "show UIRoot/Canvas");
            // The top bar reads the saved 100 coins and the star total out of 120.
            Assert.Contains("Button-coins sprite:btn_coins [Button]\nText \"100\"", s[0]);
            Assert.Contains("Text \"5/120\"", s[0]);
            // At level 5 Chapter2 is still locked and its button is off.
            Assert.Contains("[Button off]", s[1]);
            Assert.Contains("lock", s[1]);
            // The hub's coins button switches the bottom bar to the Shop tab.
            Assert.Contains("Button-Shop sprite:tab_shop [Button]\nname \"Shop\"", s[2]);
            // Home then Chapter1 leaves the map page on the canvas without the hub's MiddlePanel.
            Assert.Contains("SmallLevelPage", s[3]);
            Assert.DoesNotContain("MiddlePanel", s[3]);
            Assert.Empty(g.Errors);
        }

        [Fact]
        public void LevelMapShowsSavedProgressAndStartsOnlyUnlockedLevels()
        {
            var g = Player(5, 0, "/START_COUNT/2", "2");
            // Level6 lies past the current level 5, so its button is off and clicking it leaves
            // the map up with no gift page, while Level5 opens the gift page with its own number
            // and targets.
            var s = Run(g, Map, "show Content/Level2", "show Content/Level6", "click Level6/level", "wait 1", "show UIRoot/Canvas",
                "click Level5/level", "wait 2", "show GiftPage/Frame", "show SmallLevelPage");
            Assert.Contains("number \"2\"", s[0]);
            // Splitting on "show sprite:star" and subtracting one counts the lit stars; level 2
            // saved 2.
            Assert.Equal(2, s[0].Split("show sprite:star").Length - 1);
            Assert.Contains("number \"6\"", s[1]);
            Assert.Contains("lock sprite:level_lock", s[1]);
            Assert.Contains("level sprite:level [Button off]", s[1]);
            Assert.Contains("SmallLevelPage", s[2]);
            Assert.DoesNotContain("GiftPage", s[2]);
            // Only level 2 has stars in this player, so the map's counter reads 2/120.
            Assert.Contains("Button-stars sprite:btn_stars\nText \"2/120\"", s[2]);
            Assert.Contains("LevelText \"5\"", s[3]);
            Assert.Contains("target(Clone) sprite:fruit_0\nText \"15\"", s[3]); // level 5's own targets
            // The map is closed once the gift page is open.
            Assert.StartsWith("no such object", s[4]);
        }

        [Fact]
        public void PastTheLastLevelChapterTwoOpensAndItsFirstLevelPlaysTheLastLevel()
        {
            var g = Player(41);
            // With /CURRENT_LEVEL/ at 41, Chapter2 is enabled and its first level opens the gift
            // page for level 40.
            var s = Run(g, Hub, "show Chapter2", "click Chapter2", "wait 1", "click Level1/level", "wait 2", "show GiftPage/Frame/tittle");
            Assert.Contains("Chapter2 sprite:chapter2 [Button]", s[0]);
            Assert.Contains("LevelText \"40\"", s[1]);
            Assert.Empty(g.Errors);
        }

        [Fact]
        public void LevelMapBackAndCoinsGoToTheHub()
        {
            var g = Player(5);
            // Map back returns to the Home tab; the map's own coins button also returns to the
            // hub, but on the Shop tab.
            var s = Run(g, Map, "click Button-back", "wait 1", "show GameMainPage/BottomBar", "show SmallLevelPage",
                "click Chapter1", "wait 1", "click SmallLevelPage/TopBarPage/Frame/Button-coins", "wait 1", "show GameMainPage/BottomBar");
            Assert.Contains("Button-Home sprite:tab_home [Button]\nname \"Home\"", s[0]);
            Assert.StartsWith("no such object", s[1]);
            Assert.Contains("Button-Shop sprite:tab_shop [Button]\nname \"Shop\"", s[2]);
        }

        [Fact]
        public void StarGiftIsClaimedOnceAndShownInGetPropPage()
        {
            // Ten levels with 3 stars make 30 stars, exactly the first gift's 30.
            var g = Player(11, 10);
            var s = Run(g, Map, "show Button-box", "click Button-box", "wait 1", "show StarsRewardsPage/Frame/content",
                "click Button-claim", "wait 2", "show GetPropPage/RewardRoot", "click GetPropPage/trigger", "wait 1",
                "click Button-box", "wait 1", "show StarsRewardsPage/Frame/content");
            Assert.Contains("Text \"30/30\"", s[0]);
            Assert.Contains("Button-claim", s[1]);
            Assert.Contains("RewardItem(Clone)", s[2]);
            Assert.Contains("Text \"1\"", s[2]);
            // The claimed flag is saved, and the one prop given may be any of the three kinds, so
            // only their sum is fixed at 1.
            Assert.Equal(1, g.Pref("/STAR_REWARDS_HAS_GET/0:0"));
            Assert.Equal(1, new[] { "HAMMER", "CROSS", "COLORFUL" }.Sum(p => g.Pref(p + "count")));
            Assert.DoesNotContain("Button-claim", s[3]);
            // Once claimed, the box counts toward the next gift at 60 and offers no claim.
            Assert.Contains("Text \"30/60\"", s[3]);
        }

        [Fact]
        public void StarGiftWithoutEnoughStarsSaysHowManyAndClosesOnOk()
        {
            // 3 + 2 = 5 stars against 30, so no claim button is shown.
            var g = Player(5, 1, "/START_COUNT/2", "2");
            var s = Run(g, Map, "click Button-box", "wait 1", "show StarsRewardsPage/Frame/content", "click button-ok", "wait 1", "show StarsRewardsPage");
            Assert.Contains("star sprite:star\nText \"5/30\"", s[0]);
            Assert.DoesNotContain("Button-claim", s[0]);
            Assert.StartsWith("no such object", s[1]);
            // Pref returns its default 0 when the flag was never saved.
            Assert.Equal(0, g.Pref("/STAR_REWARDS_HAS_GET/0:0"));
        }

        [Fact]
        public void LaterStarGiftsGiveCoinsByChapterThenTwoOfEachProp()
        {
            // Forty 3-star levels make 120 stars with the first gift already taken, so two claims
            // run back to back.
            var g = Player(5, 40, "/STAR_REWARDS_HAS_GET/0:0", "1");
            var s = Run(g, Map, "click Button-box", "wait 1", "click Button-claim", "wait 2", "show GetPropPage/RewardRoot",
                "click GetPropPage/trigger", "wait 1", "click Button-box", "wait 1", "click Button-claim", "wait 2", "show GetPropPage/RewardRoot",
                "click GetPropPage/trigger", "wait 1", "show GetPropPage", "show Button-box");
            Assert.Contains("Icon sprite:coin\nnum sprite:reward_num\nText \"300\"", s[0]);
            // 100 + 300 = 400 coins saved after the first of these claims.
            Assert.Equal(400, g.Pref("/COINS/"));
            foreach (var p in new[] { "HAMMER", "CROSS", "COLORFUL" })
                Assert.Equal(2, g.Pref(p + "count"));
            foreach (var p in new[] { "hammer", "cross", "colorful" })
                Assert.Contains("Icon sprite:" + p + "\nnum sprite:reward_num\nText \"2\"", s[1]);
            Assert.StartsWith("no such object: GetPropPage", s[2]);
            // After both claims the box button is off.
            Assert.Contains("Button-box sprite:btn_box [Button off]", s[3]);
        }

        [Fact]
        public void FinishedTaskClaimAddsItsCoinsOnce()
        {
            // TaskItem0 and TaskItem9 are done and claimable for this player, TaskItem1 at 24/40
            // is not.
            var g = Player(25, 0, "/ITEM_DESTROY_COUNT/:[0,0]", "700");
            var s = Run(g, Hub, "click Button-Task", "wait 1", "show TaskItem0", "show TaskItem1", "show TaskItem9",
                "click TaskItem0/claim", "wait 1", "show GetPropPage/CoinsRoot", "show TaskItem0", "show GameMainPage/TopBarPage/Frame/Button-coins");
            Assert.Contains("Text \"20/20\"\nclaim sprite:btn_claim [Button]", s[0]);
            Assert.Contains("Text \"24/40\"\nclaim sprite:btn_claim [Button off]", s[1]);
            Assert.Contains("Text \"500/500\"\nclaim sprite:btn_claim [Button]", s[2]);
            // Claiming task 0 shows 40 coins, and the top bar goes from 100 to 140.
            Assert.Contains("CoinsRoot\ncoins sprite:coin\nText \"40\"", s[3]);
            Assert.Contains("complete", s[4]);
            Assert.DoesNotContain("claim", s[4]);
            Assert.Contains("Text \"140\"", s[5]);
            // A second run on the same Game keeps HOME and its prefs, so the claimed task offers
            // no claim and coins stay at 140.
            s = Run(g, Hub, "click Button-Task", "wait 1", "show TaskItem0");
            Assert.DoesNotContain("claim", s[0]);
            Assert.Equal(140, g.Pref("/COINS/"));
        }

        [Fact]
        public void WatchGivesTwentyCoinsAndThenShowsTheWait()
        {
            var g = Player(3);
            // One watch adds 20 coins (100 to 120), counts 1 of 3 for the day and swaps the watch
            // button for a countdown whose text starts with 14:5.
            var s = Run(g, Hub, "click Button-Video", "wait 1", "click Button-watch", "wait 2", "show Video/Frame", "show GameMainPage/TopBarPage/Frame/Button-coins");
            Assert.Contains("remainTimes \"1/3\"", s[0]);
            Assert.Contains("Button-remain sprite:btn_remain\nText \"14:5", s[0]);
            Assert.DoesNotContain("Button-watch", s[0]);
            Assert.Contains("Text \"120\"", s[1]);
            Assert.Equal(1, g.Pref("/TOTAL_FREE_COINS_VIDEO_TIMES/"));
        }

        [Fact]
        public void ThirdViewOfTheDayReachesTheLimit()
        {
            // The key holds today's date as ToShortDateString formats it in this process; 2
            // earlier views make this watch the third.
            var g = Player(3, 0, "/FREE_COINS_VIDEO_TIMES_TODAY/" + DateTime.Now.ToShortDateString(), "2");
            var s = Run(g, Hub, "click Button-Video", "wait 1", "click Button-watch", "wait 2", "show Video/Frame");
            Assert.Contains("remainTimes \"3/3\"", s[0]);
            Assert.Contains("Button-watch sprite:btn_watch [Button off]", s[0]);
            Assert.DoesNotContain("Button-remain", s[0]);
            // 100 + 20 = 120: the third view still pays, then the button turns off with no
            // countdown.
            Assert.Equal(120, g.Pref("/COINS/"));
        }

        [Fact]
        public void ConnectSubmitsTheLevelAndShowsTheRankingWithThePlayersRow()
        {
            var g = Player(3);
            var s = Run(g, Hub, "click Button-Rank", "wait 1", "click Button-connect", "wait 2", "show Rank");
            // For a player at level 3 the logged SUBMIT_SCORE request carries intValue 2; the game
            // writes it to standard error, read through g.Err.
            Assert.Contains("SDK request 41 SUBMIT_SCORE {\"ID\":41,\"intValue\":2", g.Err);
            Assert.DoesNotContain("Button-connect", s[0]);
            Assert.Contains("PlayerRankItem sprite:rank_item\nRank \"50\"", s[0]);
            Assert.Contains("Name \"You\"\nScore \"200\"", s[0]);
            // The five top rows carry ranks 1 to 5, apart from the player's own row at rank 50.
            for (int i = 0; i < 5; i++)
                Assert.Contains("RankItem" + i + " sprite:rank_item\nRank \"" + (i + 1) + "\"", s[0]);
            Assert.Empty(g.Errors);
        }

        [Fact]
        public void SettingsSwitchSoundAndMusicCloseAndMenuGoesToTheStartScreen()
        {
            var g = Player(3);
            var s = Run(g, Hub, "click Button-settings", "wait 1", "click Frame/Buttons/Button-Sound", "click Frame/Buttons/Button-Music",
                "show SettingsPage/Frame/Buttons", "click Button-Restart", "wait 1", "show UIRoot/Canvas",
                "click Button-settings", "wait 1", "click Button-Music-mute", "click Button-Menu", "wait 1", "show UIRoot/Canvas");
            // One click each turns Sound and Music into their mute buttons.
            Assert.Contains("Button-Sound-mute", s[0]);
            Assert.Contains("Button-Music-mute", s[0]);
            // The trailing space tells the unmuted Button-Sound line apart from Button-Sound-mute.
            Assert.DoesNotContain("Button-Sound ", s[0]);
            // The default of 1 makes a missing key fail, so this passes only on a saved 0.
            Assert.Equal(0, g.Pref("/SOUND_EFFECT/", 1));
            // Restart closes settings and leaves the hub on the canvas.
            Assert.DoesNotContain("SettingsPage", s[1]);
            Assert.Contains("GameMainPage", s[1]);
            // Menu, after unmuting music, goes to the start screen and closes both hub and
            // settings.
            Assert.Contains("LoginPage", s[2]);
            Assert.DoesNotContain("GameMainPage", s[2]);
            Assert.DoesNotContain("SettingsPage", s[2]);
            // The default of 0 makes only a saved 1 pass, so unmuting music was stored.
            Assert.Equal(1, g.Pref("/BACK_SOUND/", 0));
        }
    }
}
