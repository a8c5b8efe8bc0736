/*
 * Popup that sells a prop in packs of three during a level. A "PropButtonClick" message carries
 * the prop type and rebuilds the content, while "COINS_CHANGE" only refreshes the coin label.
 * Active pauses the level and Hide resumes it, so play restarts only once the page goes through
 * Hide. The buy button asks PropManager for the purchase. On success it broadcasts the prop and
 * coin changes and opens GetPropPage; on a shortfall it opens IAPPage instead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
namespace PribeZa.UI
{
    public class BuyPropsPage : GamePage
    {
        private Vector2 originPoint;
        private Vector2 targetPoint;
        private Button button_buy;
        private Button button_close;
        private Button button_coins;

        private GameObject hammer;
        private GameObject cross;
        private GameObject colorful;

        private Text price_text;
        private Text coins_text;

        private SDKManager SDKMgr;
        private RectTransform frame;

        private FruitGarden.PropType type;

         /// <summary>
         /// Hides the base list with this page's own names; Awake registers exactly these with the
         /// controller, and OnMessage handles both.
         /// </summary>
         new private string[] m_MessageList = new string[] {
               "PropButtonClick",
               "COINS_CHANGE"
                };
        public BuyPropsPage() : base(UIType.Normal, UIMode.DoNothing, UICollider.None) { }

        public override void Awake(GameObject go)
        {
            Controller.Instance.RegisterViewCommand(this, m_MessageList);

            this.frame = this.transform.Find("Frame").transform as RectTransform;
            
            SDKMgr = AppFacade.Instance.GetManager<SDKManager>("SDKManager");

            hammer = this.transform.Find("Frame/Content/hammer").gameObject;
            cross = this.transform.Find("Frame/Content/cross").gameObject;
            colorful = this.transform.Find("Frame/Content/colorful").gameObject;

            button_buy = this.transform.Find("Frame/Buttons/Button-Buy").GetComponent<Button>();
            button_close = this.transform.Find("Frame/Button-close").GetComponent<Button>();
            button_coins = this.transform.Find("Frame/Button-coin").GetComponent<Button>();

            this.coins_text = button_coins.transform.Find("Text").GetComponent<Text>();

            this.price_text = button_buy.transform.Find("Price").GetComponent<Text>();


            button_buy.onClick.AddListener(OnBuyClick);
            button_close.onClick.AddListener(OnCloseClick);
            button_coins.onClick.AddListener(OnCoinsClick);

            //设置原点（开始动画时）
            this.originPoint = this.frame.anchoredPosition;
            //目标点
            this.targetPoint = new Vector2(this.originPoint.x,800);
        }

        public override void OnMessage(IMessage message)
        {
            switch (message.Name)
            {
                case "PropButtonClick":
                    // The body is unboxed directly, so it must be a boxed PropType; any other
                    // value throws here before the page is reset.
                    type = (FruitGarden.PropType)message.Body;
                    this.ResetPage();
                    break;
                case "COINS_CHANGE":
                    this.Refresh();
                    break;
            }
        }


        //刷新金币数值
        private void ResetPage()
        {
            // All three icons are hidden first so only the chosen prop's icon remains; for any
            // other type none is shown and the price label keeps its previous text.
            this.hammer.gameObject.SetActive(false);
            this.cross.gameObject.SetActive(false);
            this.colorful.gameObject.SetActive(false);

            // Shows the cost of the whole three-pack: a unit price of 50 displays as 150.
            int price = PropManager.Instance.GetPrice(type) * 3;
            int coins = InitScript.GetCoinsCount();

            this.coins_text.text = coins.ToString();

            if (type == FruitGarden.PropType.HAMMER)
            {
                this.price_text.text = price.ToString();
                this.hammer.gameObject.SetActive(true);
            }
            else if (type == FruitGarden.PropType.CROSS)
            {
                this.price_text.text = price.ToString();
                this.cross.gameObject.SetActive(true);
            }
            else if (type == FruitGarden.PropType.COLORFUL)
            {
                this.price_text.text = price.ToString();
                this.colorful.gameObject.SetActive(true);
            }


        }
        public override void Refresh()
        {
            base.Refresh();
            this.coins_text.text = InitScript.GetCoinsCount().ToString();
        }

        public override void Active()
        {
            //正在游戏中，游戏暂停
            FruitGarden.LevelManager.Instance.PauseGame();
            base.Active();
        }

        void OnBuyClick()
        {
            GlobalDelegate.OnButtonClick();
            // A result of 0 means the purchase went through and -1 sends the player to the store
            // page; any other result leaves the page unchanged.
            int res=PropManager.Instance.BuyThreeProp(type);
            //普通购买道具
            if (res == 0)
            {
                AppFacade.Instance.SendMessageCommand("PropCountChange", type);
                TTUIPage.ShowPage<GetPropPage>();
                AppFacade.Instance.SendMessageCommand("PROP_BUY", type);
                // This broadcast also reaches this page's own OnMessage, which updates the coin
                // label after the spend.
                AppFacade.Instance.SendMessageCommand("COINS_CHANGE", null);

                AppFacade.Instance.GetManager<TapperEventManager>("TapperEventManager").BuyPropTimes();
            }
            //钻石不足
            else if (res == -1)
            {
                TTUIPage.ShowPage<IAPPage>();
            }
        }

        void ShowOffer(int taskType, string page)
        {
            try
            {
                // Any exception from fetching the bridge object or from the static call is caught
                // and dropped, so a failed offer produces no error.
                AndroidJavaObject androidJavaObject = AppFacade.Instance.GetManager<SDKManager>("SDKManager").AndroidCall;
                androidJavaObject.CallStatic("showOffer", new object[] { taskType, page });
            }
            catch (Exception)
            {

            }
        }

        void OnCloseClick()
        {

            // Hide, and with it the resume of the level, is deferred into the callback handed to
            // onHide rather than run at once.
            this.onHide(this.transform as RectTransform, delegate
            {
                Hide();
            });
        }
        public void OnCoinsClick()
        {
            GlobalDelegate.OnButtonClick();
            TTUIPage.ShowPage<IAPPage>();
        }

        public override void Hide()
        {
            //继续游戏
            FruitGarden.LevelManager.Instance.ResumeGame();
            base.Hide();
        }
    }
}
