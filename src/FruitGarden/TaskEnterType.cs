/*
 * Groups eight string constants used as task-entry labels; because they are const, their values
 * are compiled into each caller, so changing one means rebuilding those callers.
 */
namespace FruitGarden
{
    public class TaskEnterType
    {
        public const string UN_KNOW = "un_know";

        public const string OFFER = "offer";

        public const string MORE = "more";

        public const string ONE_TASK = "oneTask";

        public const string ICON = "icon";

        public const string GAME_OVER = "gameover";

        public const string GAME_START = "gamestart";

        public const string SHOP = "shop";
    }
}
