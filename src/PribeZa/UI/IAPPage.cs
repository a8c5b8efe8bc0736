/*
 * Runs a popup page that closes through the base class's onHide animation. It is registered for
 * COINS_CHANGE, which makes it refresh, and when it opens it reports a "home" page entry to
 * TapperEventManager. Hide tells the level page to take focus again if the game is on that page.
 * The rate and later handlers both record that the rate prompt has been shown before hiding.
 */
using FruitGarden;
using UnityEngine;
using UnityEngine.UI;

namespace PribeZa.UI
{
    public class IAPPage : GamePage
    {
        private Image[] targets;
        // UI Objects
        private RectTransform frame;
        private Image frameImage;
        private SDKManager m_SDKMgr;
        private Button btn_close;

        private Vector3 originalFrame;
        string[] m_MessageList = new string[]
         {
            "COINS_CHANGE",
         };
        public IAPPage() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
        {
        }

        public override void Awake(GameObject go)
        {
            Controller.Instance.RegisterViewCommand(this, m_MessageList);
            m_SDKMgr = AppFacade.Instance.GetManager<SDKManager>("SDKManager");
            frame = transform.Find("Frame") as RectTransform;
            btn_close = transform.Find("Frame/Button-close").GetComponent<Button>();
            btn_close.onClick.AddListener(OnCloseClick);
        }

        public override void OnMessage(IMessage message)
        {
            switch (message.Name)
            {
                case "COINS_CHANGE":
                    Refresh();
                    break;

            }
        }
        public override void Active()
        {
            base.Active();
            AppFacade.Instance.GetManager<TapperEventManager>("TapperEventManager").TapperEnterPage("home");
        }
        public override void Refresh()
        {
            base.Refresh();
        }
        private void OnRateClick()
        {

            AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallSDK((int)SDK_TASK.Rate);
            InitScript.SetFirstShowRate();
            Hide();
        }
        private void OnLaterClick()
        {
            InitScript.SetFirstShowRate();
            Hide();
        }
        private void OnCloseClick()
        {
            // Hide runs only after onHide finishes animating the page's RectTransform.
            onHide(transform as RectTransform, () =>
            {
                Hide();
            });
        }
        private void CallAndroid(string type)
        {
            SDKData x = new SDKData();
            x.ID = 39;
            string extType = type;
            // Keeps the app identifier up to and including its last dot and adds the type after
            // it; for example, "com.example.game" with "coins" becomes "com.example.coins". An
            // identifier with no dot leaves the type as it is.
            int findex = Application.identifier.LastIndexOf(".");
            if (findex != -1)
            {
                string head = Application.identifier.Substring(0, findex + 1);
                extType = head + type;
            }
            x.stringValue = extType;
            // The SDK call uses ID 39 both in the message and in the SDKData it carries.
            MsgInfo info = new MsgInfo(39, x);
            m_SDKMgr.CallSDK(info);
        }
        public override void Hide()
        {
            base.Hide();
            if (LevelManager.Instance.GameState == GameState.GAME_LEVEL_PAGE)//已经在关卡界面里
            {
                AppFacade.Instance.SendMessageCommand("GAME_LEVEL_PAGE_ONFOCUS", null);
            }
        }
    }
}
