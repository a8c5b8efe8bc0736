/*
 * Purchase page with buy and close buttons. Closing plays the click, runs the onHide animation and
 * then calls the inherited Hide. "BUY_REMOVE_COMPLETE" closes it through the same handler. The buy
 * button only signals a click.
 */
using DG.Tweening;
using FruitGarden;
using Gaia;
using System;
using PribeZa.UI;
using UnityEngine;
using UnityEngine.UI;

namespace PribeZa.UI {
public class RemoveADPage : GamePage {
    private Button button_buy, button_close;
    private RectTransform frame;
	private SDKManager m_SDKMgr;
	private string[] m_MessageList = new string[] { "BUY_REMOVE_COMPLETE"};

	public RemoveADPage() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
    {
    }

	public override void Awake(GameObject go)
	{
		Controller.Instance.RegisterViewCommand(this, m_MessageList);
		frame = transform.Find("Frame") as RectTransform;
		button_buy = frame.Find("Buttons/Button-buy").GetComponent<Button>();
		button_close = frame.Find("Buttons/Button-close").GetComponent<Button>();

		button_buy.onClick.AddListener(OnBuyClick);
		button_close.onClick.AddListener(OnCloseClick);

		// Fetched once in Awake.
		m_SDKMgr = AppFacade.Instance.GetManager<SDKManager>("SDKManager");
    }

	public override void OnMessage(IMessage message)
	{
		switch (message.Name) {
		case "BUY_REMOVE_COMPLETE":
			// Reuses the close handler, so GlobalDelegate.OnButtonClick fires here too, without a
			// tap.
			OnCloseClick ();
			break;
		}
	}

	public override void Active()
	{
		base.Active ();
    }

	private void OnCloseClick() {
		GlobalDelegate.OnButtonClick ();
		onHide (transform as RectTransform, delegate {
			// Hide is not overridden in this class, so the GamePage Hide runs once the animation
			// completes.
			Hide();
        });
    }

	private void OnBuyClick() {
		GlobalDelegate.OnButtonClick ();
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
}
}
