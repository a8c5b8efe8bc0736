namespace LuaFramework
{
    public static class AppConst
    {
        public const bool LevelDebugMode = false;
        public const bool ADSMode = false;

        // first launch: coins and the hammer, cross and colorful props
        public const int CoinCount = 300;
        public const int Prop1Count = 3;
        public const int Prop2Count = 3;
        public const int Prop3Count = 3;
    }
}
