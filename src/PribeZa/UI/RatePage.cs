/*
 * Rating prompt that pops its frame in on activation and offers rate, later and close. Rate and
 * later both call InitScript.SetFirstShowRate before hiding, while close only hides; rate also
 * sends the Rate SDK task. Its message list is empty, so OnMessage receives nothing.
 */
using UnityEngine;
using Gaia;
using UnityEngine.UI;
using PribeZa.UI;
using DG.Tweening;
using FruitGarden;

namespace PribeZa.UI {
public class RatePage : GamePage {

	private Image[] targets;
	private RectTransform frame;
	private Image frameImage;
	private Button btn_rate, btn_later, btn_close;
	private Vector3 originalFrame;

	private string[] m_MessageList = new string[] {  };

	public RatePage() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
	{
	}

	public override void Awake(GameObject go)
	{
		Controller.Instance.RegisterViewCommand(this, m_MessageList);

		frame = transform.Find ("Frame") as RectTransform;
		btn_rate = frame.Find ("Button-Rate").GetComponent<Button> ();
		btn_later = frame.Find ("Button-Later").GetComponent<Button> ();
		btn_close = frame.Find ("Button-Close").GetComponent<Button> ();
		originalFrame = frame.localScale;

		btn_rate.onClick.AddListener (OnRateClick);
		btn_later.onClick.AddListener (OnLaterClick);
		btn_close.onClick.AddListener (OnCloseClick);
	}

	public override void OnMessage(IMessage message)
	{
		string name = message.Name;
		switch (name) {
		}
	}

	public override void Active()
	{
		// The frame is reset to zero scale, then tweened to one over 0.5 s with OutBack, which
		// overshoots slightly before settling.
		base.Active ();

		(transform as RectTransform).Find ("Frame").localScale = Vector3.zero;
		(transform as RectTransform).Find ("Frame").DOScale (Vector3.one, 0.5f).SetEase (Ease.OutBack);
	}

	public override void Refresh()
	{

	}

	private void OnRateClick() {
		// The Rate task is sent before the flag is set and the page hides.
		AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallSDK((int)SDK_TASK.Rate);
		InitScript.SetFirstShowRate ();
		Hide ();
	}
	private void OnLaterClick() {
		InitScript.SetFirstShowRate ();
		Hide ();
	}
	private void OnCloseClick() {
		// Hides without calling SetFirstShowRate.
		Hide ();
	}

	public override void Hide()
	{
		// base.Hide runs only when onHide's animation calls back.
		onHide (transform as RectTransform, delegate {
			base.Hide ();
        });
	}
}
}
