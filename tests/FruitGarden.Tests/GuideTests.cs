/*
 * Plays built or shipped levels as level 1 and checks the tutorial guide, the idle hint,
 * reshuffling and the out-of-moves end from the player's printed output. Level writes a board's
 * JSON and Play installs it. Run (or Game.Run) sends the start commands followed by the test's
 * own. The output is then cut at each "Items" or "GuideCanvas" header, so every part after the
 * first begins at one snapshot. Hinted and Board read those snapshots, and Poll repeats
 * half-second waits with shows so a state that appears at an uncertain moment is still caught.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace FruitGarden.Tests
{
    public class GuideTests
    {
        /// <summary>
        /// Unlike Game.Start this stops right after the gift page's Play with no wait, so each test
        /// sets how long the board runs before its first command.
        /// </summary>
        static readonly string[] Start = { "wait 2", "click Button-Play", "wait 2", "click GiftPage/Frame/buttons/Button-Play" };

        // A level with fixed fruits: rows of colour digits ("012/340"); put replaces cells (row-major index) by other items.
        static string Level(string rows, params (int cell, string item)[] put)
        {
            // Example: "012/340" gives maxRows 2, maxCols 3 (taken from the first row) and six
            // plain fruits of id 0 with colours 0,1,2,3,4,0.
            var r = rows.Split('/');
            var cells = string.Concat(r).Select(c => "{\"id\":0,\"color\":" + c + ",\"hp\":1}").ToArray();
            // Cell indices run across each row in turn, so in a 4x4 board 2 and 3 are the two
            // right cells of the top row.
            foreach (var p in put)
                cells[p.cell] = p.item;
            string nulls = string.Join(",", Enumerable.Repeat("null", cells.Length));
            // Every square is enabled, no bottom or cover items, 20 moves and one target of 30
            // colour-0 fruits.
            return "{\"level\":1,\"maxRows\":" + r.Length + ",\"maxCols\":" + r[0].Length + ",\"moves\":20,\"colorLimit\":6,"
                + "\"star1\":100,\"star2\":200,\"star3\":300,\"squareFlag\":[" + string.Join(",", Enumerable.Repeat("true", cells.Length))
                + "],\"bottomItems\":[" + nulls + "],\"coverItems\":[" + nulls + "],\"middleItems\":[" + string.Join(",", cells)
                + "],\"targetList\":[{\"itemData\":{\"id\":0,\"color\":0,\"hp\":1},\"count\":30}]}";
        }

        static Game Play(string level) => new Game(levels: new Dictionary<int, string> { { 1, level } });

        /// <summary>
        /// s[0] is everything before the first "Items" header; s[1] runs from the first shown Items
        /// block to the next, and so on.
        /// </summary>
        static string[] Run(Game g, params string[] commands) => g.Run(Start.Concat(commands).ToArray()).Split("Items\n");

        // The items a hint is pulsing (grown above their size): "sprite @(x, y)".
        static string[] Hinted(string items) => Regex.Matches(items, @"sprite:(\S+) (@\([^)]*\)) scale=([\d.]+)")
            .Where(m => double.Parse(m.Groups[3].Value, System.Globalization.CultureInfo.InvariantCulture) > 1)
            .Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).OrderBy(s => s).ToArray();

        // The board as colours in row order, read from the items' positions.
        static string Board(string items) => string.Concat(Regex.Matches(items, @"fruit_(\d) @\(([-\d.]+), ([-\d.]+)\)")
            .OrderBy(m => -double.Parse(m.Groups[3].Value)).ThenBy(m => double.Parse(m.Groups[2].Value)).Select(m => m.Groups[1].Value));

        /// <summary>
        /// Example: Poll(2, "A") gives wait 0.5, show A, wait 0.5, show A; 24 rounds span 12
        /// seconds.
        /// </summary>
        static string[] Poll(int times, params string[] shows) =>
            Enumerable.Range(0, times).SelectMany(_ => new[] { "wait 0.5" }.Concat(shows.Select(s => "show " + s))).ToArray();

        [Fact]
        public void GuideShowsEachStepLetsOnlyItsSquaresPlayAndCloses()
        {
            // Shipped level 4 with any target count of 9 raised to 99, installed as level 1.
            var level4 = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Levels/4.json")).Replace("\"count\": 9", "\"count\": 99");
            var g = Play(level4);
            var o = g.Run(Start.Concat(new[] { "wait 6", "show GuideCanvas",
                "click 0.51,1.64", "click 1.02,1.64", "wait 2", "show MoveText",     // a match outside the guide
                "click -0.01,1.13", "click -0.01,0.62", "wait 5", "show GuideCanvas", "show MoveText",
                "click 0.51,-0.92", "click 0.51,-1.43", "wait 5", "show GuideCanvas" }).ToArray());
            // s[1] holds the first guide snapshot and the MoveText shown after the swap outside
            // the guide, so "15" there means that swap spent no move; s[2] shows step two after
            // one move.
            var s = o.Split("GuideCanvas\n");
            Assert.Contains("Content sprite:guide_1", s[1]);
            Assert.Contains("Text sprite:guide_text_1", s[1]);
            Assert.Contains("MoveText \"15\"", s[1]);
            Assert.Contains("Content sprite:guide_2", s[2]);
            Assert.Contains("MoveText \"14\"", s[2]);
            Assert.DoesNotContain("GuidePage", s[3]);
            Assert.Empty(g.Errors);
        }

        [Fact]
        public void HintPulsesTheOnlyMoveAndASwapClearsIt()
        {
            // Cells are 0.51 apart: x -0.77, -0.26, 0.25, 0.76 and y 0.87 down to -0.66. The
            // hinted pair is the left column's bottom two (2 over 1); swapping them makes row
            // three 1110. The clicked pair is the top row's middle two, which matches nothing, yet
            // the hint is gone after it.
            var g = Play(Level("3121/3322/2110/1230"));
            var s = Run(g, "wait 8.75", "show CellMask/Items", "click -0.26,0.87", "click 0.25,0.87", "show CellMask/Items");
            Assert.Equal(new[] { "fruit_1 @(-0.77, -0.66)", "fruit_2 @(-0.77, -0.15)" }, Hinted(s[1]));
            Assert.Empty(Hinted(s[2]));
            Assert.Empty(g.Errors);
        }

        [Fact]
        public void HintShowsTwoSpecialsThatCanBeSwapped()
        {
            // The top-right pair becomes two specials drawn as stripe_h_3 and stripe_v_1; the
            // plain board is the next test's, so a hint on them and no "No_more_matching" mean the
            // pair counts as a move.
            var g = Play(Level("0031/0220/3113/2003", (2, "{\"id\":1,\"color\":3,\"hp\":1}"), (3, "{\"id\":2,\"color\":1,\"hp\":1}")));
            var o = g.Run(Start.Concat(Poll(24, "CellMask/Items")).ToArray());
            Assert.Contains(o.Split("Items\n"), i => Hinted(i).SequenceEqual(new[] { "stripe_h_3 @(0.25, 0.87)", "stripe_v_1 @(0.76, 0.87)" }));
            Assert.DoesNotContain("No_more_matching", o);
        }

        [Fact]
        public void ABoardWithoutMovesIsReshuffledAndHinted()
        {
            var g = Play(Level("0031/0220/3113/2003"));
            var o = g.Run(Start.Concat(Poll(30, "CellMask/Items", "WordRoot")).Append("show OutOfLimitPage").ToArray());
            var s = o.Split("Items\n");
            Assert.Contains("No_more_matching", o);
            string after = Board(s.Last());
            Assert.NotEqual("0031022031132003", after);
            // The start board holds six 0s, three 1s, three 2s and four 3s; the reshuffled order
            // differs but sorts the same.
            Assert.Equal("0000001112223333", string.Concat(after.OrderBy(c => c)));
            Assert.Contains(s, i => Hinted(i).Length == 2);
            // OutOfLimitPage is absent, so play goes on after the reshuffle.
            Assert.Contains("no such object: OutOfLimitPage", o);
            Assert.Empty(g.Errors);
        }

        [Fact]
        public void ABoardThatCannotBeReshuffledEndsTheGame()
        {
            // Colours 0 to 3 appear twice each and 4 once, so no colour appears three times.
            var g = Play(Level("012/340/123"));
            var o = g.Run(Start.Concat(Poll(24, "WordRoot")).Append("show OutOfLimitPage").ToArray());
            Assert.Contains("No_more_matching", o);
            // Searching from the last "OutOfLimitPage" reads the final show, after all polls.
            Assert.Contains("Title \"Out of moves\"", o.Substring(o.LastIndexOf("OutOfLimitPage")));
        }
    }
}
