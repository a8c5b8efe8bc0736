/*
 * Drives one level button on a level-select page: Awake finds its child widgets, the display shows
 * the level number with a lock, boss icon or stars, and a click asks the app to start that level.
 * A scrolling list calls OnUpdate with a zero-based index, which sets the level and calls Refresh;
 * setting bigLevel instead recomputes the number from level, page and big-level offsets and
 * redraws the same display. Progress comes from InitScript's current level and star counts. Clicks
 * are ignored while the parent page is tweening.
 */
using FruitGarden;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Awake takes the CanvasGroup for alpha and fading and the Animation for DoFade021, so both
/// components are required.
/// </summary>
[RequireComponent(typeof(CanvasGroup))][RequireComponent(typeof(Animation))]
public class Level : MonoBehaviour, LoopScrollView.UILoopItem,IComparable<Level> {

    public const int LEVEL_NUM = 16;

    [SerializeField]
    private int m_bigLevel = 0;
    public int pageNum = 0;
    public int index { get; private set; }

    [SerializeField]private int m_Level;
    public int level
    {
        get
        {
            return m_Level;
        }
        set
        {
            m_Level = value;
        }
    }

    public bool IsLock
    {
        get
        {
            return RealLevel > InitScript.GetCurrentLevel();
        }
    }

    /// <summary>
    /// Counts 16 levels per page and 48 per big level, so level 5 on page 1 of big level 2 is 5 +
    /// 16 + 96 = 117.
    /// </summary>
    public int RealLevel
    {
        get
        {
            return m_Level + pageNum * LEVEL_NUM + (m_bigLevel)*48;
        }
    }

    public int bigLevel
    {
        get
        {
            return m_bigLevel;
        }
        set
        {
            // Computed from the incoming value because m_bigLevel is assigned only after this.
            int level_ = m_Level + pageNum * LEVEL_NUM + (value) * 48;//显示的level
            numberText.text = level_.ToString();
            m_bigLevel = value;
            if (!LuaFramework.AppConst.LevelDebugMode)
            {
                // A locked level shows the boss icon if it is in BossLevelList, otherwise the
                // lock, and its button and whole star row are disabled.
                if (level_ > InitScript.GetCurrentLevel())//未开启
                {
                    if (BossLevelList.Contains(level_))
                    {
                        bossObj.SetActive(true);
                        lockObj.SetActive(false);
                    }
                    else
                    {
                        lockObj.SetActive(true);
                        bossObj.SetActive(false);
                    }
                    button.interactable = false;
                    starObjs[0].transform.parent.parent.gameObject.SetActive(false);
                }
                else
                {
                    lockObj.SetActive(false);
                    bossObj.SetActive(false);
                    button.interactable = true;
                    starObjs[0].transform.parent.parent.gameObject.SetActive(true);
                }
                //显示星星
                int star = InitScript.GetStarCount(level_);
                // Stars fill in order: a count of 2 shows the first two and hides the third, so
                // starObjs needs at least three entries.
                bool st = star > 0 ? true : false;
                starObjs[0].SetActive(st);
                st = star > 1 ? true : false;
                starObjs[1].SetActive(st);
                st = star > 2 ? true : false;
                starObjs[2].SetActive(st);
            }
        }
    }

    /// <summary>
    /// Level numbers that show the boss icon instead of the lock while locked.
    /// </summary>
    List<int> BossLevelList = new List<int>() { 10, 20, 25, 30, 39, 50, 60, 70, 84, 100, 112, 121, 136, 148, 162, 174, 180, 186, 192, 200 };

    Text numberText;
    GameObject lockObj;
    GameObject bossObj;
    /// <summary>
    /// 星星的显示物体0
    /// </summary>
    GameObject[] starObjs;
    Button button;
    CanvasGroup canGroup;
    Animation animation;
    public LevelPage father;
    Tween tweenDoFade;

	// Use this for initialization
	void Awake () {
        numberText = transform.Find("level/number").GetComponent<Text>();
        lockObj = transform.Find("level/lock").gameObject;
        bossObj = transform.Find("level/boss").gameObject;
        button = transform.Find("level").GetComponent<Button>();
        button.onClick.AddListener(OnButtonClick);
        canGroup = GetComponent<CanvasGroup>();
        animation = GetComponent<Animation>();
        tweenDoFade = canGroup.DOFade(1, 0.2f);
        tweenDoFade.Pause();
        // With auto-kill off the tween stays alive after it finishes, so OnDestroy kills it
        // explicitly.
        tweenDoFade.SetAutoKill(false);
        //星星父节点
        Transform tr = transform.Find("level/Stars");
        starObjs = new GameObject[tr.childCount];
        for (int i = 0; i < tr.childCount; i++)
        {
            starObjs[i] = tr.Find("star" + (i + 1) + "/show").gameObject;
        }
        // The LevelPage two levels up; if it is absent, clicks are never blocked by tweening.
        father = transform.parent.parent.GetComponent<LevelPage>();
    }

    void OnButtonClick()
    {
        if(father != null)
        {
            if (father.Tweening)
            {
                return;
            }
        }
        GlobalDelegate.OnButtonClick();
        // Same combined number as RealLevel, sent with the StartGame command before the small
        // level page is closed.
        int level_ = m_Level + pageNum * LEVEL_NUM + (bigLevel) * 48;
        AppFacade.Instance.SendMessageCommand("StartGame", level_);
        PribeZa.UI.TTUIPage.ClosePage<PribeZa.UI.SmallLevelPage>();
    }

    /// <summary>
    /// 刷新当前关卡数值
    /// </summary>
    public void Refresh()
    {
        // Shows the position within a big level: a multiple of LEVEL_COUNT displays LEVEL_COUNT
        // instead of 0, while level 0 stays 0. Lock and stars below use m_Level directly.
        int level_ = (m_Level % BigLevel.LEVEL_COUNT);
        if (level_ == 0 && m_Level != 0)
        {
            level_ = BigLevel.LEVEL_COUNT;
        }
        numberText.text = level_.ToString();
        if (!LuaFramework.AppConst.LevelDebugMode)
        {
            if (m_Level > InitScript.GetCurrentLevel())//未开启
            {
                if (BossLevelList.Contains(m_Level))
                {
                    bossObj.SetActive(true);
                    lockObj.SetActive(false);
                }
                else
                {
                    lockObj.SetActive(true);
                    bossObj.SetActive(false);
                }
                button.interactable = false;
                starObjs[0].transform.parent.parent.gameObject.SetActive(false);
            }
            else
            {
                lockObj.SetActive(false);
                bossObj.SetActive(false);
                button.interactable = true;
                starObjs[0].transform.parent.parent.gameObject.SetActive(true);
            }
            //显示星星
            int star = InitScript.GetStarCount(m_Level);
            bool st = star > 0 ? true : false;
            starObjs[0].SetActive(st);
            st = star > 1 ? true : false;
            starObjs[1].SetActive(st);
            st = star > 2 ? true : false;
            starObjs[2].SetActive(st);
        }
        else
        {
            // Debug mode unlocks every level but still shows earned stars; the star row's
            // visibility is left as it was.
            lockObj.SetActive(false);
            bossObj.SetActive(false);
            button.interactable = true;
            //显示星星
            int star = InitScript.GetStarCount(m_Level);
            bool st = star > 0 ? true : false;
            starObjs[0].SetActive(st);
            st = star > 1 ? true : false;
            starObjs[1].SetActive(st);
            st = star > 2 ? true : false;
            starObjs[2].SetActive(st);
        }
    }

    public void OnUpdate(int index, GameObject item, System.Object userdata)
    {
        this.index = index;
        // Scroll indices are zero-based, while levels start at 1.
        m_Level = index + 1;
        Refresh();
    }

    public void DoFade021()
    {
        animation.Play();
    }

    public void SetAlpha(float value)
    {
        // Guards against calls before Awake has assigned the CanvasGroup.
        if(canGroup == null)
        {
            return;
        }
        canGroup.alpha = value;
    }

    /// <summary>
    /// Orders by level alone; page and big level are not compared.
    /// </summary>
    public int CompareTo(Level other)
    {
        if(level > other.level)
        {
            return 1;
        }
        if(level < other.level)
        {
            return -1;
        }
        return 0;
    }

    public void OnIndex()
    {
        
    }

    void OnDestroy()
    {
        tweenDoFade.Kill();
    }
}
