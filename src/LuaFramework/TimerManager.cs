/*
 * Declares an empty timer event type and an empty Manager subclass.
 */
namespace LuaFramework
{
    public class TimerEvent
    {
    }

    public class TimerManager : Manager
    {
    }
}
