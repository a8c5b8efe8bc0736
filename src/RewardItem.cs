// A reward: what is given and how many
public enum RewardType
{
    Coin,
    Hammer,
    Cross,
    Colorful
}

public class RewardItem
{
    public RewardType type;
    public int count;

    public RewardItem(RewardType type, int count)
    {
        this.type = type;
        this.count = count;
    }
}
