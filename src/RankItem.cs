/*
 * Fills one leaderboard row from the data that a loop scroll view passes to OnUpdate. Rank, name
 * and score are shown as given. The avatar comes from a head index saved for each player id; an
 * index that is missing or out of range is replaced by a random one and saved, so that player
 * keeps the same avatar afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

// One leaderboard entry, as the leaderboard JSON gives it
public class RankItemData
{
    public int rank;
    public string score;
    public string imageUrl;
    public string userName;
    public string playerId;
}

// A leaderboard row: rank, avatar, player name and score
public class RankItem : MonoBehaviour, LoopScrollView.UILoopItem
{
    public Text rankText;
    public Text nameText;
    public Text scoreText;
    public Image headImage;

    public int index { get; private set; }

    public void SetData(RankItemData data)
    {
        rankText.text = data.rank.ToString();
        nameText.text = data.userName;
        scoreText.text = data.score;
    }

    public void SetPlayerName(string playerName)
    {
        nameText.text = playerName;
    }

    public void SetImageSprite(Sprite sprite)
    {
        headImage.sprite = sprite;
    }

    public void OnUpdate(int index, GameObject item, object userdata)
    {
        this.index = index;
        // Userdata that is not RankItemData leaves the row unchanged except for its index.
        RankItemData data = userdata as RankItemData;
        if (data == null) return;
        SetData(data);
        HeadImage head = HeadImage.main;
        int headIndex = InitScript.GetPlayerHeadImageIndex(data.playerId);
        if (headIndex < 0 || headIndex >= head.HeadImageCount)
        {
            headIndex = Random.Range(0, head.HeadImageCount);
            InitScript.SetPlayerHeadImageIndex(data.playerId, headIndex);
        }
        SetImageSprite(head.GetSpriteByIndex(headIndex));
    }

    public void OnIndex()
    {
    }
}
