/*
 * Looks for a swap the player can make on the match-three board and, when none exists, rearranges
 * items so that one does. CheckPossibleCombines scans the board against a fixed set of four-square
 * patterns (a swap pair plus two squares that must share a colour) using CheckSquaresMatch, then
 * against two-square swaps of special items using CheckSpecialMatch. The first hit is stored in
 * nextMoveSquares and its swap pair is highlighted through showTip; if there is no hit, it calls
 * LevelManager.NoMatches and restarts itself. FindNewMatch walks the same patterns with
 * CheckSquaresCanGenMatch to choose a spot. HandleRandomSwitch then plants a colour arrangement
 * there, shuffles the other squares until no ready-made match remains, and animates every item to
 * its new square.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FruitGarden;

/// <summary>
/// Single scene component reached through the static Instance, with every board query going through
/// LevelManager.Instance.
/// </summary>
public class AI : MonoBehaviour {

    /// <summary>
    /// Assigned in Start, so other objects can reach this component through AI.Instance only after
    /// Start has run.
    /// </summary>
    public static AI Instance;

    /// <summary>
    /// Cleared at the start of each CheckPossibleCombines run and read after its scan; it decides
    /// whether NoMatches is called.
    /// </summary>
    public bool gotTip = false;

    private int tipID;

    /// <summary>
    /// Set to true each time CheckPossibleCombines passes its one-second delay.
    /// </summary>
    public bool allowShowTip = false;

    public int corCount = 0;

    /// <summary>
    /// Rebuilt as a new list on each CheckPossibleCombines run that reaches the scan. The first two
    /// entries are the squares to swap, and four-square patterns add the two matching squares after
    /// them. showTip and ResetTips only use the first two entries.
    /// </summary>
    private List<Square> nextMoveSquares;

    // Use this for initialization
    private void Start()
    {
        // Start runs after Awake, so anything that reads Instance earlier gets null.
        Instance = this;
    }

    IEnumerator reset()
    {
        while (true)
        {
            yield return new WaitForSeconds(15f);
        }
    }

    /// <summary>
    /// Passes straight through to LevelManager. Callers pass offsets such as col - 2 or row + 2
    /// that can fall off the board, and the Check methods reject any null result.
    /// </summary>
    private Square GetSquare(int row, int col)
    {
        return LevelManager.Instance.GetSquare(row, col);
    }


    /// <summary>
    /// True when moving the item from the second square into the first would line it up with the
    /// two match squares. For example, with (row,col), (row+1,col), (row,col-1), (row,col-2), the
    /// item at (row+1,col) lands beside the two items to its left. The first square's own item is
    /// not inspected, only whether the two squares can switch.
    /// </summary>
    bool CheckSquaresMatch(Square moveHere, Square moveThis, Square match1, Square match2)
    {
        // Any off-board or missing square rules out the pattern.
        if (moveHere == null || moveThis == null || match1 == null || match2 == null)
        {
            return false;
        }

        // Only MatchItem contents count; empty squares and other item types cannot form this kind
        // of line.
        if (moveThis.MiddleItem == null || !(moveThis.MiddleItem is MatchItem)
            || match1.MiddleItem == null || !(match1.MiddleItem is MatchItem)
            || match2.MiddleItem == null || !(match2.MiddleItem is MatchItem))
        {
            return false;
        }

        // All three colours must be equal, and the switch must also be allowed by the squares
        // themselves, so blocked swaps are never offered as tips.
        if (match1.MiddleItem.color == match2.MiddleItem.color
            && match1.MiddleItem.color == moveThis.MiddleItem.color
            && moveHere.CanSwitchWith(moveThis))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True when swapping two adjacent squares triggers a special-item combination instead of a
    /// plain colour line. Two MatchItems qualify only if both kinds values lie in 1 to 3. Otherwise
    /// a ColorfulItem on either side decides through CheckSwitchWithItem.
    /// </summary>
    bool CheckSpecialMatch(Square moveHere, Square moveThis)
    {
        if (moveHere == null || moveThis == null)
        {
            return false;
        }

        MatchItem t1 = moveHere.MiddleItem as MatchItem;
        MatchItem t2 = moveThis.MiddleItem as MatchItem;

        ColorfulItem c1 = moveHere.MiddleItem as ColorfulItem;
        ColorfulItem c2 = moveThis.MiddleItem as ColorfulItem;

        // The swap itself must be legal before any item combination is considered.
        if (!moveHere.CanSwitchWith(moveThis))
        {
            return false;
        }

        EliminateType type = EliminateType.NONE;

        // Each pairing of kinds 1, 2 and 3 returns true, whatever the order. For example, kinds 1
        // and 3 take the THREE_HORIZONTAL branch. Any other kinds value, such as 0 on either side,
        // falls through to false without reaching the ColorfulItem check.
        if (t1 != null && t2 != null)
        {
            if (t1.kinds == 1 && t2.kinds == 1)
            {
                type = EliminateType.CROSS_HORIZONTAL;
                return true;
            }
            else if (t1.kinds == 2 && t2.kinds == 2)
            {
                type = EliminateType.CROSS_VERTICAL;
                return true;
            }
            else if ((t1.kinds == 1 && t2.kinds == 2) || (t1.kinds == 2 && t2.kinds == 1))
            {
                type = EliminateType.HORIZONTAL_VERTICAL;
                return true;
            }
            else if ((t1.kinds == 1 && t2.kinds == 3) || (t1.kinds == 3 && t2.kinds == 1))
            {
                type = EliminateType.THREE_HORIZONTAL;
                return true;
            }
            else if ((t1.kinds == 2 && t2.kinds == 3) || (t1.kinds == 3 && t2.kinds == 2))
            {
                type = EliminateType.THREE_VERTICAL;
                return true;
            }
            else if (t1.kinds == 3 && t2.kinds == 3)
            {
                type = EliminateType.FIVE_SUDOKU;
                return true;
            }

            return false;
        }

        // This is reached only when the two items are not both MatchItem. Each ColorfulItem
        // present is asked whether it reacts to the item on the other square, so a pair of two
        // ColorfulItems gets two chances.
        if (c1 != null || c2 != null)
        {
            if (c1 != null)
            {
                if (c1.CheckSwitchWithItem(moveThis.MiddleItem))
                {
                    return true;
                }
            }

            if (c2 != null)
            {
                if (c2.CheckSwitchWithItem(moveHere.MiddleItem))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Decides whether a pattern spot can be used for planting a match. Unlike CheckSquaresMatch,
    /// it ignores colours entirely. All four squares must hold MatchItems, neither swap square may
    /// have a CoverItem, and the pair must be switchable. The spot is rejected if the item in the
    /// second, third or fourth square reports IsNormal().
    /// </summary>
    bool CheckSquaresCanGenMatch(Square moveHere, Square moveThis, Square match1, Square match2)
    {
        if (moveHere == null || moveThis == null || match1 == null || match2 == null)
        {
            return false;
        }

        if (moveThis.MiddleItem == null || !(moveThis.MiddleItem is MatchItem)
            || match1.MiddleItem == null || !(match1.MiddleItem is MatchItem)
            || match2.MiddleItem == null || !(match2.MiddleItem is MatchItem)
            || moveHere.MiddleItem == null || !(moveHere.MiddleItem is MatchItem))
        {
            return false;
        }

        // Covered squares are excluded here because HandleRandomSwitch also skips covered squares
        // when it collects items to move.
        if (moveHere.CoverItem != null || moveThis.CoverItem != null)
        {
            return false;
        }

        if (!moveHere.CanSwitchWith(moveThis))
        {
            return false;
        }

        if (moveThis.MiddleItem.IsNormal() 
            || match1.MiddleItem.IsNormal() 
            || match2.MiddleItem.IsNormal())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Entry point for non-coroutine callers. Each call starts another independent scan, and a scan
    /// that finds no move restarts itself.
    /// </summary>
    public void OnCheckPossibleCombines()
    {
        StartCoroutine(CheckPossibleCombines());
    }

    /// <summary>
    /// The one-second delay comes before anything else, so board changes made in the meantime are
    /// seen by the scan. The coroutine then waits frame by frame until the game is in PLAYING. It
    /// ends at the first pattern hit with that tip shown. If there is no hit, it reports NoMatches
    /// and schedules a fresh run one frame later.
    /// </summary>
    public IEnumerator CheckPossibleCombines()
    {
        yield return new WaitForSeconds(1f);

        allowShowTip = true;

        int maxRow = LevelManager.Instance.data.maxRows;
        int maxCol = LevelManager.Instance.data.maxCols;

        // Nothing in this scan sets gotTip to true, and every hit leaves through yield break, so
        // getting past the loops with gotTip false means no move was found.
        gotTip = false;

        while (LevelManager.Instance == null)
        {
            yield return new WaitForEndOfFrame();
        }

        // While the state is anything other than PLAYING, such as during the rearrangement tween
        // that sets PLAYING only when it completes, the scan simply waits.
        while (LevelManager.Instance.GameState != GameState.PLAYING)
        {
            yield return new WaitForEndOfFrame();
        }

        if (LevelManager.Instance.GameState == GameState.PLAYING)
        {
            this.nextMoveSquares = new List<Square>();

            Square moveThis = null;
            Square moveHere = null;
            Square match1 = null;
            Square match2 = null;

            // Guards the case where the state changed between the wait above and the start of the
            // scan.
            if (LevelManager.Instance.GameState != GameState.PLAYING)
            {
                yield break;
            }

            int startRow = 0;
            int maxRowTmp = LevelManager.Instance.data.maxRows;
            int startCol = 0;
            int maxColTmp = LevelManager.Instance.data.maxCols;

            int dirChan = UnityEngine.Random.Range(0, 2);
            int dir = UnityEngine.Random.Range(0, 2);
            // Scans column by column, and row by row inside each column, so when several moves
            // exist the tip always shows the one at the lowest column, then the lowest row.
            for (int col = startCol; col < maxColTmp; col++)
            {
                for (int row = startRow; row < maxRowTmp; row++)
                {
                    // The first argument is always the target square (row,col) and the second is
                    // the neighbour whose item would move into it. For instance, (row+1,col)
                    // sliding into (row,col) next to (row,col-1) and (row,col-2) forms a
                    // horizontal line of three ending at the target.
                    moveThis = GetSquare(row, col);
                    moveHere = GetSquare(row + 1, col);
                    match1 = GetSquare(row, col - 1);
                    match2 = GetSquare(row, col - 2);

                    if (CheckSquaresMatch(moveThis, moveHere, match1, match2))
                    {
                        nextMoveSquares.Add(moveThis);
                        nextMoveSquares.Add(moveHere);
                        nextMoveSquares.Add(match1);
                        nextMoveSquares.Add(match2);
                        this.showTip(nextMoveSquares);
                        yield break;
                    }

                    moveThis = GetSquare(row, col);
                    moveHere = GetSquare(row - 1, col);
                    match1 = GetSquare(row, col - 1);
                    match2 = GetSquare(row, col - 2);

                    if (CheckSquaresMatch(moveThis, moveHere, match1, match2))
                    {
                        nextMoveSquares.Add(moveThis);
                        nextMoveSquares.Add(moveHere);
                        nextMoveSquares.Add(match1);
                        nextMoveSquares.Add(match2);
                        this.showTip(nextMoveSquares);
                        yield break;
                    }

                    moveThis = GetSquare(row, col);
                    moveHere = GetSquare(row + 1, col);
                    match1 = GetSquare(row, col + 1);
                    match2 = GetSquare(row, col + 2);

                    if (CheckSquaresMatch(moveThis, moveHere, match1, match2))
                    {
                        nextMoveSquares.Add(moveThis);
                        nextMoveSquares.Add(moveHere);
                        nextMoveSquares.Add(match1);
                        nextMoveSquares.Add(match2);
                        this.showTip(nextMoveSquares);
                        yield break;
                    }

                    moveThis = GetSquare(row, col);
                    moveHere = GetSquare(row - 1, col);
                    match1 = GetSquare(row, col + 1);
                    match2 = GetSquare(row, col + 2);

                    if (CheckSquaresMatch(moveThis, moveHere, match1, match2))
                    {
                        nextMoveSquares.Add(moveThis);
                        nextMoveSquares.Add(moveHere);
                        nextMoveSquares.Add(match1);
                        nextMoveSquares.Add(match2);
                        this.showTip(nextMoveSquares);
                        yield break;
                    }

                    // From here the lines run vertically. Here the item at (row,col+1) moves left
                    // into (row,col) below (row-2,col) and (row-1,col), in row-index order.
                    moveThis = GetSquare(row, col);
                    moveHere = GetSquare(row, col + 1);
                    match1 = GetSquare(row - 2, col);
                    match2 = GetSquare(row - 1, col);

                    if (CheckSquaresMatch(moveThis, moveHere, match1, match2))
                    {
                        nextMoveSquares.Add(moveThis);
                        nextMoveSquares.Add(moveHere);
                        nextMoveSquares.Add(match1);
                        nextMoveSquares.Add(match2);
                        this.showTip(nextMoveSquares);
                        yield break;
                    }

                    moveThis = GetSquare(row, col);
                    moveHere = GetSquare(row, col + 1);
                    match1 = GetSquare(row + 1, col);
                    match2 = GetSquare(row + 2, col);

                    if (CheckSquaresMatch(moveThis, moveHere, match1, match2))
                    {
                        nextMoveSquares.Add(moveThis);
                        nextMoveSquares.Add(moveHere);
                        nextMoveSquares.Add(match1);
                        nextMoveSquares.Add(match2);
                        this.showTip(nextMoveSquares);
                        yield break;
                    }

                    moveThis = GetSquare(row, col);
                    moveHere = GetSquare(row, col - 1);
                    match1 = GetSquare(row - 1, col);
                    match2 = GetSquare(row - 2, col);

                    if (CheckSquaresMatch(moveThis, moveHere, match1, match2))
                    {
                        nextMoveSquares.Add(moveThis);
                        nextMoveSquares.Add(moveHere);
                        nextMoveSquares.Add(match1);
                        nextMoveSquares.Add(match2);
                        this.showTip(nextMoveSquares);
                        yield break;
                    }

                    moveThis = GetSquare(row, col);
                    moveHere = GetSquare(row, col - 1);
                    match1 = GetSquare(row + 1, col);
                    match2 = GetSquare(row + 2, col);

                    if (CheckSquaresMatch(moveThis, moveHere, match1, match2))
                    {
                        nextMoveSquares.Add(moveThis);
                        nextMoveSquares.Add(moveHere);
                        nextMoveSquares.Add(match1);
                        nextMoveSquares.Add(match2);
                        this.showTip(nextMoveSquares);
                        yield break;
                    }

                    // These two straight cases bring in the neighbour from the opposite side of
                    // the line. Here the item from (row,col-1) joins (row,col+1) and (row,col+2).
                    moveThis = GetSquare(row, col);
                    moveHere = GetSquare(row, col - 1);
                    match1 = GetSquare(row, col + 1);
                    match2 = GetSquare(row, col + 2);

                    if (CheckSquaresMatch(moveThis, moveHere, match1, match2))
                    {
                        nextMoveSquares.Add(moveThis);
                        nextMoveSquares.Add(moveHere);
                        nextMoveSquares.Add(match1);
                        nextMoveSquares.Add(match2);
                        this.showTip(nextMoveSquares);
                        yield break;
                    }

                    moveThis = GetSquare(row, col);
                    moveHere = GetSquare(row, col + 1);
                    match1 = GetSquare(row, col - 1);
                    match2 = GetSquare(row, col - 2);

                    if (CheckSquaresMatch(moveThis, moveHere, match1, match2))
                    {
                        nextMoveSquares.Add(moveThis);
                        nextMoveSquares.Add(moveHere);
                        nextMoveSquares.Add(match1);
                        nextMoveSquares.Add(match2);
                        this.showTip(nextMoveSquares);
                        yield break;
                    }

                    // The vertical counterparts: the neighbour enters from one end of the column,
                    // and the two matches lie past the target on the other side.
                    moveThis = GetSquare(row, col);
                    moveHere = GetSquare(row - 1, col);
                    match1 = GetSquare(row + 1, col);
                    match2 = GetSquare(row + 2, col);

                    if (CheckSquaresMatch(moveThis, moveHere, match1, match2))
                    {
                        nextMoveSquares.Add(moveThis);
                        nextMoveSquares.Add(moveHere);
                        nextMoveSquares.Add(match1);
                        nextMoveSquares.Add(match2);
                        this.showTip(nextMoveSquares);
                        yield break;
                    }

                    moveThis = GetSquare(row, col);
                    moveHere = GetSquare(row + 1, col);
                    match1 = GetSquare(row - 1, col);
                    match2 = GetSquare(row - 2, col);

                    if (CheckSquaresMatch(moveThis, moveHere, match1, match2))
                    {
                        nextMoveSquares.Add(moveThis);
                        nextMoveSquares.Add(moveHere);
                        nextMoveSquares.Add(match1);
                        nextMoveSquares.Add(match2);
                        this.showTip(nextMoveSquares);
                        yield break;
                    }

                    // The middle cases: the target sits between its two matches, either
                    // (row+1,col) and (row-1,col) or (row,col-1) and (row,col+1). The neighbour
                    // must come from across the line, because a neighbour inside the line is
                    // itself one of the matches.
                    moveThis = GetSquare(row, col);
                    moveHere = GetSquare(row, col - 1);
                    match1 = GetSquare(row + 1, col);
                    match2 = GetSquare(row - 1, col);

                    if (CheckSquaresMatch(moveThis, moveHere, match1, match2))
                    {
                        nextMoveSquares.Add(moveThis);
                        nextMoveSquares.Add(moveHere);
                        nextMoveSquares.Add(match1);
                        nextMoveSquares.Add(match2);
                        this.showTip(nextMoveSquares);
                        yield break;
                    }

                    moveThis = GetSquare(row, col);
                    moveHere = GetSquare(row, col + 1);
                    match1 = GetSquare(row + 1, col);
                    match2 = GetSquare(row - 1, col);

                    if (CheckSquaresMatch(moveThis, moveHere, match1, match2))
                    {
                        nextMoveSquares.Add(moveThis);
                        nextMoveSquares.Add(moveHere);
                        nextMoveSquares.Add(match1);
                        nextMoveSquares.Add(match2);
                        this.showTip(nextMoveSquares);
                        yield break;
                    }

                    moveThis = GetSquare(row, col);
                    moveHere = GetSquare(row - 1, col);
                    match1 = GetSquare(row, col - 1);
                    match2 = GetSquare(row, col + 1);

                    if (CheckSquaresMatch(moveThis, moveHere, match1, match2))
                    {
                        nextMoveSquares.Add(moveThis);
                        nextMoveSquares.Add(moveHere);
                        nextMoveSquares.Add(match1);
                        nextMoveSquares.Add(match2);
                        this.showTip(nextMoveSquares);
                        yield break;
                    }

                    moveThis = GetSquare(row, col);
                    moveHere = GetSquare(row + 1, col);
                    match1 = GetSquare(row, col - 1);
                    match2 = GetSquare(row, col + 1);

                    if (CheckSquaresMatch(moveThis, moveHere, match1, match2))
                    {
                        nextMoveSquares.Add(moveThis);
                        nextMoveSquares.Add(moveHere);
                        nextMoveSquares.Add(match1);
                        nextMoveSquares.Add(match2);
                        this.showTip(nextMoveSquares);
                        yield break;
                    }

                    // Special tips
                    moveThis = GetSquare(row, col);
                    // Only the four orthogonal neighbours are tried, and they are checked only
                    // after all colour patterns at this square have failed. A plain three-line at
                    // a square therefore takes priority over a special combination there. Special
                    // hits store just the swap pair.
                    moveHere = GetSquare(row, col - 1);
                    if (CheckSpecialMatch(moveThis, moveHere))
                    {
                        nextMoveSquares.Add(moveThis);
                        nextMoveSquares.Add(moveHere);
                        this.showTip(nextMoveSquares);
                        yield break;
                    }

                    moveThis = GetSquare(row, col);
                    moveHere = GetSquare(row, col + 1);
                    if (CheckSpecialMatch(moveThis, moveHere))
                    {
                        nextMoveSquares.Add(moveThis);
                        nextMoveSquares.Add(moveHere);
                        this.showTip(nextMoveSquares);
                        yield break;
                    }

                    // In these two checks the neighbour is passed first. CheckSpecialMatch treats
                    // both squares symmetrically apart from which ColorfulItem is asked first.
                    moveThis = GetSquare(row - 1, col);
                    moveHere = GetSquare(row, col);
                    if (CheckSpecialMatch(moveThis, moveHere))
                    {
                        nextMoveSquares.Add(moveThis);
                        nextMoveSquares.Add(moveHere);
                        this.showTip(nextMoveSquares);
                        yield break;
                    }

                    moveThis = GetSquare(row + 1, col);
                    moveHere = GetSquare(row, col);
                    if (CheckSpecialMatch(moveThis, moveHere))
                    {
                        nextMoveSquares.Add(moveThis);
                        nextMoveSquares.Add(moveHere);
                        this.showTip(nextMoveSquares);
                        yield break;
                    }

                    // End special tips
                }
            }

            if (!gotTip)
            {
                // A LevelManager method is called with no candidates found. FindNewMatch is a
                // public entry point, presumably reached from that response, but the shown code
                // does not make the call.
                LevelManager.Instance.NoMatches();
            }
        }

        // A run that found nothing and was not cut short chains a new scan one frame later. Each
        // scan again waits its one second and for the PLAYING state before checking the board.
        yield return new WaitForEndOfFrame();
        StartCoroutine(CheckPossibleCombines());
    }

    /// <summary>
    /// Wrapper for callers that cannot start coroutines themselves.
    /// </summary>
    public void OnFindNewMatch()
    {
        StartCoroutine(FindNewMatch());
    }

    /// <summary>
    /// Finds the first pattern spot, in the same column-major order and pattern list as the tip
    /// scan, that CheckSquaresCanGenMatch accepts, and hands it to HandleRandomSwitch. The body
    /// contains no waiting yield, so all of its work happens inside the StartCoroutine call. The
    /// game is set to OVER if no spot qualifies, or if the chosen spot cannot be filled.
    /// </summary>
    IEnumerator FindNewMatch()
    {
        Square moveThis = null;
        Square moveHere = null;
        Square match1 = null;
        Square match2 = null;

        int startRow = 0;
        int maxRowTmp = LevelManager.Instance.data.maxRows;
        int startCol = 0;
        int maxColTmp = LevelManager.Instance.data.maxCols;

        bool foundAMatch = false;
        for (int col = startCol; col < maxColTmp; col++)
        {
            for (int row = startRow; row < maxRowTmp; row++)
            {
                moveThis = GetSquare(row, col);
                moveHere = GetSquare(row + 1, col);
                match1 = GetSquare(row, col - 1);
                match2 = GetSquare(row, col - 2);

                // Colours are not compared here. Any accepted spot is handed to
                // HandleRandomSwitch, which places the colours itself, and only the first accepted
                // spot is ever tried.
                if (CheckSquaresCanGenMatch(moveThis, moveHere, match1, match2))
                {
                    foundAMatch = true;
                    // The target (row,col) is passed as moveHere and the neighbour as moveThis,
                    // matching the parameter order HandleRandomSwitch expects.
                    if (!HandleRandomSwitch(moveThis, moveHere, match1, match2))
                    {
                        LevelManager.Instance.GameState = GameState.OVER;
                    }
                    yield break;
                }

                moveThis = GetSquare(row, col);
                moveHere = GetSquare(row - 1, col);
                match1 = GetSquare(row, col - 1);
                match2 = GetSquare(row, col - 2);

                if (CheckSquaresCanGenMatch(moveThis, moveHere, match1, match2))
                {
                    foundAMatch = true;
                    if (!HandleRandomSwitch(moveThis, moveHere, match1, match2))
                    {
                        LevelManager.Instance.GameState = GameState.OVER;
                    }
                    yield break;
                }

                moveThis = GetSquare(row, col);
                moveHere = GetSquare(row + 1, col);
                match1 = GetSquare(row, col + 1);
                match2 = GetSquare(row, col + 2);

                if (CheckSquaresCanGenMatch(moveThis, moveHere, match1, match2))
                {
                    foundAMatch = true;
                    if (!HandleRandomSwitch(moveThis, moveHere, match1, match2))
                    {
                        LevelManager.Instance.GameState = GameState.OVER;
                    }
                    yield break;
                }

                moveThis = GetSquare(row, col);
                moveHere = GetSquare(row - 1, col);
                match1 = GetSquare(row, col + 1);
                match2 = GetSquare(row, col + 2);

                if (CheckSquaresCanGenMatch(moveThis, moveHere, match1, match2))
                {
                    foundAMatch = true;
                    if (!HandleRandomSwitch(moveThis, moveHere, match1, match2))
                    {
                        LevelManager.Instance.GameState = GameState.OVER;
                    }
                    yield break;
                }

                moveThis = GetSquare(row, col);
                moveHere = GetSquare(row, col + 1);
                match1 = GetSquare(row - 2, col);
                match2 = GetSquare(row - 1, col);

                if (CheckSquaresCanGenMatch(moveThis, moveHere, match1, match2))
                {
                    foundAMatch = true;
                    if (!HandleRandomSwitch(moveThis, moveHere, match1, match2))
                    {
                        LevelManager.Instance.GameState = GameState.OVER;
                    }
                    yield break;
                }

                moveThis = GetSquare(row, col);
                moveHere = GetSquare(row, col + 1);
                match1 = GetSquare(row + 1, col);
                match2 = GetSquare(row + 2, col);

                if (CheckSquaresCanGenMatch(moveThis, moveHere, match1, match2))
                {
                    foundAMatch = true;
                    if (!HandleRandomSwitch(moveThis, moveHere, match1, match2))
                    {
                        LevelManager.Instance.GameState = GameState.OVER;
                    }
                    yield break;
                }

                moveThis = GetSquare(row, col);
                moveHere = GetSquare(row, col - 1);
                match1 = GetSquare(row - 1, col);
                match2 = GetSquare(row - 2, col);

                if (CheckSquaresCanGenMatch(moveThis, moveHere, match1, match2))
                {
                    foundAMatch = true;
                    if (!HandleRandomSwitch(moveThis, moveHere, match1, match2))
                    {
                        LevelManager.Instance.GameState = GameState.OVER;
                    }
                    yield break;
                }

                moveThis = GetSquare(row, col);
                moveHere = GetSquare(row, col - 1);
                match1 = GetSquare(row + 1, col);
                match2 = GetSquare(row + 2, col);

                if (CheckSquaresCanGenMatch(moveThis, moveHere, match1, match2))
                {
                    foundAMatch = true;
                    if (!HandleRandomSwitch(moveThis, moveHere, match1, match2))
                    {
                        LevelManager.Instance.GameState = GameState.OVER;
                    }
                    yield break;
                }

                moveThis = GetSquare(row, col);
                moveHere = GetSquare(row, col - 1);
                match1 = GetSquare(row, col + 1);
                match2 = GetSquare(row, col + 2);

                if (CheckSquaresCanGenMatch(moveThis, moveHere, match1, match2))
                {
                    foundAMatch = true;
                    if (!HandleRandomSwitch(moveThis, moveHere, match1, match2))
                    {
                        LevelManager.Instance.GameState = GameState.OVER;
                    }
                    yield break;
                }

                moveThis = GetSquare(row, col);
                moveHere = GetSquare(row, col + 1);
                match1 = GetSquare(row, col - 1);
                match2 = GetSquare(row, col - 2);

                if (CheckSquaresCanGenMatch(moveThis, moveHere, match1, match2))
                {
                    foundAMatch = true;
                    if (!HandleRandomSwitch(moveThis, moveHere, match1, match2))
                    {
                        LevelManager.Instance.GameState = GameState.OVER;
                    }
                    yield break;
                }

                moveThis = GetSquare(row, col);
                moveHere = GetSquare(row - 1, col);
                match1 = GetSquare(row + 1, col);
                match2 = GetSquare(row + 2, col);

                if (CheckSquaresCanGenMatch(moveThis, moveHere, match1, match2))
                {
                    foundAMatch = true;
                    if (!HandleRandomSwitch(moveThis, moveHere, match1, match2))
                    {
                        LevelManager.Instance.GameState = GameState.OVER;
                    }
                    yield break;
                }

                moveThis = GetSquare(row, col);
                moveHere = GetSquare(row + 1, col);
                match1 = GetSquare(row - 1, col);
                match2 = GetSquare(row - 2, col);

                if (CheckSquaresCanGenMatch(moveThis, moveHere, match1, match2))
                {
                    foundAMatch = true;
                    if (!HandleRandomSwitch(moveThis, moveHere, match1, match2))
                    {
                        LevelManager.Instance.GameState = GameState.OVER;
                    }
                    // This call works on whatever nextMoveSquares holds from the last tip scan,
                    // because FindNewMatch never fills that list.
                    this.showTip(nextMoveSquares);
                    yield break;
                }

                moveThis = GetSquare(row, col);
                moveHere = GetSquare(row, col - 1);
                match1 = GetSquare(row + 1, col);
                match2 = GetSquare(row - 1, col);

                if (CheckSquaresCanGenMatch(moveThis, moveHere, match1, match2))
                {
                    foundAMatch = true;
                    if (!HandleRandomSwitch(moveThis, moveHere, match1, match2))
                    {
                        LevelManager.Instance.GameState = GameState.OVER;
                    }
                    yield break;
                }

                moveThis = GetSquare(row, col);
                moveHere = GetSquare(row, col + 1);
                match1 = GetSquare(row + 1, col);
                match2 = GetSquare(row - 1, col);

                if (CheckSquaresCanGenMatch(moveThis, moveHere, match1, match2))
                {
                    foundAMatch = true;
                    if (!HandleRandomSwitch(moveThis, moveHere, match1, match2))
                    {
                        LevelManager.Instance.GameState = GameState.OVER;
                    }
                    this.showTip(nextMoveSquares);
                    yield break;
                }

                moveThis = GetSquare(row, col);
                moveHere = GetSquare(row - 1, col);
                match1 = GetSquare(row, col - 1);
                match2 = GetSquare(row, col + 1);

                if (CheckSquaresCanGenMatch(moveThis, moveHere, match1, match2))
                {
                    foundAMatch = true;
                    if (!HandleRandomSwitch(moveThis, moveHere, match1, match2))
                    {
                        LevelManager.Instance.GameState = GameState.OVER;
                    }
                    this.showTip(nextMoveSquares);
                    yield break;
                }

                moveThis = GetSquare(row, col);
                moveHere = GetSquare(row + 1, col);
                match1 = GetSquare(row, col - 1);
                match2 = GetSquare(row, col + 1);

                if (CheckSquaresCanGenMatch(moveThis, moveHere, match1, match2))
                {
                    foundAMatch = true;
                    if (!HandleRandomSwitch(moveThis, moveHere, match1, match2))
                    {
                        LevelManager.Instance.GameState = GameState.OVER;
                    }
                    this.showTip(nextMoveSquares);
                    yield break;
                }
            }
        }

        // Reached only when no spot on the whole board passed CheckSquaresCanGenMatch.
        if (!foundAMatch)
        {
            LevelManager.Instance.GameState = GameState.OVER;
        }

    }

    /// <summary>
    /// Rebuilds the board around one planted move. Three items of one colour are placed on the line
    /// squares Match1, Match2 and moveThis, and an item of another colour is placed on moveHere, so
    /// swapping moveHere with moveThis completes a line. All other usable items are shuffled until
    /// GetMatch finds no existing match, and everything is then tweened into place. Returns false,
    /// without moving anything, when no colour has three usable items or no second colour exists.
    /// Returns true once the tween has started; the tween sets the game back to PLAYING when it
    /// finishes.
    /// </summary>
    public bool HandleRandomSwitch(Square moveHere, Square moveThis, Square Match1, Square Match2)
    {
        List<Square> toRemove = new List<Square>();
        List<Square> allSquares = new List<Square>();

        List<List<Square>> colors = new List<List<Square>>();

        // The loop assumes colour ids 0 to 5. Each pass collects the squares of one colour and
        // drops those whose item refuses a rearranging switch or that are under a CoverItem. Those
        // squares stay fixed throughout the rearrangement.
        for (int color = 0; color < 6; color++)
        {
            toRemove.Clear();
            List<Square> tmp = LevelManager.Instance.GetSquareByColor(color);
            for (int i = 0; i < tmp.Count; i++)
            {
                if (!tmp[i].MiddleItem.CanNoMoreMatchSwitch() || tmp[i].CoverItem != null)
                {
                    toRemove.Add(tmp[i]);
                }
            }

            // The unwanted squares are removed in a second pass, so that tmp is not modified while
            // the first loop is still indexing it.
            for (int i = 0; i < toRemove.Count; i++)
            {
                if (tmp.Contains(toRemove[i]))
                {
                    tmp.Remove(toRemove[i]);
                }
            }

            // colors[i] holds only squares of colour i. allSquares accumulates every movable
            // square across all six colours.
            colors.Add(tmp);
            allSquares.AddRange(tmp);
        }

        bool tryMatch = false;
        Square toMoveHere = null;
        Square toMoveThis = null;
        Square toMatch1 = null;
        Square toMatch2 = null;

        // Takes the first colour, in id order, that has at least three movable items. For example,
        // if colour 0 has two and colour 1 has five, the first three squares of colour 1 supply
        // the line. These squares are removed from allSquares so the later shuffle cannot undo the
        // planted arrangement.
        for (int i = 0; i < colors.Count; i++)
        {
            List<Square> color = colors[i];
            if (color.Count < 3)
            {
                continue;
            }

            tryMatch = true;

            toMatch1 = color[0];
            toMatch2 = color[1];
            toMoveThis = color[2];

            allSquares.Remove(toMatch1);
            allSquares.Remove(toMatch2);
            allSquares.Remove(toMoveThis);

            break;
        }

        if (tryMatch)
        {
            bool foundAnother = false;
            // The item for moveHere must differ in colour from the line colour, otherwise the
            // board would already hold the match instead of offering a move. The first non-empty
            // list of another colour supplies it. With only one colour present, foundAnother stays
            // false.
            for (int i = 0; i < colors.Count; i++)
            {
                List<Square> color = colors[i];
                if ( color.Count > 0 && color[0].MiddleItem.color != toMoveThis.MiddleItem.color)
                {
                    toMoveHere = color[0];

                    allSquares.Remove(toMoveHere);

                    foundAnother = true;
                    break;
                }
            }

            if (foundAnother)
            {
                // Each source square's item is switched with the corresponding target square: line
                // colour onto Match1, Match2 and moveThis, and the other colour onto moveHere.
                // Only the square contents change here; the tween further down moves the
                // transforms.
                toMoveHere.MiddleItem.SwitchWithSquare(moveHere);
                toMatch1.MiddleItem.SwitchWithSquare(Match1);
                toMatch2.MiddleItem.SwitchWithSquare(Match2);
                toMoveThis.MiddleItem.SwitchWithSquare(moveThis);
                // The four target squares are excluded from the shuffle as well, so both the
                // sources and the targets of the planted move keep their items.
                allSquares.Remove(moveHere);
                allSquares.Remove(moveThis);
                allSquares.Remove(Match1);
                allSquares.Remove(Match2);

                RandomSwitch(allSquares);

                // Shuffle again while the board already holds a match

                List<List<Square>> matches = LevelManager.Instance.GetMatch(FindSeparating.NONE, 3);
                // Shuffling may create new lines among the remaining items, so it is repeated
                // until GetMatch (minimum length 3) returns nothing. Each returned inner list is
                // given back to Square.SquareListPool before the next query.
                while (matches.Count > 0)
                {
                    RandomSwitch(allSquares);
                    for (int i = 0; i < matches.Count; i++ )
                    {
                        Square.SquareListPool.Release(matches[i]);
                    }
                    matches = LevelManager.Instance.GetMatch(FindSeparating.NONE, 3);
                }

                float toPositionTime = 0.5f;

                // Every move is Joined into one sequence, so all items glide at once over
                // toPositionTime (0.5 s). The callback is appended after them and runs only when
                // every move has finished.
                Sequence s = DOTween.Sequence();

                s.Join(toMoveHere.MiddleItem.transform.DOMove(toMoveHere.transform.position, toPositionTime));
                s.Join(toMatch1.MiddleItem.transform.DOMove(toMatch1.transform.position, toPositionTime));
                s.Join(toMatch2.MiddleItem.transform.DOMove(toMatch2.transform.position, toPositionTime));
                s.Join(toMoveThis.MiddleItem.transform.DOMove(toMoveThis.transform.position, toPositionTime));
                s.Join(moveHere.MiddleItem.transform.DOMove(moveHere.transform.position, toPositionTime));
                s.Join(Match1.MiddleItem.transform.DOMove(Match1.transform.position, toPositionTime));
                s.Join(Match2.MiddleItem.transform.DOMove(Match2.transform.position, toPositionTime));
                s.Join(moveThis.MiddleItem.transform.DOMove(moveThis.transform.position, toPositionTime));

                foreach(Square current in allSquares)
                {
                    s.Join(current.MiddleItem.transform.DOMove(current.transform.position, toPositionTime));
                }

                s.AppendCallback(()=> 
                {
                    // Play resumes only when the animation ends. Until then CheckPossibleCombines
                    // keeps waiting for the PLAYING state.
                    LevelManager.Instance.GameState = GameState.PLAYING;
                });
                s.Play();

                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Works on a copy so the caller's list keeps its contents. Each round draws two different
    /// squares at random, removes both from the copy and switches their items, so every square
    /// takes part in at most one exchange. With an odd count, one square is left untouched; for
    /// example, five squares give two exchanges and one unchanged square.
    /// </summary>
    private void RandomSwitch(List<Square> allSquares)
    {
        List<Square> list = new List<Square>();
        for (int i = 0; i < allSquares.Count; i++)
        {
            list.Add(allSquares[i]);
        }
        Square square = null;
        Square square2 = null;
        while (list.Count > 1)
        {
            int index = UnityEngine.Random.Range(0, list.Count);
            square = list[index];
            list.Remove(square);
            // The second index is drawn after the first square is removed, so it can never pick
            // the same square twice.
            index = UnityEngine.Random.Range(0, list.Count);
            square2 = list[index];
            list.Remove(square2);
            square.MiddleItem.SwitchWithSquare(square2);
        }
    }

    /// <summary>
    /// Stops the highlight on the first two stored squares, the same pair that showTip started. The
    /// highlight is skipped when either square no longer holds an item.
    /// </summary>
    public void ResetTips()
    {
        if (nextMoveSquares != null)
        {
            if (nextMoveSquares.Count > 1)
            {
                Square square = nextMoveSquares[0];
                Square square2 = nextMoveSquares[1];
                if (square.MiddleItem != null && square2.MiddleItem != null)
                {
                    square.MiddleItem.StopTips();
                    square2.MiddleItem.StopTips();
                }
            }
        }
    }

    /// <summary>
    /// The parameter hides the field of the same name; callers pass the field. Only the swap pair
    /// at positions 0 and 1 is highlighted, never the match squares, and nothing happens when fewer
    /// than two squares were stored.
    /// </summary>
    private void showTip(List<Square> nextMoveSquares)
    {
        if (nextMoveSquares == null || nextMoveSquares.Count < 2)
        {
            return;
        }

        Square square = nextMoveSquares[0];
        Square square2 = nextMoveSquares[1];
        // Both squares must still hold items, because the board can change between the scan and
        // this call.
        if (square.MiddleItem != null && square2.MiddleItem != null)
        {
            square.MiddleItem.ShowTips();
            square2.MiddleItem.ShowTips();
        }
    }
}
