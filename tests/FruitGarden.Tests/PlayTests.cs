/*
 * Plays whole levels on 5x5 boards that are written as short strings and turned into level JSON by
 * Level. Play hands one or two such levels to a new Game. Run flattens strings and command arrays
 * into one newline-joined script, runs it, splits the output into one block per "show", and fails
 * if the game logged any error. Cell clicks are screen coordinates: x from -1.03 to 1.02 for
 * columns 0 to 4, and y from 1.13 to -0.92 for rows 0 to 4.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace FruitGarden.Tests
{
    // Playing a level to its end: obstacles, win, lose and pause, on small 5x5 boards with fixed colours.
    public class PlayTests
    {
        // No line of three; swap A (row 0, columns 2 and 3) lines up three fruits of colour 0 in row 0,
        // swap B (row 4, columns 2 and 3) three of colour 1 in row 4. Neither touches the other rows.
        const string Board = "0 0 1 0 2/1 2 3 1 3/2 3 1 2 1/3 1 2 3 2/1 1 3 1 3";
        /// <summary>
        /// Two clicks on neighbouring cells make one swap. The five-second wait lets the crush, the
        /// falls and the refills end before the next command.
        /// </summary>
        static readonly string[] SwapA = { "click -0.01,1.13", "click 0.51,1.13", "wait 5" };
        static readonly string[] SwapB = { "click -0.01,-0.92", "click 0.51,-0.92", "wait 5" };

        // A cell is a fruit colour, "id:color:hp", "." for nothing or "#" for no square; rows are split by "/".
        static string Level(string middle, int moves, string targets, string cover = null, string bottom = null, string more = "", int level = 1)
        {
            // Row separators become spaces, so five rows of five cells give a flat array of 25
            // cells in row-major order.
            string[] Cells(string g) => g.Replace("/", " ").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var cells = Cells(middle);
            // When g is null, every cell counts as ".", so an omitted cover or bottom layer
            // becomes a list of nulls as long as the middle one.
            string Items(string g) => "[" + string.Join(",", (g == null ? cells.Select(c => ".") : Cells(g)).Select(c =>
            {
                if (c == "." || c == "#") return "null";
                // A bare colour gets id 0 and hp 1, so "2" becomes {"id":0,"color":2,"hp":1},
                // while "3:0:3" keeps id 3, colour 0 and hp 3.
                var p = (c.Contains(':') ? c : "0:" + c + ":1").Split(':');
                return $"{{\"id\":{p[0]},\"color\":{p[1]},\"hp\":{p[2]}}}";
            })) + "]";
            // maxCols is the cell count divided by the row count, e.g. 25 / 5 = 5, which holds
            // only when every row has the same length.
            int rows = middle.Split('/').Length;
            // With star thresholds of 1, 100 and 1000000, a score from 100 up to below 1000000
            // shows two stars, as the win test checks. "more" is spliced in after targetList
            // inside the object, so it must begin with a comma.
            return $"{{\"level\":{level},\"maxRows\":{rows},\"maxCols\":{cells.Length / rows},\"moves\":{moves},\"colorLimit\":4,\"star1\":1,\"star2\":100,\"star3\":1000000," +
                $"\"squareFlag\":[{string.Join(",", cells.Select(c => c == "#" ? "false" : "true"))}],\"middleItems\":{Items(middle)}," +
                $"\"coverItems\":{Items(cover)},\"bottomItems\":{Items(bottom)},\"targetList\":[{targets}]{more}}}";
        }

        // Fixed new fruits per column (0 3 2 1 3): what falls in after one row is cleared makes no line.
        static readonly string Gens = ",\"genSquareList\":[" + string.Join(",", new[] { 0, 3, 2, 1, 3 }.Select((c, i) =>
            $"{{\"row\":0,\"col\":{i},\"genList\":[{{\"Probability\":100,\"itemData\":{{\"id\":0,\"color\":{c},\"hp\":1}}}}]}}")) + "]";

        /// <summary>
        /// The target names an item id: id 0 with colour 0 stands for colour-0 fruits, and id 11
        /// for the collectable.
        /// </summary>
        static string Target(int id, int count) => $"{{\"itemData\":{{\"id\":{id},\"color\":0,\"hp\":1}},\"count\":{count}}}";

        static Game Play(string level, Dictionary<string, string> prefs = null, string level2 = null)
        {
            var levels = new Dictionary<int, string> { { 1, level } };
            if (level2 != null) levels[2] = level2;
            return new Game(prefs, levels);
        }

        /// <summary>
        /// Each part is either one command or a string array such as SwapA. Any other object type
        /// fails on the string cast.
        /// </summary>
        static string Cmds(params object[] parts) => string.Join("\n", parts.SelectMany(p => p as string[] ?? new[] { (string)p }));

        /// <summary>
        /// Every test in this class goes through here, so an error logged anywhere in a script
        /// fails the test even when its own assertions pass.
        /// </summary>
        static string[] Run(Game g, params object[] parts)
        {
            var blocks = Game.Shows(g.Run(Cmds(parts)));
            Assert.Empty(g.Errors);
            return blocks;
        }

        /// <summary>
        /// Regex.Escape makes the text match literally, so the dots and parentheses in coordinates
        /// need no escaping.
        /// </summary>
        static int Count(string s, string what) => Regex.Matches(s, Regex.Escape(what)).Count;

        [Fact]
        public void ACrushNextToThemTakesALifeFromAnObstacleACoverAndAFloorAndBreaksALock()
        {
            // swap A matches (0,0)..(0,2): a stone below (0,1), oil over (1,2), a lock on (0,0), a floor under (0,1)
            var g = Play(Level(Board.Replace("1 2 3 1 3/2", "1 3:0:3 3 1 3/2"), 10, Target(0, 50),
                cover: "6:0:1 . . . ./. . 5:0:2 . ./. . . . ./. . . . ./. . . . .", bottom: ". 9:0:2 . . ./. . . . ./. . . . ./. . . . ./. . . . .", more: Gens));
            // Between the two CellMask dumps, each layer's sprite number drops by one from the hp
            // given in the level: stone 3 to 2, oil 2 to 1, floor 2 to 1. The lock, which had hp
            // 1, is gone.
            var s = Run(g, Game.Start, "show CellMask", SwapA, "show CellMask");
            foreach (var t in new[] { "Obstacle_1 sprite:obstacle_3", "oil sprite:oil_2", "Floor sprite:floor_2", "lock sprite:lock_1" })
                Assert.Contains(t, s[0]);
            foreach (var t in new[] { "Obstacle_1 sprite:obstacle_2", "oil sprite:oil_1", "Floor sprite:floor_1", "MatchItem sprite:fruit_0 @(-1.03, 1.13)" })
                Assert.Contains(t, s[1]);
            Assert.DoesNotContain("lock", s[1]);
        }

        [Fact]
        public void TheVirusSpreadsToAFruitAfterMovesThatDoNotCrushIt()
        {
            // a virus at (4,4), out of reach of both swaps
            var g = Play(Level(Board.Substring(0, Board.Length - 1) + "10:0:1", 10, Target(0, 50), more: Gens));
            // The last cell of Board becomes a virus (id 10). Both swaps are played before the
            // second show, and the virus count rises from 1 to 2.
            var s = Run(g, Game.Start, "show CellMask", SwapA, SwapB, "show CellMask");
            Assert.Equal(1, Count(s[0], "Virus sprite:virus"));
            Assert.Equal(2, Count(s[1], "Virus sprite:virus"));
        }

        [Fact]
        public void TheCountdownItemEndsTheGameAtZeroAndBuyingMovesAddsFiveToIt()
        {
            // The last cell becomes a countdown item (id 17) with hp 2. Swap A takes it to
            // remain_1 and swap B to zero, which opens OutOfLimitPage with 8 of the 10 moves left.
            // Buying then shows remain_5.
            var g = Play(Level(Board.Substring(0, Board.Length - 1) + "17:3:2", 10, Target(0, 50), more: Gens));
            var s = Run(g, Game.Start, "show remain", SwapA, "show remain", SwapB, "show UIRoot/Canvas", "click Button-Buy", "wait 3", "show remain");
            Assert.Contains("remain_2", s[0]);
            Assert.Contains("remain_1", s[1]);
            Assert.Contains("OutOfLimitPage", s[2]);
            Assert.Contains("MoveText \"8\"", s[2]);
            Assert.Contains("remain_5", s[3]);
        }

        [Fact]
        public void ACollectableThatFallsOntoTheExitLeavesAndCountsForTheTarget()
        {
            // Row 3, column 0 holds a collectable (id 11), with the exit below it at (4,0). Swap B
            // clears (4,0)..(4,2), so the collectable drops onto the exit and meets the target of
            // one.
            var g = Play(Level(Board.Replace("/3 1 2 3 2/", "/11:0:1 1 2 3 2/"), 10, Target(11, 1),
                more: ",\"exitList\":[{\"row\":4,\"col\":0}]"));
            var s = Run(g, Game.Start, "show Collect_1", SwapB, "show CellMask", "wait 20", "show UIRoot/Canvas");
            Assert.Contains("@(-1.03, -0.41)", s[0]);
            Assert.DoesNotContain("Collect_1", s[1]);
            Assert.Contains("GameWinPage", s[2]);
        }

        [Fact]
        public void ADoorPassesTheItemAboveItToTheSquareBelowItsOtherEnd()
        {
            // column 4 has no square in row 2: a door leads from (1,4) to (3,4); the swap clears (3,2)..(3,4)
            var g = Play(Level("0 0 1 0 2/1 2 3 1 11:0:1/2 3 1 2 #/3 1 2 3 3/1 2 3 1 2", 10, Target(0, 50),
                more: Gens + ",\"doorList\":[{\"beginRow\":1,\"beginCol\":4,\"endRow\":3,\"endCol\":4}]"));
            // The two clicks swap (3,2) and (4,2) vertically. The collectable is drawn first at
            // (1,4) and then at (3,4), past row 2, which has no square in that column.
            var s = Run(g, Game.Start, "show Collect_1", "click -0.01,-0.41", "click -0.01,-0.92", "wait 5", "show Collect_1");
            Assert.Contains("@(1.02, 0.62)", s[0]);
            Assert.Contains("@(1.02, -0.41)", s[1]);
        }

        [Fact]
        public void WinningTurnsMovesLeftIntoBonusShowsStarsAndScoreSavesThemAndNextStartsLevelTwo()
        {
            // Three moves and a target of three colour-0 fruits: swap A meets the target with one
            // move, and the two moves left turn into bonus until MoveText reads 0.
            var g = Play(Level(Board, 3, Target(0, 3)), level2: Level(Board, 3, Target(0, 3), level: 2));
            var s = Run(g, Game.Start, SwapA, "wait 20", "show Move", "show GameWinPage", "click Button-next", "wait 3", "show UIRoot/Canvas");
            Assert.Contains("MoveText \"0\"", s[0]);
            Assert.Equal(2, Count(s[1], "show sprite:star"));
            // The score is read from the win page, must be above 180, and must equal the saved
            // "/SCORE/1". The two stars shown match the 2 saved under "/START_COUNT/1".
            int score = int.Parse(Regex.Match(s[1], "ScoreText \"(\\d+)\"").Groups[1].Value);
            Assert.True(score > 3 * 60, "score " + score);
            Assert.Equal(score, g.Pref("/SCORE/1"));
            Assert.Equal(2, g.Pref("/START_COUNT/1"));
            Assert.Equal(2, g.Pref("/CURRENT_LEVEL/"));
            Assert.Contains("GiftPage", s[2]);
            Assert.Contains("LevelText \"2\"", s[2]);
        }

        [Fact]
        public void TheFirstWinOfLevelSevenAsksForARatingOnNext()
        {
            // This is the same win as the previous test, but the level is numbered 7, and
            // Button-next then opens the rating prompt.
            var g = Play(Level(Board, 3, Target(0, 3), level: 7));
            var s = Run(g, Game.Start, SwapA, "wait 20", "click Button-next", "wait 3", "show UIRoot/Canvas");
            Assert.Contains("Title \"Enjoying Fruit Garden?\"", s[0]);
        }

        [Fact]
        public void RetryOnTheWinPagePlaysTheLevelAgainAndCloseGoesToTheLevelMap()
        {
            var g = Play(Level(Board, 3, Target(0, 3)));
            // Retry opens level 1's gift page again. Its Play button deals the level afresh with
            // all 3 moves, and closing a second win leads to the level map.
            var s = Run(g, Game.Start, SwapA, "wait 20", "click Button-retry", "wait 3", "show UIRoot/Canvas",
                "click GiftPage/Frame/buttons/Button-Play", "wait 6", "show Move", SwapA, "wait 20", "click Button-close", "wait 3", "show UIRoot/Canvas");
            Assert.Contains("GiftPage", s[0]);
            Assert.Contains("LevelText \"1\"", s[0]);
            Assert.Contains("MoveText \"3\"", s[1]);
            Assert.Contains("SmallLevelPage", s[2]);
            Assert.DoesNotContain("GameWinPage", s[2]);
            Assert.DoesNotContain("GamePlayPage", s[2]);
        }

        [Fact]
        public void OutOfMovesBuyingFiveMovesCosts90CoinsAndPlayGoesOn()
        {
            // With one move and a target of 50, swap A uses the last move without a win, so the
            // out-of-moves page opens.
            var g = Play(Level(Board, 1, Target(0, 50), more: Gens));
            var s = Run(g, Game.Start, SwapA, "wait 3", "show OutOfLimitPage", "click Button-Buy", "wait 3", "show UIRoot/Canvas", SwapB, "show Move");
            Assert.Contains("Button-Buy sprite:btn_buy [Button]\n        Text \"90\"", s[0]);
            Assert.Contains("Button-coin sprite:btn_coins [Button]\n      Text \"300\"", s[0]);
            Assert.DoesNotContain("OutOfLimitPage", s[1]);
            Assert.Contains("MoveText \"5\"", s[1]);
            Assert.Contains("MoveText \"4\"", s[2]);
            // The purchase takes the 90 shown on Buy from the 300 coins (300 - 90 = 210) and gives
            // 5 moves, one of which swap B uses.
            Assert.Equal(210, g.Pref("/COINS/"));
        }

        [Fact]
        public void OutOfMovesWithTooFewCoinsBuyOpensTheCoinShopAndSpendsNothing()
        {
            // 50 coins are fewer than the 90 price, so Buy opens the coin shop and moves stay at
            // 0.
            var g = Play(Level(Board, 1, Target(0, 50)), new Dictionary<string, string> { { "/FIRST_LAUNCH/", "1" }, { "/COINS/", "50" } });
            var s = Run(g, Game.Start, SwapA, "wait 3", "click Button-Buy", "wait 2", "show UIRoot/Canvas");
            Assert.Contains("IAPPage", s[0]);
            Assert.Contains("MoveText \"0\"", s[0]);
            Assert.Equal(50, g.Pref("/COINS/"));
        }

        [Fact]
        public void ClosingOutOfMovesShowsTheFailedPageWhoseRetryRestartsAndBackGoesToTheLevelMap()
        {
            var g = Play(Level(Board, 1, Target(0, 50)));
            var close = new[] { "wait 3", "click OutOfLimitPage/Frame/Button-close", "wait 3" };
            var s = Run(g, Game.Start, SwapA, close, "show GameFailedPage", "click Button-retry", "wait 3", "show UIRoot/Canvas",
                "click GiftPage/Frame/buttons/Button-Play", "wait 6", "show ScoreBoard", "show CellMask", SwapA, close, "click Button-back", "wait 3", "show UIRoot/Canvas");
            Assert.Contains("Title \"Level Failed\"", s[0]);
            Assert.Contains("LevelText \"1\"", s[0]);
            Assert.Contains("GiftPage", s[1]);
            Assert.DoesNotContain("GameFailedPage", s[1]);
            Assert.Contains("MoveText \"1\"", s[2]);
            Assert.Contains("ScoreText \"0\"", s[2]);
            // After retry the board is dealt again in full: all 25 cells hold a MatchItem, the
            // score is 0 and the single move is back.
            Assert.Equal(25, Count(s[3], "MatchItem"));
            Assert.Contains("SmallLevelPage", s[4]);
            Assert.DoesNotContain("GameFailedPage", s[4]);
            Assert.False(g.Prefs().ContainsKey("/TOTAL_NEWCOMER_PACKAGE_SHOW_TIMES/")); // no pack below level 16: no show counted
            Assert.False(g.Prefs().ContainsKey("/NEXT_NEWCOMER_PACKAGE_SHOW_TICKS/"));
        }

        [Fact]
        public void PauseStopsPlayUntilContinueAndSwitchesSoundAndMusic()
        {
            var g = Play(Level(Board, 10, Target(0, 50)));
            // While the game is paused, swap A changes nothing (MoveText stays 10). After
            // Button-Restart the pause page is gone and the next swap counts. Escape opens the
            // pause page, and after Button-Music-mute it closes it again.
            var s = Run(g, Game.Start, "click Button-Pause", "wait 1", "show GamePausePage", SwapA, "show Move",
                "click Button-Sound", "click Button-Music", "show GamePausePage", "click Button-Restart", "wait 2", "show UIRoot/Canvas",
                SwapA, "show Move", "key Escape", "wait 1", "show UIRoot/Canvas", "click Button-Music-mute", "key Escape", "wait 2", "show UIRoot/Canvas");
            foreach (var t in new[] { "Title \"Paused\"", "Button-Restart", "Button-Retry", "Button-Menu", "Button-Sound sprite", "Button-Music sprite" })
                Assert.Contains(t, s[0]);
            Assert.Contains("MoveText \"10\"", s[1]);
            Assert.Contains("Button-Sound-mute", s[2]);
            Assert.Contains("Button-Music-mute", s[2]);
            Assert.DoesNotContain("Button-Sound sprite", s[2]);
            Assert.DoesNotContain("GamePausePage", s[3]);
            Assert.Contains("MoveText \"9\"", s[4]);
            Assert.Contains("GamePausePage", s[5]);
            Assert.DoesNotContain("GamePausePage", s[6]);
            // Sound is switched once and music twice (Button-Music, then Button-Music-mute), so
            // the saved values end at 0 and 1.
            Assert.Equal(0, g.Pref("/SOUND_EFFECT/", 1));
            Assert.Equal(1, g.Pref("/BACK_SOUND/", 0));
        }

        [Fact]
        public void PauseRetryRestartsTheLevelAndMenuGoesToTheLevelMap()
        {
            var g = Play(Level(Board, 10, Target(0, 50)));
            // Escape opens the pause page here, and its Retry and Menu buttons are the ones
            // tested.
            var s = Run(g, Game.Start, SwapA, "key Escape", "wait 1", "click Button-Retry", "wait 3", "show UIRoot/Canvas",
                "click GiftPage/Frame/buttons/Button-Play", "wait 6", "show Move", "key Escape", "wait 1", "click Button-Menu", "wait 3", "show UIRoot/Canvas");
            Assert.Contains("GiftPage", s[0]);
            Assert.DoesNotContain("GamePlayPage", s[0]);
            Assert.Contains("MoveText \"10\"", s[1]);
            Assert.Contains("SmallLevelPage", s[2]);
            Assert.DoesNotContain("GamePausePage", s[2]);
        }
    }
}
