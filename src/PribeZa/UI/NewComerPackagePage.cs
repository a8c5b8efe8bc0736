/*
 * Pop-up offering a newcomer package alongside a coin counter. Each activation increments a show
 * counter and stores a tick value one day ahead. The close button and "BUY_HOTSALE_COMPLETE" both
 * close it through OnCloseClick, which animates the hide and, on the level page, sends
 * "GAME_LEVEL_PAGE_ONFOCUS". "COINS_CHANGE" redraws the coin count.
 */
using UnityEngine;
using UnityEngine.UI;
using PribeZa.UI;
using Gaia;
using DG.Tweening;
using FruitGarden;

namespace PribeZa.UI {
public class NewComerPackagePage : GamePage {

	private RectTransform frame;
	private Button btn_buy, btn_close, btn_coins;
	private Text coinText;

	private SDKManager m_SDKMgr;

	private string[] m_MessageList = new string[] { 
		"COINS_CHANGE", 
		"BUY_HOTSALE_COMPLETE"
	};

	public NewComerPackagePage() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
    {
    }

	public override void Awake(GameObject go)
	{
		Controller.Instance.RegisterViewCommand(this, m_MessageList);

		btn_buy = transform.Find("Frame/Buttons/Button-buy").GetComponent<Button>();
		btn_close = transform.Find ("Frame/Buttons/Button-close").GetComponent<Button> ();
		btn_coins = transform.Find ("Button-coin").GetComponent<Button> ();
		btn_coins.onClick.AddListener (OnCoinsClick);
		coinText = btn_coins.transform.Find ("Text").GetComponent<Text> ();

		btn_buy.onClick.AddListener (OnBuyClick);
		btn_close.onClick.AddListener (OnCloseClick);

		// Looked up once and kept for the coin button's SDK call.
		m_SDKMgr = AppFacade.Instance.GetManager<SDKManager>("SDKManager");
    }

	public override void OnMessage(IMessage message)
	{
		string name = message.Name;
		switch (name) {
		case "COINS_CHANGE":
			Refresh ();
			break;

		case "BUY_HOTSALE_COMPLETE":
			OnCloseClick ();
			break;
		}
	}

	public override void Active()
	{
		base.Active ();
		InitScript.AddNewcomerPackageShowTimes();
		// Stores now plus one day in ticks (100 ns units, local time), e.g. shown at noon stores
		// noon tomorrow.
		InitScript.SetNewcomerPackageShowTicks(System.DateTime.Now.AddDays(1).Ticks);
	}

	public override void Hide()
	{
		// base.Hide is deferred until onHide's animation calls back; the focus message below is
		// sent at once, before the animation finishes.
		onHide (transform as RectTransform, delegate {
			base.Hide ();
        });
		if (FruitGarden.LevelManager.Instance.GameState == GameState.GAME_LEVEL_PAGE) {
			AppFacade.Instance.SendMessageCommand ("GAME_LEVEL_PAGE_ONFOCUS");
		}
	}

	private void OnBuyClick() {
		GlobalDelegate.OnButtonClick ();
	}

	private void OnCloseClick() {
		// The page-hide notification and click go out before the animated Hide begins.
		GlobalDelegate.OnPageHide (this);
		GlobalDelegate.OnButtonClick ();
		Hide ();
	}

	private void OnCoinsClick() {
		GlobalDelegate.OnButtonClick ();
		// The coin button sends the CLOSE_OFFER SDK task.
		m_SDKMgr.CallSDK((int)FruitGarden.SDK_TASK.CLOSE_OFFER);
    }

	void CallAndroid(string type) {
		SDKData sdkData = new SDKData ();
		sdkData.ID = (int)SDK_TASK.IAP_FRUIT_BUNDLE;
		string bd;
		int dot = Application.identifier.LastIndexOf (".");
		if (dot != -1) {
			string package = Application.identifier.Substring (0, dot + 1);
			bd = package + type;
		} else {
			bd = type;
		}
		sdkData.stringValue = bd;
		MsgInfo fruitIAP = new MsgInfo((int)SDK_TASK.IAP_FRUIT_BUNDLE, sdkData);
		m_SDKMgr.CallSDK(fruitIAP);
	}

    public override void Refresh()
    {
		base.Refresh ();
		// The count is written with a plain ToString, with no grouping or formatting.
		coinText.text = InitScript.GetCoinsCount().ToString();
    }
}
}
