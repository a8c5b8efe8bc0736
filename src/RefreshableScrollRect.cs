using UnityEngine.UI;

// The leaderboard's scroll view
public class RefreshableScrollRect : ScrollRect
{
}
