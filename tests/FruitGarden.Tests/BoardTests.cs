/*
 * xUnit tests that script the game through Game: commands such as click, wait and show run in
 * order, and the printed blocks are checked for texts and board layouts. Level writes a level's
 * JSON from a compact board string, and Play runs the start commands and then the test's own on a
 * Game whose only level is that JSON, failing on any recorded error. Click and Swap turn cells
 * into click positions, and Board and Counts read cells and numbers back out of a block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace FruitGarden.Tests
{
    // The board: building each level, starting level 1, swapping, matching and the special items.
    // Each test plays level 1 from a small file with fixed colours, so every board it reads is known.
    public class BoardTests
    {
        const string Items = "show ObjsRoot/CellMask/Items";
        const string Targets = "show GamePlayPage/ScoreBoard/Collect";

        // No line; swapping (1,2) with (2,2) lines up three 5s in row 2; (4,3) with (4,4) makes no line.
        // New fruits per column are 0 1 2 0 1, so what falls in is known too.
        const string Three = "3 3 5 5 4;4 4 5 4 3;5 5 3 4 4;3 3 5 5 3;5 4 3 3 4";

        // Rows split by ";": a digit is a fruit of that colour, H/V/B + colour a striped item or bomb, C the colourful item.
        // gens: the colour each column's new fruits have; without it new items are collectables, which never match.
        static string Level(string board, string targets, int[] gens = null, int moves = 20)
        {
            // Cells are flattened row by row, so row r, column c is entry r × columns + c in every
            // per-square array; the column count comes from the first row.
            var rows = board.Split(';').Select(r => r.Split(' ')).ToArray();
            var cells = rows.SelectMany(r => r).ToArray();
            // A lone digit becomes a plain fruit (id 0) of that colour; otherwise H gives id 1, V
            // id 2 and any other letter id 7, with the colour from the last character, so "V4" is
            // id 2, colour 4; C is id 8, colour 0.
            string Item(string t) => t == "C" ? "{\"id\":8,\"color\":0,\"hp\":1}"
                : $"{{\"id\":{(t.Length == 1 ? 0 : "HVB".IndexOf(t[0]) switch { 0 => 1, 1 => 2, _ => 7 })},\"color\":{t[^1]},\"hp\":1}}";
            string Gen(int id, int color) => $"[{{\"Probability\":100,\"itemData\":{{\"id\":{id},\"color\":{color},\"hp\":1}}}}]";
            string Nulls() => "[" + string.Join(",", cells.Select(c => "null")) + "]";
            // Every square is open, and the star thresholds and colour limit are fixed; a target
            // "5:10" becomes a plain fruit of colour 5 with count 10, and gens, when given, become
            // one generating square per column on row 0.
            return $"{{\"level\":1,\"maxRows\":{rows.Length},\"maxCols\":{rows[0].Length},\"moves\":{moves},\"colorLimit\":3,\"star1\":100,\"star2\":5000,\"star3\":9000," +
                $"\"squareFlag\":[{string.Join(",", cells.Select(c => "true"))}],\"bottomItems\":{Nulls()},\"coverItems\":{Nulls()}," +
                $"\"middleItems\":[{string.Join(",", cells.Select(Item))}],\"targetList\":[" +
                string.Join(",", targets.Split(',').Select(t => $"{{\"itemData\":{{\"id\":0,\"color\":{t.Split(':')[0]},\"hp\":1}},\"count\":{t.Split(':')[1]}}}")) + "]," +
                (gens == null ? "\"defaultGenList\":" + Gen(11, 0)
                    : "\"genSquareList\":[" + string.Join(",", gens.Select((c, i) => $"{{\"row\":0,\"col\":{i},\"genList\":{Gen(0, c)}}}")) + "]") + "}";
        }

        // Plays level 1 of the given board: start, then the commands; returns the output split into the blocks `show` printed.
        static string[] Play(string level, params string[] commands)
        {
            var g = new Game(levels: new Dictionary<int, string> { { 1, level } });
            var blocks = Game.Shows(g.Run(Game.Start.Concat(commands).ToArray()));
            Assert.Empty(g.Errors);
            return blocks;
        }

        // A press on square (row, col) of a board of that many rows and columns (squares are 0.512 apart, centred on 0.25,-0.15).
        static string Click(int rows, int cols, int r, int c) =>
            string.Format(CultureInfo.InvariantCulture, "click {0:F2},{1:F2}", 0.25 + 0.512 * (c - cols / 2f), -0.15 + 0.512 * (rows / 2f - r));

        static string[] Swap(int rows, int cols, int r1, int c1, int r2, int c2, double wait = 6) =>
            new[] { Click(rows, cols, r1, c1), Click(rows, cols, r2, c2), "wait " + wait.ToString(CultureInfo.InvariantCulture) };

        // The items `show` listed, as board rows: fruit colour, H/V/B + colour, C colourful, X collectable, "." nothing.
        static string[] Board(string block, int rows, int cols)
        {
            var b = new string[rows, cols];
            foreach (Match m in Regex.Matches(block, @"sprite:(\S+) @\((-?[\d.]+), (-?[\d.]+)\)"))
            {
                // Inverts Click: x 1.02 on 5 columns gives (1.02 − 0.25) / 0.512 + 2.5 ≈ 4.0,
                // column 4, and y −0.92 on 5 rows gives 2.5 − (−0.92 + 0.15) / 0.512 ≈ 4.0, row 4.
                int c = (int)Math.Round((double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) - 0.25) / 0.512 + cols / 2.0);
                int r = (int)Math.Round(rows / 2.0 - (double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture) + 0.15) / 0.512);
                // Turns the sprite name's prefix into board notation, so stripe_h_5 becomes H5 and
                // fruit_3 becomes 3; a later sprite at the same square overwrites an earlier one.
                b[r, c] = Regex.Replace(m.Groups[1].Value, "fruit_|stripe_h_|stripe_v_|bomb_|colorful|collect_1",
                    t => t.Value switch { "fruit_" => "", "stripe_h_" => "H", "stripe_v_" => "V", "bomb_" => "B", "colorful" => "C", _ => "X" });
            }
            return Enumerable.Range(0, rows).Select(r => string.Join(" ", Enumerable.Range(0, cols).Select(c => b[r, c] ?? "."))).ToArray();
        }

        /// <summary>
        /// The word boundary keeps MoveText and ScoreText out, so only the plain Text numbers, the
        /// target counters, are read, in the order printed.
        /// </summary>
        static string[] Counts(string block) => Regex.Matches(block, "\\bText \"(\\d+)\"").Select(m => m.Groups[1].Value).ToArray();

        [Fact]
        public void EveryLevelFileBuildsItsBoardWithItsItemsOnTheSquares()
        {
            // A player past the last level starts each level from the map, reads its board and goes back through the pause menu;
            // level 4's guide holds the pause button, so it comes last.
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", "Levels");
            // OrderBy is stable and false sorts before true, so with five files the order is 1, 2,
            // 3, 5, 4; the files must be named 1.json to N.json.
            var order = Enumerable.Range(1, Directory.GetFiles(dir, "*.json").Length).OrderBy(n => n == 4).ToArray();
            var g = new Game(new Dictionary<string, string> { { "/FIRST_LAUNCH/", "1" }, { "/FIRST_PLAY/", "1" }, { "/CURRENT_LEVEL/", "41" } });
            // Nine commands per level; SkipLast(4) drops the last level's pause and menu steps, so
            // the run ends on that level's board.
            var boards = Game.Shows(g.Run(new[] { "wait 3", "click Button-Play", "wait 1", "click Chapter1", "wait 1" }.Concat(order.SelectMany(n => new[]
                { "click Level" + n + "/level", "wait 1", "click GiftPage/Frame/buttons/Button-Play", "wait 7", "show ObjsRoot", "click Button-Pause", "wait 1", "click Button-Menu", "wait 1" }))
                .SkipLast(4).ToArray()));
            Assert.Empty(g.Errors);
            Assert.Equal(order.Length, boards.Length);
            for (int i = 0; i < order.Length; i++)
            {
                var text = File.ReadAllText(Path.Combine(dir, order[i] + ".json"));
                var o = boards[i];
                // Squares are the positions of bg sprites; items are the lines indented six spaces
                // directly under the Items node, each reduced to its position.
                var squares = Regex.Matches(o, @"bg sprite:\S+ (@\(.*\))").Select(m => m.Groups[1].Value).ToList();
                var items = Regex.Matches(Regex.Match(o, @"\n    Items\n(      .*\n)*").Value, @"^      \S+ sprite:\S+ (@\(.*?\))", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToList();
                var d = JsonDocument.Parse(text).RootElement;
                // Open squares must match the true flags, items must match the non-null entries of
                // all three layers (a layer missing from the file counts 0), and every item must
                // sit on a square's position.
                Assert.Equal(d.GetProperty("squareFlag").EnumerateArray().Count(e => e.GetBoolean()), squares.Count);
                Assert.Equal(new[] { "bottomItems", "middleItems", "coverItems" }.Sum(k => d.TryGetProperty(k, out var a) && a.ValueKind == JsonValueKind.Array
                    ? a.EnumerateArray().Count(e => e.ValueKind != JsonValueKind.Null) : 0), items.Count);
                Assert.All(items, p => Assert.Contains(p, squares));
            }
        }

        [Fact]
        public void PlayOnTheStartScreenOpensTheBoardOfLevelOneWithItsHud()
        {
            var b = Play(Level(Three, "5:10,4:12", moves: 25), "show GamePlayPage/ScoreBoard", Items);
            Assert.Contains("LevelNum \"1\"", b[0]);
            Assert.Contains("MoveText \"25\"", b[0]);
            Assert.Contains("ScoreText \"0\"", b[0]);
            Assert.Matches("target1\\s+image sprite:fruit_5[\\s\\S]*Text \"10\"[\\s\\S]*target2\\s+image sprite:fruit_4[\\s\\S]*Text \"12\"", b[0]);
            Assert.Equal(Three.Split(';'), Board(b[1], 5, 5));
        }

        [Fact]
        public void AnEmptyEntryInTheGeneratingSquaresIsPassedOver()
        {
            var b = Play(Level(Three, "5:10").Replace("\"defaultGenList\"", "\"genSquareList\":[null],\"defaultGenList\""), Items);
            Assert.Equal(Three.Split(';'), Board(b[0], 5, 5));
        }

        [Fact]
        public void ASwapThatMakesALineClearsItScoresCountsAMoveAndTheTargetsAndNewFruitsFallIn()
        {
            var b = Play(Level(Three, "5:10", new[] { 0, 1, 2, 0, 1 }), Swap(5, 5, 1, 2, 2, 2).Append("show GamePlayPage/ScoreBoard").Append(Items).ToArray());
            Assert.Contains("MoveText \"19\"", b[0]);
            Assert.Contains("ScoreText \"180\"", b[0]);
            Assert.Equal(new[] { "7" }, Counts(b[0]));
            // Swapping (1,2)=5 with (2,2)=3 clears 5 5 5 in row 2; columns 0 to 2 drop their top
            // two items one row and take their generator colours 0, 1, 2 on row 0, and the 5
            // target goes from 10 to 7.
            Assert.Equal(new[] { "0 1 2 5 4", "3 3 5 4 3", "4 4 3 4 4", "3 3 5 5 3", "5 4 3 3 4" }, Board(b[1], 5, 5));
        }

        [Fact]
        public void ASwapWithoutALineSwapsBackFreeAndAClickOnANonNeighbourMovesTheSelection()
        {
            var b = Play(Level(Three, "5:10", new[] { 0, 1, 2, 0, 1 }),
                Click(5, 5, 0, 0), "show SelectFrame", Click(5, 5, 4, 4), "show SelectFrame",
                Click(5, 5, 4, 3), "wait 0.2", Items, "wait 5", "show GamePlayPage/ScoreBoard/Move", Items);
            // Click(5,5,0,0) is x = 0.25 + 0.512 × (0 − 2.5) = −1.03 and y = −0.15 + 0.512 × 2.5 =
            // 1.13; square (4,4), not next to (0,0), then moves the frame to (1.02, −0.92).
            Assert.Contains("@(-1.03, 1.13)", b[0]);
            Assert.Contains("@(1.02, -0.92)", b[1]);
            // 0.2 seconds into the swap of (4,3) with (4,4), the 4 has left its square; after the
            // swap back, moves stay at 20 and the board is as it started.
            Assert.DoesNotContain("fruit_4 @(1.02, -0.92)", b[2]);
            Assert.Contains("MoveText \"20\"", b[3]);
            Assert.Equal(Three.Split(';'), Board(b[4], 5, 5));
        }

        [Fact]
        public void FourInALineMakesAStripedItemThatClearsItsColumnWhenCrushed()
        {
            var b = Play(Level("3 4 5 3 4 5;4 4 5 5 3 5;5 3 4 3 5 4;3 4 5 4 3 5;4 5 3 4 5 3;3 3 4 3 3 4", "3:30,4:30,5:30"),
                Swap(6, 6, 1, 4, 2, 4).Append(Items).Concat(Swap(6, 6, 1, 2, 1, 3)).Append(Targets).Append(Items).ToArray());
            // Swapping (1,4)=3 with (2,4)=5 lines up four 5s in row 1, columns 2 to 5; the striped
            // item stays at column 4, where the moved 5 landed, and the other cleared squares take
            // the items above them.
            Assert.Equal("4 4 5 3 V5 5", Board(b[0], 6, 6)[1]);
            Assert.Equal(new[] { "27", "29", "22" }, Counts(b[1]));
            // The second swap lines up 5 V5 5 in row 1; crushing V5 clears column 4, which refills
            // with collectables, since this level has no gens.
            Assert.Equal(new[] { "3 4 X X X X", "4 4 3 X X X", "5 3 4 3 X 4", "3 4 5 4 X 5", "4 5 3 4 X 3", "3 3 4 3 X 4" }, Board(b[2], 6, 6));
        }

        [Fact]
        public void AnLMakesABombThatClearsItsAreaWhenCrushed()
        {
            var b = Play(Level("3 4 3 3 4 5;4 3 5 4 3 3;3 4 5 3 4 4;5 4 3 5 5 3;4 5 5 4 3 4;3 3 4 3 3 5", "3:30,4:30,5:30"),
                Swap(6, 6, 3, 2, 4, 2).Append(Items).Concat(Swap(6, 6, 3, 1, 4, 1)).Append(Targets).Append(Items).ToArray());
            // Swapping (3,2)=3 with (4,2)=5 puts 5s down column 2 from row 1 to row 3 and along
            // row 3 from column 2 to column 4, an L whose corner (3,2) becomes B5.
            Assert.Equal("5 4 B5 3 4 3", Board(b[0], 6, 6)[3]);
            Assert.Equal(new[] { "27", "26", "22" }, Counts(b[1]));
            Assert.Equal(new[] { "X X X X X 5", "3 X X X 4 3", "4 X X X 3 4", "3 4 X X 4 3", "4 3 X 3 3 4", "3 3 4 3 3 5" }, Board(b[2], 6, 6));
        }

        [Fact]
        public void FiveInALineMakesTheColourfulItemThatClearsEveryFruitOfTheColourItIsSwappedWith()
        {
            var b = Play(Level("4 2 3 5 3 5;5 5 4 5 5 4;3 5 5 2 4 2;2 4 4 2 3 4;5 4 2 4 5 5;4 2 3 5 3 2", "2:30,3:30,4:30,5:30"),
                Swap(6, 6, 1, 2, 2, 2).Append(Items).Concat(Swap(6, 6, 1, 2, 2, 2, 8)).Append(Targets).Append(Items).ToArray());
            // Swapping (1,2)=4 with (2,2)=5 makes five 5s across row 1, and the colourful item
            // takes the middle square (1,2).
            Assert.Equal("4 2 C 5 3 4", Board(b[0], 6, 6)[1]);
            Assert.Equal(new[] { "30", "30", "20", "25" }, Counts(b[1]));
            // Swapping the colourful item with the 4 now under it clears every 4: none is left,
            // the 4 target falls from 30 to 20, and the 5 target keeps the 25 left by the first
            // line.
            Assert.Equal(new[] { "X X X X X X", "X X X X X X", "X X X 5 3 5", "3 2 3 2 3 2", "2 5 2 2 5 5", "5 2 3 5 3 2" }, Board(b[2], 6, 6));
        }

        [Fact]
        public void TwoStripedItemsSwappedTogetherClearARowAndAColumn()
        {
            var b = Play(Level("4 5 4 5 3 5;4 4 5 4 5 4;3 4 H3 V4 4 3;3 5 3 5 3 3;5 4 4 3 4 5;3 3 4 3 5 3", "3:30,4:30,5:30"),
                Swap(6, 6, 2, 2, 2, 3).Append("show GamePlayPage/ScoreBoard").Append(Items).ToArray());
            Assert.Contains("MoveText \"19\"", b[0]);
            Assert.Equal(new[] { "25", "26", "28" }, Counts(b[0]));
            // Row 2 and column 3 go: rows 0 and 1 drop one row, collectables fill row 0, and
            // column 3 refills entirely with collectables; the swap counts as one move.
            Assert.Equal(new[] { "X X X X X X", "4 5 4 X 3 5", "4 4 5 X 5 4", "3 5 3 X 3 3", "5 4 4 X 4 5", "3 3 4 X 5 3" }, Board(b[1], 6, 6));
        }
    }
}
