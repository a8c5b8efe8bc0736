/*
 * Drives the level-failed popup. Awake finds two alternative panels, their buttons and their slide
 * positions. Each Active records the failure, picks either the ad panel or the plain one, fills in
 * the level and an animated score, and may open a newcomer offer. The back and retry buttons on
 * either panel run the page's hide step, then end the game or restart the level.
 */
using DG.Tweening;
using FruitGarden;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace PribeZa.UI
{
    public class GameFailedPage : GamePage
    {
        private Button button_back;
        private Button button_retry;
        private Button button_close;

        private Button button_back_adv;
        private Button button_retry_adv;
        private Button button_close_adv;

        private Vector2 originPoint;
        private Vector2 targetPoint;

        private Vector2 originPoint1;
        private Vector2 targetPoint1;

        private Vector2 originPoint2;
        private Vector2 targetPoint2;

        private  RectTransform currentFrame;//目前正在使用的面板

        private  RectTransform frame;
        private  RectTransform frame_adv;

        private Text levelNum;
        private Text socreText;
        private CanvasGroup canGroup;
        private List<int> timeList=new List<int> { 3, 5, 7, 10, 20, 30, 40, 50};

        /// <summary>
        /// An empty name list is registered, and OnMessage has only a default case, so the page
        /// acts on no messages.
        /// </summary>
        new private string[] m_MessageList = new string[] { };
        public GameFailedPage() : base(UIType.Normal, UIMode.DoNothing, UICollider.None) { }

        public override void Awake(GameObject go)
        {
            Controller.Instance.RegisterViewCommand(this, m_MessageList);

            this.frame = this.transform.Find("Frame") as RectTransform;
            this.frame_adv = this.transform.Find("Frame-adv") as RectTransform;
            // This is only a default until Active sets the panel actually shown.
            this.currentFrame = this.frame_adv;//默认支付版面板

            //设置原点（开始动画时）
            this.originPoint1 = this.frame.anchoredPosition;
            //目标点
            this.targetPoint1 = new Vector2(this.originPoint1.x, 800);

            //设置原点（开始动画时）
            this.originPoint2 = this.frame_adv.anchoredPosition;
            //目标点
            this.targetPoint2 = new Vector2(this.originPoint2.x, 800);

            // Transform.Find returns null for a missing path, so GetComponent here would throw;
            // these child names must match the prefab.
            button_back = this.transform.Find("Frame/Button-back").GetComponent<Button>();
            button_retry = this.transform.Find("Frame/Button-retry").GetComponent<Button>();
            button_close = this.transform.Find("Frame/Button-close").GetComponent<Button>();

            button_back_adv = this.transform.Find("Frame-adv/Button-back").GetComponent<Button>();
            button_retry_adv = this.transform.Find("Frame-adv/Button-retry").GetComponent<Button>();
            button_close_adv = this.transform.Find("Frame-adv/Button-close").GetComponent<Button>();

            button_back.onClick.AddListener(OnBackClick);
            button_retry.onClick.AddListener(OnRetryClick);
            button_close.onClick.AddListener(OnBackClick);

            button_back_adv.onClick.AddListener(OnBackClick);
            button_retry_adv.onClick.AddListener(OnRetryClick);
            button_close_adv.onClick.AddListener(OnBackClick);
        }

        public override void OnMessage(IMessage message)
        {
            switch (message.Name)
            {
                default:
                    break;
            }
        }


        public override void Active()
        {
            base.Active();
            int level = LevelManager.Instance.data.level;
            // Adds one failure for this level each time the page is shown.
            InitScript.AddPerLevelFailedTime(level, 1);
            // Both conditions must hold: at level 15 the offer is never shown, while at level 16
            // it depends on the utility call.
            bool showNewComer=LuaFramework.Util.canShowHotSalePage(70)&&level > 15;
            

            // The ad panel is used only when a native ad for failed exists and no offer will open;
            // otherwise the plain panel is shown.
            if (ADState.hasNative("failed")&&!showNewComer)
            {
                AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallSDK(new MsgInfo(19));

                this.frame.gameObject.SetActive(false);
                this.frame_adv.gameObject.SetActive(true);

                this.currentFrame = this.frame_adv;
                this.originPoint = this.originPoint2;
                this.targetPoint = this.targetPoint2;

            }
            else
            {
                this.frame.gameObject.SetActive(true);
                this.frame_adv.gameObject.SetActive(false);

                this.currentFrame = this.frame;
                this.originPoint = this.originPoint1;
                this.targetPoint = this.targetPoint1;
            }

            // These are looked up on every activation because the chosen panel can differ between
            // showings.
            levelNum = this.currentFrame.transform.Find("diban/Level/LevelText").GetComponent<Text>();
            socreText = this.currentFrame.transform.Find("diban/Score/SocreText").GetComponent<Text>();

            levelNum.text = LevelManager.Instance.data.level.ToString();
            int currentShowScore = 0, totalScore = LevelManager.Instance.gameData.totalScore;
            // Tweens a captured local from 0 to the total over one second and writes it to the
            // text on each update, so a total of 1200 counts up from 0.
            DOTween.To(() => currentShowScore, (value) => currentShowScore = value, totalScore,
               1).OnUpdate(() => socreText.text = currentShowScore.ToString());

            AppFacade.Instance.GetManager<LuaFramework.SoundManager>("SoundManager").PlayBacksound("Sounds/music_fail", true, false);
            GlobalDelegate.OnPageShow(this);

            if (showNewComer)
            {
                // Opened last, after this page has finished its own setup.
                TTUIPage.ShowPage<NewComerPackagePage>();
            }
        }
        void OnBackClick()
        {
            GlobalDelegate.OnPageHide(this);
            GlobalDelegate.OnButtonClick();
            // The page-hide and click notifications fire at once; ending the game, the SDK call,
            // hiding and returning to the level list wait until onHide invokes the callback.
            onHide(currentFrame, delegate ()
            {
                FruitGarden.LevelManager.Instance.EndGame();
                                  //全局回调
                AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallSDK(new MsgInfo(5));
                Hide();
                TTUIPage.ShowPage<SmallLevelPage>();
                AppFacade.Instance.GetManager<LuaFramework.SoundManager>("SoundManager").PlayBacksound("Sounds/music_menu", true, true);

            });
        }
        void OnRetryClick()
        {
            GlobalDelegate.OnPageHide(this);
            GlobalDelegate.OnButtonClick();
            //全局回调
            AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallSDK(new MsgInfo(5));
            onHide(currentFrame, delegate ()
            {
                FruitGarden.LevelManager.Instance.Retry();
                Hide();
            });
        }
        public override void Hide()
        {
            base.Hide();
        }
    }
}
