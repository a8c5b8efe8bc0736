/// <summary>
/// Message names for the controller. Each value equals its constant's name, so senders and
/// registered views must use the same string.
/// </summary>
public static class TinyMessageType
{
    public const string REWARDS_STARS_CHAGED = "REWARDS_STARS_CHAGED";
    public const string ON_BACK_PRESS = "ON_BACK_PRESS";
    public const string SCROLL_TO_INDEX_PAGE = "SCROLL_TO_INDEX_PAGE";
    public const string ON_SHOW_STAR_REWARDS_PAGE = "ON_SHOW_STAR_REWARDS_PAGE";
    public const string GAME_LEVEL_PAGE_ONFOCUS = "GAME_LEVEL_PAGE_ONFOCUS";
    public const string READY_START_GAME = "READY_START_GAME";
    public const string GET_REWARD_ITEM = "GET_REWARD_ITEM";
}
