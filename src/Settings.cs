// Game-wide settings: where each reward's picture lies in Resources
public static class Settings
{
    public static string GetImagePathByType(RewardType type)
    {
        switch (type)
        {
            case RewardType.Hammer:
                return "Textures/hammer";
            case RewardType.Cross:
                return "Textures/cross";
            case RewardType.Colorful:
                return "Textures/colorful";
            // Coin, and any value other than the three props, falls back to the coin picture.
            default:
                return "Textures/coin";
        }
    }
}
