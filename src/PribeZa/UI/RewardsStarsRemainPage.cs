/*
 * Shows the current chapter's star total against the top reward threshold, plus how many stars
 * remain until the next threshold. "Continue" only hides the page. "Leave" hides it and asks for
 * the home page. Hiding re-focuses the level page when the game is in that state.
 */
using UnityEngine;
using Gaia;
using FruitGarden;
using UnityEngine.UI;
using PribeZa.UI;

namespace PribeZa.UI {
public class RewardsStarsRemainPage : GamePage {

	private Button btn_continue, btn_leave;
	private Text starText, remainStarText;

	/// <summary>
	/// Empty list: the page registers for no messages, and its single OnMessage case does nothing
	/// anyway.
	/// </summary>
	private string[] m_MessageList = new string[] { };

	public RewardsStarsRemainPage() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
    {
    }

	public override void Awake(GameObject go)
	{
		Controller.Instance.RegisterViewCommand(this, m_MessageList);

		btn_continue = transform.Find("Frame/Button-continue").GetComponent<Button>();
		btn_leave = transform.Find ("Frame/Button-leave").GetComponent<Button> ();
		starText = transform.Find ("Frame/star/Text").GetComponent<Text> ();
		remainStarText = transform.Find ("Frame/content/Text").GetComponent<Text> ();

		btn_continue.onClick.AddListener(OnCloseClick);
		btn_leave.onClick.AddListener (OnLeaveClick);
	}

    public override void OnMessage(IMessage message)
    {
		string name = message.Name;
		switch (name) {
		case "ON_SHOW_STAR_REWARDS_PAGE":
			break;
		}
    }

	public override void Active()
	{
		base.Active ();

		GlobalDelegate.OnPageShow (this);

		int level = InitScript.GetCurrentLevel ();
		// Subtracting 1 first maps levels 1 through LEVEL_COUNT to chapter 0. This keeps a
		// chapter's last level from rolling over into the next chapter.
		int chapter = (level - 1) / BigLevel.LEVEL_COUNT;
		int currStar = InitScript.GetStarCountByChapter (chapter, BigLevel.LEVEL_COUNT);
		starText.text = currStar + "/" + StarsRewardsPage.giftStarsCount3.ToString();

		// Thresholds are tested in ascending order, and the first one still above the total wins.
		// For example, with thresholds 10, 20 and 30 and 14 stars, 6 is shown.
		if (currStar < StarsRewardsPage.giftStarsCount1) {
			remainStarText.text = (StarsRewardsPage.giftStarsCount1 - currStar).ToString();
		} else if (currStar < StarsRewardsPage.giftStarsCount2) {
			remainStarText.text = (StarsRewardsPage.giftStarsCount2 - currStar).ToString();
		} else if (currStar < StarsRewardsPage.giftStarsCount3) {
			remainStarText.text = (StarsRewardsPage.giftStarsCount3 - currStar).ToString();
		} else {
			remainStarText.text = "0";
		}
	}

	public override void Refresh()
	{
	}

	private void OnLeaveClick() {
		// The level page is told to hide before this page starts hiding and home is requested.
		AppFacade.Instance.SendMessageCommand ("GAME_LEVEL_PAGE_HIDE");

		Hide ();
		AppFacade.Instance.SendMessageCommand ("ShowHomePage", true);
	}

	private void OnCloseClick() {
		Hide ();
	}

	public override void Hide()
	{
		// The state is checked at call time, before the hide animation runs.
		if (FruitGarden.LevelManager.Instance.GameState == GameState.GAME_LEVEL_PAGE) {
			AppFacade.Instance.SendMessageCommand ("GAME_LEVEL_PAGE_ONFOCUS");
		}
		onHide (transform as RectTransform, delegate {
			base.Hide ();
		});
		// base.Hide is deferred to the animation callback, so this notification fires before the
		// page has finished hiding.
		GlobalDelegate.OnPageHide (this);
	}
}
}
