/*
 * Runs the prompt that lets a player keep going once a limit is reached. There are three ways to
 * continue: watch a video, pay coins, or close the page, which leaves the level and opens the
 * failed page. Awake caches the buttons and text and wires their click handlers, then registers
 * for messages. A video response or a coin purchase both reach GameContinue, which waits for the
 * hide animation and then resumes play. COINS_CHANGE messages refresh the price and balance
 * labels.
 */
using UnityEngine;
using FruitGarden;
using Gaia;
using PribeZa.UI;
using UnityEngine.UI;
using DG.Tweening;

namespace PribeZa.UI {
public class OutOfLimitPage : GamePage {

	private Tweener timer;
    private Button button_free, button_coins, button_buy, button_close;
    private Vector2 originPoint;
    private Vector2 targetPoint;
	private RectTransform frame;
	private Text resurgenceText, coinsText;

	/// <summary>
	/// Coins taken by OnBuyClick to continue; Refresh also writes this value onto the buy button.
	/// </summary>
	private int resurgencePrice = 90;

	/// <summary>
	/// OnMessage handles only VIDEO_RESP and COINS_CHANGE, so a ShowHomePage message reaching this
	/// page has no effect here.
	/// </summary>
	private string[] m_MessageList = new string[] { "ShowHomePage", "VIDEO_RESP", "COINS_CHANGE"};

	public OutOfLimitPage() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
    {
    }

	public override void Awake(GameObject go)
	{
		button_free = transform.Find("Frame/Buttons/Button-Free").GetComponent<Button>();
		button_close = transform.Find("Frame/Button-close").GetComponent<Button>();
		button_buy = transform.Find("Frame/Buttons/Button-Buy").GetComponent<Button>();
		button_coins = transform.Find("Frame/Button-coin").GetComponent<Button>();

		resurgenceText = button_buy.transform.Find ("Text").GetComponent<Text> ();
		coinsText = button_coins.transform.Find ("Text").GetComponent<Text> ();

		button_free.onClick.AddListener(OnFreeClick);
		button_close.onClick.AddListener(OnCloseClick);
		button_buy.onClick.AddListener(OnBuyClick);
		button_coins.onClick.AddListener (OnCoinsClick);

		frame = transform.Find ("Frame") as RectTransform;
        originPoint = frame.anchoredPosition;
        // Off-screen slide target: the frame's resting x with y fixed at 800.
        targetPoint = new Vector2(originPoint.x, 800f);
		timer.OnComplete(delegate {});
		timer.SetAutoKill(false);

		Controller.Instance.RegisterViewCommand(this, m_MessageList);
    }

    public override void OnMessage(IMessage message)
    {
		string name = message.Name;
		switch (name) {
		case "VIDEO_RESP":
			// Reports the watched resurgence video to the SDK as a consumed item before resuming
			// play.
			AppFacade.Instance.GetManager<SDKManager> ("SDKManager").CallSDK (new MsgInfo((int)SDK_TASK.USEITEM, new ConsumeData ("WATCH_VIDEO_RESURGENCE", 100, 1)));
			GameContinue ();
			break;
		case "COINS_CHANGE":
			Refresh ();
			break;
		}
    }

    public override void Active()
    {
		base.Active ();
		timer.Restart (true);
		// The free option is rolled again every time the page becomes active.
		button_free.gameObject.SetActive (canShowFree ());
		GlobalDelegate.OnPageShow(this);
    }

    private void OnFreeClick() {
		GlobalDelegate.OnButtonClick ();
		GlobalDelegate.OnPageHide (this);
        ADState.ShowVideo("failed");

		//Debug
		if (Application.isEditor) {
			// In the editor no real video plays, so the response is sent at once and follows the
			// same OnMessage path as a finished video.
			AppFacade.Instance.SendMessageCommand ("VIDEO_RESP");
		}
    }

	private void OnCloseClick() {
		GlobalDelegate.OnButtonClick ();
		GlobalDelegate.OnPageHide (this);

		// Leaving the level and opening the failed page wait until the hide animation completes.
		onHide (transform as RectTransform, delegate {
			LevelManager.Instance.ExitGame(delegate {
				TTUIPage.ShowPage<GameFailedPage>();
			});
			Hide ();
        });
	}

	private void GameContinue() {
		GlobalDelegate.OnButtonClick ();
		onHide (transform as RectTransform, delegate {
			LevelManager.Instance.ContinueLife(5);
			timer.Pause();
			Hide ();
        });
	}

	private void OnCoinsClick() {
		GlobalDelegate.OnButtonClick ();
		TTUIPage.ShowPage<IAPPage> ();
	}

	void ShowOffer(int taskType, string page) {
		try
		{
			AndroidJavaObject androidCall = AppFacade.Instance.GetManager<SDKManager>("SDKManager").AndroidCall;
			androidCall.CallStatic("showOffer", taskType, page);
		}
		catch(System.Exception)
		{

		}
	}

	private void OnBuyClick() {
		GlobalDelegate.OnButtonClick ();
		// With 100 coins, 100 >= 90 passes, 90 are removed leaving 10, and play resumes; with 89
		// no coins are taken and the purchase page opens instead.
		if (InitScript.GetCoinsCount () >= resurgencePrice) {
			InitScript.AddCoinsCount (-resurgencePrice);
			GameContinue ();
		} else {
			TTUIPage.ShowPage<IAPPage> ();
		}
	}

	public override void Hide()
	{
		base.Hide ();
		timer.Pause ();
	}

    public override void Refresh()
    {
        base.Refresh();
		resurgenceText.text = resurgencePrice.ToString ();
		coinsText.text = InitScript.GetCoinsCount ().ToString ();
    }

	private bool canShowFree () {
        // Random.Range with int arguments excludes the upper bound, so rand is 0 to 99 and rand <=
        // 10 matches 11 values, about 11%. Debug mode skips the roll, but a "failed" video must
        // still be available outside the editor.
        int rand = Random.Range(0, 100);
        return ((rand <= 10) || LuaFramework.AppConst.LevelDebugMode) && (ADState.hasVideo("failed") || Application.isEditor);
	}
}
}
