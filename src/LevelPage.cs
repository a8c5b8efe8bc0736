/*
 * Drives one page of a looping level-select scroll view. The scroll view calls OnUpdate with a
 * page index, which becomes the group number and triggers Refresh. Refresh numbers the page's
 * Level children, totals their stars and shows each of three star-gift slots as claimed or
 * unclaimed. OnIndex replays a staggered fade-in of the levels through a coroutine guarded by the
 * tweening flag, which OnDisable clears. Clicking an unclaimed gift opens the star rewards page
 * and tells it which group and slot to show, and a REWARDS_STARS_CHAGED message runs Refresh
 * again.
 */
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class LevelPage : MonoBehaviour, LoopScrollView.UILoopItem, IView
{
    private int m_GroupNum;
    private Transform m_LevelRoot;
    private List<Level> m_LevelList;
    private Text titleNum;
    private Button btn_gift1_close, btn_gift2_close, btn_gift3_close;
    private GameObject btn_gift1_open, btn_gift2_open, btn_gift3_open;
    private Slider starsSlider;
    /// <summary>
    /// Denominator for the progress slider: the page's star total is shown as a fraction of 60.
    /// </summary>
    private int starsSum = 60;
    /// <summary>
    /// True while ShowGameLevel runs; OnIndex will not restart the animation while it is set.
    /// </summary>
    private bool tweening = false;
    public int index { get; private set; }
    public bool Tweening
    {
        get
        {
            return tweening;
        }
    }

    string[] m_MessageList = new string[] {
        "REWARDS_STARS_CHAGED"
    };
    private void Awake()
    {
        // Subscribes to the names in m_MessageList so that OnMessage receives
        // REWARDS_STARS_CHAGED.
        Controller.Instance.RegisterViewCommand(this, m_MessageList);
        initLevels();
        titleNum = transform.Find("tittle/Text").GetComponent<Text>();
        btn_gift1_close = transform.Find("StarRewards/gift1/close").GetComponent<Button>();
        btn_gift2_close = transform.Find("StarRewards/gift2/close").GetComponent<Button>();
        btn_gift3_close = transform.Find("StarRewards/gift3/close").GetComponent<Button>();
        btn_gift1_open = transform.Find("StarRewards/gift1/open").gameObject;
        btn_gift2_open = transform.Find("StarRewards/gift2/open").gameObject;
        btn_gift3_open = transform.Find("StarRewards/gift3/open").gameObject;
        // Only the unclaimed (close) buttons get click handlers; the open objects just mark a
        // claimed gift.
        btn_gift1_close.onClick.AddListener(OnGift1Click);
        btn_gift2_close.onClick.AddListener(OnGift2Click);
        btn_gift3_close.onClick.AddListener(OnGift3Click);
        starsSlider = transform.Find("StarRewards/slider").GetComponent<Slider>();
    }
    /// <summary>
    /// Deactivating the object stops its coroutines before ShowGameLevel can clear the flag, so it
    /// is cleared here to let OnIndex animate again.
    /// </summary>
    private void OnDisable()
    {
        tweening = false;
    }
    private void Start()
    {

    }
    /// <summary>
    /// Shows the star rewards page, then sends it this group and gift slot 0; the other two
    /// handlers differ only in the slot number.
    /// </summary>
    private void OnGift1Click()
    {
        PribeZa.UI.TTUIPage.ShowPage<PribeZa.UI.StarsRewardsPage>();
        AppFacade.Instance.SendMessageCommand("ON_SHOW_STAR_REWARDS_PAGE", new StarRewardData(m_GroupNum, 0));
    }
    private void OnGift2Click()
    {
        PribeZa.UI.TTUIPage.ShowPage<PribeZa.UI.StarsRewardsPage>();
        AppFacade.Instance.SendMessageCommand("ON_SHOW_STAR_REWARDS_PAGE", new StarRewardData(m_GroupNum, 1));
    }
    private void OnGift3Click()
    {
        PribeZa.UI.TTUIPage.ShowPage<PribeZa.UI.StarsRewardsPage>();
        AppFacade.Instance.SendMessageCommand("ON_SHOW_STAR_REWARDS_PAGE", new StarRewardData(m_GroupNum, 2));
    }
    private void initLevels()
    {
        m_LevelList = new List<Level>();
        m_LevelRoot = transform.Find("Levels");
        // m_LevelList keeps the child order under Levels, which Refresh relies on to number the
        // levels.
        for (int i = 0, count = m_LevelRoot.childCount; i < count; i++)
        {
            Level one = m_LevelRoot.GetChild(i).GetComponent<Level>();
            m_LevelList.Add(one);
        }
    }
    private void Refresh()
    {
        int starSum = 0;
        titleNum.text = (m_GroupNum + 1).ToString();
        for (int i = 0; i < m_LevelList.Count; i++)
        {
            Level form = m_LevelList[i];
            // Global level number from group and position, 20 per group: group 2, child 0 gives 0
            // + 40 + 1 = 41.
            form.level = i + 20 * m_GroupNum + 1;
            form.Refresh();
            int star = InitScript.GetStarCount(form.level);
            // Negative star counts are clamped to zero so they cannot lower the page total.
            if (star < 0)
            {
                star = 0;
            }
            starSum += star;
        }
        // A claimed slot shows its open object and hides its close button, and an unclaimed slot
        // does the reverse.
        bool gift1Get = InitScript.GetStarRewardHasGet(m_GroupNum, 0);
        btn_gift1_open.SetActive(gift1Get);
        btn_gift1_close.gameObject.SetActive(!gift1Get);
        bool gift2Get = InitScript.GetStarRewardHasGet(m_GroupNum, 1);
        btn_gift2_open.SetActive(gift2Get);
        btn_gift2_close.gameObject.SetActive(!gift2Get);
        bool gift3Get = InitScript.GetStarRewardHasGet(m_GroupNum, 2);
        btn_gift3_open.SetActive(gift3Get);
        btn_gift3_close.gameObject.SetActive(!gift3Get);

        // Example: 45 stars across the page gives 45 / 60 = 0.75.
        starsSlider.value = (float)starSum / (float)starsSum;
    }
    /// <summary>
    /// Called by the loop scroll view for the page at this index; the index doubles as the group
    /// number.
    /// </summary>
    public void OnUpdate(int index, GameObject item, object userdata)
    {
        this.index = index;
        m_GroupNum = index;
        Refresh();
    }
    public void OnIndex()
    {
        if (!tweening)
        {
            // Stopping by name before starting keeps a single running instance, and both calls use
            // the string form so the stop matches the start.
            StopCoroutine("ShowGameLevel");
            StartCoroutine("ShowGameLevel");
        }
    }
    private IEnumerator ShowGameLevel()
    {
        tweening = true;
        List<Level> items = m_LevelList;
        for (int i = 0; i < items.Count; i++)
        {
            Level oneForm = items[i];
            // Every level is made transparent first so none appears before its turn.
            oneForm.SetAlpha(0);
        }
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < items.Count; i++)
        {
            Level level = items[i];
            // After the 0.1 s pause, levels fade in one after another, 0.01 s apart.
            level.DoFade021();
            level.Refresh();
            yield return new WaitForSeconds(0.01f);
        }
        tweening = false;
        yield return 0;
    }

    public void OnMessage(IMessage message)
    {
        switch (message.Name)
        {
            case "REWARDS_STARS_CHAGED":
                Refresh();
                break;
        }
    }
}
