/*
 * Tests the in-level props (hammer, cross and colourful), buying them, the newcomer pack and the
 * gift video, all on one fixed 5x5 board. Level writes that board into level JSON with two targets
 * of 30 fruits each. Prefs seeds coins and prop counts, and Play prefixes the clicks that reach
 * the board. Fruits and Text then read counts and quoted values out of the dump. At turns a row
 * and column into a click through the Xs and Ys tables.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace FruitGarden.Tests
{
    public class PropTests
    {
        // A 5x5 board with fixed colours, no match and a few moves; no square makes new fruits, so nothing random falls in.
        static readonly string[] Board = { "23102", "20231", "12311", "02003", "03003" };
        /// <summary>
        /// Xs holds the column centres and Ys the row centres, with index 0 at the left and at the
        /// top.
        /// </summary>
        static readonly string[] Xs = { "-1.03", "-0.52", "-0.01", "0.51", "1.02" };
        static readonly string[] Ys = { "1.13", "0.62", "0.11", "-0.41", "-0.92" };

        static string At(int row, int col) => "click " + Xs[col] + "," + Ys[row];

        static Dictionary<int, string> Level(int level = 1, int moves = 20)
        {
            // Each digit of Board becomes a plain fruit of that colour, taken row by row, which
            // gives the 25 middle items.
            var mid = string.Join(",", Board.SelectMany(r => r).Select(c => "{\"id\":0,\"color\":" + c + ",\"hp\":1}"));
            var none = string.Join(",", Enumerable.Repeat("null", 25));
            // Target 1 counts colour-0 fruits and target 2 colour-1 fruits, each starting at 30,
            // which the HUD texts target1 and target2 show.
            var json = "{\"level\":" + level + ",\"maxRows\":5,\"maxCols\":5,\"moves\":" + moves + ",\"colorLimit\":4,"
                + "\"star1\":3000,\"star2\":9000,\"star3\":15000,\"squareFlag\":[" + string.Join(",", Enumerable.Repeat("true", 25)) + "],"
                + "\"bottomItems\":[" + none + "],\"middleItems\":[" + mid + "],\"coverItems\":[" + none + "],"
                + "\"genSquareList\":[{\"row\":99,\"col\":0}],"
                + "\"targetList\":[{\"itemData\":{\"id\":0,\"color\":0,\"hp\":1},\"count\":30},{\"itemData\":{\"id\":0,\"color\":1,\"hp\":1},\"count\":30}]}";
            // The JSON is always keyed as level 1, whatever level number it carries inside. The
            // newcomer test copies it to key 16 when it needs that level.
            return new Dictionary<int, string> { { 1, json } };
        }

        /// <summary>
        /// "more" holds key and value pairs that add to or override the defaults. An odd count
        /// throws on more[i + 1].
        /// </summary>
        static Dictionary<string, string> Prefs(int coins, int hammers, params string[] more)
        {
            var p = new Dictionary<string, string> { { "/FIRST_LAUNCH/", "1" }, { "/COINS/", coins.ToString() },
                { "HAMMERcount", hammers.ToString() }, { "CROSScount", "3" }, { "COLORFULcount", "3" } };
            for (int i = 0; i < more.Length; i += 2)
                p[more[i]] = more[i + 1];
            return p;
        }

        // From the menu to the first level (the first play goes straight to its gift page), board dealt.
        static readonly string[] ToLevel = { "wait 2", "click Button-Play", "wait 2", "click GiftPage/Frame/buttons/Button-Play", "wait 8" };

        static string[] Play(params string[] cmds) => ToLevel.Concat(cmds).ToArray();

        /// <summary>
        /// Each fruit on the board dumps as a "MatchItem sprite:" line, so this counts the fruits
        /// left.
        /// </summary>
        static int Fruits(string screen) => Regex.Matches(screen, "MatchItem sprite:").Count;

        // The text under a HUD object, e.g. Text(o, "Button-hammer") or Text(o, "target1").
        static string Text(string screen, string name) => Regex.Match(screen.Substring(screen.IndexOf(name)), "\"([^\"]*)\"").Groups[1].Value;

        /// <summary>
        /// Worked counts: the cross at (2,2) takes row "12311" plus column 2 (digits 1, 2, 0, 0
        /// above and below), 9 squares in all. Two of them are colour 0 (30 - 2 = 28), four are
        /// colour 1 (30 - 4 = 26), and 25 - 9 = 16 fruits are left. The colourful prop at (0,2)
        /// picks colour 1, which appears five times on the board.
        /// </summary>
        [Theory]
        [InlineData("Button-hammer", 4, 0, 24, "29", "30", "HAMMERcount")]   // one square: the apple in the corner
        [InlineData("Button-cross", 2, 2, 16, "28", "26", "CROSScount")]     // its row and its column: 9 squares
        [InlineData("Button-colorful", 0, 2, 20, "30", "25", "COLORFULcount")] // every fruit of the colour pressed (5)
        public void APropClearsItsSquaresForOnePropAndNoMove(string button, int row, int col, int left, string target1, string target2, string key)
        {
            var g = new Game(Prefs(300, 3), Level());
            var o = g.Run(Play("click " + button, At(row, col), "wait 4", "show Items", "show ScoreBoard", "show Banner"));
            Assert.Equal(left, Fruits(o));
            Assert.Equal(target1, Text(o, "target1"));
            Assert.Equal(target2, Text(o, "target2"));
            // Using a prop spends no move (MoveText stays 20) and one of the three props, both on
            // the button and in the saved count.
            Assert.Equal("20", Text(o, "MoveText"));
            Assert.Equal("2", Text(o, button));
            Assert.Equal(2, g.Pref(key));
            Assert.Empty(g.Errors);
        }

        [Fact]
        public void APropPressedTwiceIsPutAwayAndTheBoardSwapsAgain()
        {
            var g = new Game(Prefs(300, 3), Level());
            // The second press puts the hammer away, so the next two clicks swap (4,0) and (4,1).
            // Row 4 "03003" becomes "30003", with three colour-0 fruits in a line: target1 goes 30
            // - 3 = 27 and one move is spent.
            var o = g.Run(Play("click Button-hammer", "click GamePlayPage/Button-hammer", At(4, 0), At(4, 1), "wait 4", "show ScoreBoard", "show Banner"));
            Assert.Equal("19", Text(o, "MoveText"));
            Assert.Equal("27", Text(o, "target1"));
            Assert.Equal("3", Text(o, "Button-hammer"));
            Assert.Equal(3, g.Pref("HAMMERcount"));
        }

        [Fact]
        public void WithNoHammerLeftItsButtonSellsThreeForCoinsThenTheLevelGoesOn()
        {
            var g = new Game(Prefs(100, 0), Level());
            var o = g.Run(Play("click Button-hammer", "wait 1", "show BuyPropsPage",
                "click Button-Buy", "wait 1", "show GetPropPage", "show Banner/hammer", "click GetPropPage/trigger", "wait 1", "show Canvas",
                "click Button-Buy", "wait 1", "show IAPPage", "click IAPPage/Frame/Button-close", "wait 1",
                "click BuyPropsPage/Frame/Button-close", "wait 1", "show Canvas",
                "click Button-hammer", At(4, 0), "wait 4", "show ScoreBoard", "show Banner"));
            // Splitting at each "Canvas\n" heading gives three parts: the sale before the first
            // Canvas dump, the screen after the first tap up to the second dump, and the board
            // after both pages close.
            var parts = o.Split("Canvas\n");
            var sale = parts[0];
            Assert.Contains("hammer sprite:prop_hammer", sale.Substring(sale.IndexOf("BuyPropsPage")));
            // The 90 price is paid from 100 coins, leaving 10, which is too little for a second
            // purchase.
            Assert.Equal("90", Text(sale, "Price"));
            Assert.Equal("100", Text(sale, "Button-coin"));
            var got = sale.Substring(sale.IndexOf("GetPropPage"));
            Assert.Contains("PropRoot\n    hammer sprite:prop_hammer", got);
            Assert.Equal("3", Text(got, "Button-hammer"));
            var afterTap = parts[1];
            Assert.DoesNotContain("GetPropPage", afterTap.Substring(0, afterTap.IndexOf("IAPPage")));
            Assert.Equal("10", Text(afterTap, "Button-coin"));
            Assert.Contains("Coins shop", afterTap); // 10 coins buy no more: the coin shop opens instead
            var back = parts[2];
            Assert.DoesNotContain("BuyPropsPage", back);
            Assert.DoesNotContain("IAPPage", back);
            // The last ScoreBoard dump follows the hammer used after the pages close. (4,0) holds
            // colour 0, so target1 drops to 29, and 2 of the 3 bought hammers remain.
            var hammered = o.Substring(o.LastIndexOf("\nScoreBoard"));
            Assert.Equal("29", Text(hammered, "target1"));
            Assert.Equal("2", Text(hammered, "Button-hammer"));
            Assert.Equal(10, g.Pref("/COINS/"));
            Assert.Equal(2, g.Pref("HAMMERcount"));
            Assert.Empty(g.Errors);
        }

        [Fact]
        public void TheNewcomerPackBuysNothingClosesAndWaitsADayAndAdsStay()
        {
            // shown after a failed level past 15, seven times in ten: a fresh player tries until it comes
            Game g = null;
            string o = "";
            // Each pass plays level 16 with one move in a fresh game. The loop stops once the
            // first shown block, the NewComerPackagePage dump, contains "Newcomer pack", and it
            // runs at most 12 times. o starts empty, so the first pass always runs.
            for (int i = 0; i < 12 && !Game.Shows(o).FirstOrDefault("").Contains("Newcomer pack"); i++) // the first loss shows it
            {
                var levels = Level(16, 1);
                levels[16] = levels[1]; // Retry starts level 16 itself
                g = new Game(Prefs(300, 3), levels);
                // Swapping (4,0) and (4,1) uses the only move without meeting the targets, so
                // closing the out-of-moves page leads to the failed page. The script then retries,
                // loses the same way and shows the screen again.
                o = g.Run(Play(At(4, 0), At(4, 1), "wait 6", "click OutOfLimitPage/Frame/Button-close", "wait 3", "show NewComerPackagePage",
                    "click NewComerPackagePage/Frame/Buttons/Button-buy", "wait 2", "show NewComerPackagePage/Frame/Title",
                    "click NewComerPackagePage/Frame/Buttons/Button-close", "wait 2", "show Canvas",
                    "click Button-retry", "wait 3", "click GiftPage/Frame/buttons/Button-Play", "wait 8", At(4, 0), At(4, 1), "wait 6",
                    "click OutOfLimitPage/Frame/Button-close", "wait 3", "show Canvas"));
            }
            Assert.Contains("Newcomer pack", o);
            Assert.Equal("300", Text(o, "Button-coin"));
            Assert.Contains("Title \"Newcomer pack\"", o.Substring(o.IndexOf("Button-coin"))); // still open after Buy
            var after = o.Substring(o.IndexOf("Canvas"));
            Assert.DoesNotContain("NewComerPackagePage", after);
            Assert.Contains("Level Failed", after);
            var again = o.Substring(o.LastIndexOf("\nCanvas")); // the same day a second loss shows no pack
            Assert.DoesNotContain("NewComerPackagePage", again);
            Assert.Contains("Level Failed", again);
            Assert.Equal(1, g.Pref("/TOTAL_NEWCOMER_PACKAGE_SHOW_TIMES/"));
            // The stored next show time lies more than 23 hours after the test's current clock.
            Assert.True(long.Parse(g.Prefs()["/NEXT_NEWCOMER_PACKAGE_SHOW_TICKS/"]) > System.DateTime.Now.AddHours(23).Ticks);
            Assert.Equal(300, g.Pref("/COINS/"));
            Assert.False(g.Prefs().ContainsKey("/NEWCOMER_PACKAGE_BUYED/"));
            Assert.False(g.Prefs().ContainsKey("/REMOVE_ADS/"));
        }

        [Fact]
        public void TheGiftVideoPutsAPropIntoTheLevel()
        {
            var g = new Game(Prefs(300, 3), Level());
            // Button-Get is clicked before Play, and Frame2 of the gift page then shows the prop
            // that was won, as a gift_ sprite.
            var o = g.Run("wait 2", "click Button-Play", "wait 2", "click Button-Get", "wait 1", "show GiftPage/Frame/Frame2",
                "click GiftPage/Frame/buttons/Button-Play", "wait 8", "show Items");
            var gift = Regex.Match(o, "Prop\n\\s+(\\w+) sprite:gift_").Groups[1].Value;
            // Maps the gift's name to its name on the board. A stripe dumps as horizontal or
            // vertical, hence the H or V. An unknown name throws from the dictionary index.
            var onBoard = new Dictionary<string, string> { { "stripe", "Stripe[HV]" }, { "bomb", "Bomb" }, { "colorful", "Colorful" } }[gift];
            Assert.Single(Regex.Matches(o, "\n\\s+" + onBoard + " sprite:"));
            // One of the 25 squares holds the prop in place of a fruit, so 24 fruits are left.
            Assert.Equal(24, Fruits(o));
            Assert.Contains("SDK request 3 {\"ID\":3,\"intValue\":0,\"stringValue\":\"gift\"}", g.Err);
        }

        [Fact]
        public void ClosingTheGiftPageGoesBackToTheMap()
        {
            // The game gets no preferences or levels, so the first Play opens the gift page, and
            // its close button returns to the map.
            var o = new Game().Run("wait 2", "click Button-Play", "wait 2", "click GiftPage/Frame/Button-Close", "wait 2", "show Canvas");
            Assert.Contains("SmallLevelPage", o);
            Assert.DoesNotContain("GiftPage", o);
            Assert.DoesNotContain("GamePlayPage", o);
        }

        [Fact]
        public void TheGiftPageOfALevelWithoutGiftsOffersNoVideo()
        {
            // The single level is numbered 9 inside its JSON. Its gift page keeps Button-Play but
            // has no Button-Get.
            var o = new Game(levels: Level(9)).Run("wait 2", "click Button-Play", "wait 2", "show GiftPage/Frame/buttons");
            Assert.Contains("Button-Play", o);
            Assert.DoesNotContain("Button-Get", o);
        }
    }
}
