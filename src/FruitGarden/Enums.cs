/*
 * Enumerations shared by the match-three board: game and page states, kinds of crush and
 * elimination pattern, eight neighbour directions, a split orientation and the usable props.
 */
namespace FruitGarden
{
    public enum GameState
    {
        NONE,
        PLAYING,
        PAUSE,
        SWITCHING,
        RESWITCHING,
        FALLING,
        DESTROYING,
        TWEENING,
        UPDATE,
        OVER,
        Win,
        HOME_PAGE,
        GAME_LEVEL_PAGE
    }

    /// <summary>
    /// Besides the single kinds, the last three values name pairs: stripe with stripe, stripe with
    /// sudoku and sudoku with sudoku.
    /// </summary>
    public enum CrashType
    {
        NONE,
        MATCH,
        STRIPE,
        SUDOKU,
        COLORFUL,
        HAMMER,
        STRIPE_AND_STRIPE,
        STRIPE_AND_SUDOKU,
        SUDOKU_AND_SUDOKU
    }

    public enum EliminateType
    {
        NONE,
        SINGLE_HORIZONTAL,
        SINGLE_VERTICAL,
        THREE_HORIZONTAL,
        THREE_VERTICAL,
        THREE_SUDOKU,
        FIVE_SUDOKU,
        SAME_COLOR,
        ALL_ITEMS,
        CROSS_HORIZONTAL,
        CROSS_VERTICAL,
        HORIZONTAL_VERTICAL
    }

    /// <summary>
    /// The first four are straight neighbours, the last four diagonals.
    /// </summary>
    public enum Direction
    {
        UP,
        DOWN,
        LEFT,
        RIGHT,
        LEFT_UP,
        LEFT_DOWN,
        RIGHT_UP,
        RIGHT_DOWN
    }

    public enum FindSeparating
    {
        NONE,
        HORIZONTAL,
        VERTICAL
    }

    public enum PropType
    {
        NONE,
        HAMMER,
        CROSS,
        COLORFUL
    }
}
