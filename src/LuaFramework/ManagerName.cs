/*
 * String keys under which AppFacade stores and looks up each manager. Each key must be unique, and
 * the strings need not match the class names, as Timer shows.
 */
namespace LuaFramework
{
    public static class ManagerName
    {
        public const string Sound = "SoundManager";
        public const string ObjectPool = "ObjectPoolManager";
        public const string Timer = "TimeManager";
        public const string Coroutine = "CoroutineManager";
        public const string SDK = "SDKManager";
        public const string IAP = "IAPManager";
        public const string TapperEvent = "TapperEventManager";
        public const string Data = "DataManager";
        public const string Effect = "EffectManager";
    }
}
