/*
 * Shows one chapter of the level hub. The chapter shows a lock and a disabled button until the
 * player's current level reaches its first level, plus the stars earned out of three per level.
 * Clicking records the chapter for the level map page, opens that page and closes the main page.
 */
using PribeZa.UI;
using UnityEngine;
using UnityEngine.UI;

// A chapter of 40 levels on the hub's Home page: a click opens its level map (SmallLevelPage)
public class BigLevel : MonoBehaviour
{
    public const int LEVEL_COUNT = 40;

    [SerializeField]
    private int m_BigLevel = 0;

    private Button button;
    private GameObject lockObj;
    private Text starsText;

    void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(OnClick);
        lockObj = transform.Find("lock").gameObject;
        starsText = transform.Find("stars/Text").GetComponent<Text>();
    }

    public void Refresh()
    {
        // Chapter n starts at level n*40+1; e.g. chapter 1 stays locked until the current level
        // reaches 41.
        bool isLock = m_BigLevel * LEVEL_COUNT + 1 > InitScript.GetCurrentLevel();
        lockObj.SetActive(isLock);
        button.interactable = !isLock;
        starsText.text = InitScript.GetStarCountByChapter(m_BigLevel, LEVEL_COUNT) + "/" + LEVEL_COUNT * 3;
    }

    void OnClick()
    {
        GlobalDelegate.OnButtonClick();
        SmallLevelPage.iBigLevel = m_BigLevel;
        TTUIPage.ShowPage<SmallLevelPage>();
        TTUIPage.ClosePage<GameMainPage>();
    }
}
