/// <summary>
/// Holds a finished level's number, star count and score, all passed to the constructor.
/// </summary>
public class LevelCompleteData
{
    public int level;
    public int starCount;
    public int score;
    public LevelCompleteData(int level ,int starCount,int score)
    {
        this.level = level;
        this.starCount = starCount;
        this.score = score;
    }
}
