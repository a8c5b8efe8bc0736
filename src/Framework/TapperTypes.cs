/// <summary>
/// Four marking modes, single or repeat, each with a resetting variant.
/// </summary>
public enum MarkType
{
    Single,
    SingleAndReset,
    Repeat,
    RepeatAndReset
}

public enum TapperEventType
{
    VideoTimes
}
