/*
 * Level-selection page that hides other pages when shown and centers a looping scroll view on the
 * player's current level. Awake fills the view with one placeholder per group of 20 levels,
 * creates a single highlight effect and wires the buttons. Active then sets the game state,
 * scrolls to the current level's group and recounts collected stars. Messages from the controller
 * refresh coins and stars, store the selected group, hide the page, or run the back action.
 * Re-indexing of the visible items is throttled by canBeLocation, which a coroutine re-arms 1.25
 * seconds later.
 */
using DG.Tweening;
using FruitGarden;
using LuaFramework;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PribeZa.UI
{
   
    public class GameLevelPage : TTUIPage
    {
        private List<Level> levellist;

        private int big_level;

        private Button back;
        private Button btn_free;
        private Button btn_coins;
        private Button btn_location;
        private GameObject EffectObj;
        private SliderControl sliderCtrl;
        private LoopScrollView loopView;
        private ScrollRect scrollRect;

        private CoroutineManager corMgr;


        private Text coins_text;

        private Text stars_text;

        private SDKManager SDKMgr;
        private bool tweening;
        private bool onFocus;
        private bool hasBeenShowNewComer;
        private int launchTime = 3;//默认启动时间

        private int ItemCount = 20;

        /// <summary>
        /// True when the next IndexToLevel may re-index the visible items; cleared there and set
        /// back by EnableLocationLater or by Active.
        /// </summary>
        private bool canBeLocation = true;

        new private string[] m_MessageList = new string[] {
             "BigLevelSelect","COINS_CHANGE","NEW_LEVEL_COMPLETE","ON_BACK_PRESS","GAME_LEVEL_PAGE_ONFOCUS", "REWARDS_STARS_CHAGED", "GAME_LEVEL_PAGE_HIDE"
                };
        public GameLevelPage() : base(UIType.Normal, UIMode.HideOther, UICollider.None) { }

        public override void Awake(GameObject go)
        {
            Controller.Instance.RegisterViewCommand(this, m_MessageList);

            initLevels();
            this.sliderCtrl = this.transform.Find("LevelRoot/Scroll View").GetComponent<SliderControl>();
            this.loopView=this.transform.Find("LevelRoot/Scroll View").GetComponent<LoopScrollView>();
            this.scrollRect = this.transform.Find("LevelRoot/Scroll View").GetComponent<ScrollRect>();
            Transform contetTrans = this.transform.Find("LevelRoot/Scroll View/Viewport/Content");
            // One shared effect instance, kept hidden until SetLevel parents it under the current
            // level's item.
            EffectObj = GameObject.Instantiate(Resources.Load<GameObject>("Effects/Common/effect_toll-gate"));
            EffectObj.SetActive(false);

            corMgr = AppFacade.Instance.GetManager<CoroutineManager>("CoroutineManager");

            this.transform.Find("LevelRoot/Scroll View").GetComponent<LoopScrollView>().Data(this.levellist);

            onFocus = true;
            hasBeenShowNewComer = false;//是否已经展示过首充页面

            SDKMgr = AppFacade.Instance.GetManager<SDKManager>("SDKManager");

            back = transform.Find("Button-back").GetComponent<Button>();
            btn_coins = transform.Find("Button-coins").GetComponent<Button>();
            btn_location = transform.Find("Button-location").GetComponent<Button>();

            coins_text = btn_coins.transform.Find("Text").GetComponent<Text>();
            stars_text = transform.Find("Button-stars/Text").GetComponent<Text>();


            back.onClick.AddListener(OnBackClick);

            btn_coins.onClick.AddListener(OnCoinsClick);
            btn_location.onClick.AddListener(OnLocationClick);
        }

        public override void Refresh()
        {
            base.Refresh();

            coins_text.text = InitScript.GetCoinsCount().ToString();

        }


  

     
        /// <summary>
        /// Moves the single effect under the item whose RealLevel equals the current level and
        /// zeroes its anchored position so it sits at that item's anchor.
        /// </summary>
        private void SetLevel(int bigLevel)
        {
            this.big_level = bigLevel;

            int levelID = InitScript.GetCurrentLevel();

            foreach (Level level in this.levellist)
            {
                level.bigLevel = this.big_level;
                if(levelID==level.RealLevel)
                {
                    this.EffectObj.SetActive(true);
                    this.EffectObj.transform.SetParent(level.transform);
                    this.EffectObj.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
                }
            }

        }

        /// <summary>
        /// 关卡初始化，同时读取数据
        /// </summary>
        private void initLevels()
        {
            levellist = new List<Level>();

            // Integer division: a max level of 95 gives 4 entries, and the 15 levels past the last
            // full group get none.
            int count = InitScript.GetMaxLevel()/20;

            for (int i = 0; i < count; i++)
            {
                levellist.Add(null);
            }
        }

        public override void OnMessage(IMessage message)
        {
            switch (message.Name)
            {
                case "BigLevelSelect":
                    this.big_level = (int)message.Body;
                    break;
                case "COINS_CHANGE":
                    this.Refresh();
                    break;
                case "ON_BACK_PRESS":
                    if (gameObject.activeSelf && onFocus)
                    {
                        OnBackClick();
                    }
                    break;
                case "GAME_LEVEL_PAGE_ONFOCUS":
                    onFocus = true;
                    break;
                    case "REWARDS_STARS_CHAGED":
                    RefreshRewardsStars();
                    break;
                    case "GAME_LEVEL_PAGE_HIDE":
                    Hide();
                    break;
            }
        }

        /// <summary>
        /// Sums stars for every level index from 0 to the max inclusive, counting negative values
        /// as zero, against a total of three per level: 40 levels with 57 stars collected shows
        /// "57/120".
        /// </summary>
        public void RefreshRewardsStars()
        {
            int starsUse = 0;//已用星星

            int maxLevel = InitScript.GetMaxLevel();
            int starsAll = maxLevel * 3;

            for(int i=0;i<= maxLevel; i++)
            {
                int currentStarCount = InitScript.GetStarCount(i);
                if (currentStarCount < 0)
                    currentStarCount = 0;
                starsUse += currentStarCount;
            }


            this.stars_text.text = starsUse.ToString() + "/" + starsAll.ToString();
        }
  


        public override void Active()
        {
            // Re-armed before centering so each activation re-indexes the visible items even if an
            // earlier 1.25 second wait is still running.
            canBeLocation = true;
            LevelManager.Instance.GameState = GameState.GAME_LEVEL_PAGE;
            base.Active();
            this.IndexToLevel(InitScript.GetCurrentLevel());
            this.btn_coins.transform.Find("Add").gameObject.SetActive(false);
            this.transform.Find("mask").gameObject.SetActive(true);
            this.hasBeenShowNewComer = false;
            this.RefreshRewardsStars();
        }




        void IndexToLevel(int level)
        {
            int max = InitScript.GetMaxLevel();
            if (level > max)
                level = max;
            // Maps a level to its group of 20: levels 1 to 20 give index 0 and 21 gives 1. Levels
            // above the max are first cut to the max, and level 0 also gives 0 because C# integer
            // division truncates toward zero.
            int locationIndex = (level - 1) / 20;
            // Centering runs on every call; only the item re-index below is throttled.
            this.loopView.CenterOnItem(locationIndex);


            if (canBeLocation)
            {
                canBeLocation = false;
                foreach (RectTransform rectTrans in loopView.InstantiateItems)
                {
                    // Calls OnIndex on every instantiated item, not only the centered one.
                    rectTrans.GetComponent<LoopScrollView.UILoopItem>().OnIndex();
                }
                corMgr.OnStartCoroutine(EnableLocationLater());
            }
        }

        IEnumerator EnableLocationLater()
        {
            // Blocks further re-indexing from IndexToLevel for 1.25 seconds after one has run.
            yield return new WaitForSeconds(1.25f);
            canBeLocation = true;
        }
        /// <summary>
        /// Also reached from the ON_BACK_PRESS message, so that message and the on-screen back
        /// button take the same path.
        /// </summary>
        void OnBackClick()
        {
            this.Hide();
            GlobalDelegate.OnButtonClick();

            AppFacade.Instance.SendMessageCommand("ShowHomePage", true);

        }

        void OnFreeClick()
        {
            GlobalDelegate.OnButtonClick();
            SDKMgr.CallSDK(new MsgInfo(11));
        }
        void OnCoinsClick()
        {
            GlobalDelegate.OnButtonClick();
            // Same request as OnFreeClick: both send MsgInfo(11) through the SDK manager.
            SDKMgr.CallSDK(new MsgInfo(11));
        }

        void OnLocationClick()
        {
            GlobalDelegate.OnButtonClick();
            this.IndexToLevel(InitScript.GetCurrentLevel());
        }


        bool canShowNewcomer()
        {
            return false;
        }
    }
}
