/*
 * Shows one chapter's level grid with the player's coin and star totals and the progress toward
 * the chapter's next star gift. The static iBigLevel selects the chapter: Refresh numbers every
 * Level child from it, and RefreshRewardsStars reads that chapter's stars and claimed gifts
 * through InitScript. Coin-change and star-reward-change messages trigger a full Refresh, and the
 * gift box opens StarsRewardsPage for the same chapter. Leaving returns to GameMainPage, and Hide
 * announces GAME_LEVEL_PAGE_ONFOCUS only while the game state is still the one Active set.
 */
using System;
using DG;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using PribeZa;
using PribeZa.UI;
using FruitGarden;
namespace PribeZa.UI
{
	public class SmallLevelPage : GamePage
	{
		private SDKManager m_SDKMgr;
		/// <summary>
		/// Chapter index shared by every instance and read by Refresh, the gift box and
		/// StarsRewardsPage; it defaults to chapter 0.
		/// </summary>
		public static int iBigLevel = 0;
		Text coinText;
		Vector3 originalFrame;
		Transform levelContent;
		Level[] levels;
		Button btn_back;
		Button btn_box;
		Button btn_coins;
		private ScrollRect m_ScrollRect;
		Text coinsText;
		Text starsText;

		public SmallLevelPage() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
		{
		}
		
		/// <summary>
		/// Messages this page subscribes to in Awake; each one is dispatched to OnMessage.
		/// </summary>
		string[] m_MessageList =
		{
			"COINS_CHANGE",
		    TinyMessageType.REWARDS_STARS_CHAGED,
            TinyMessageType.ON_BACK_PRESS
		};
		public override void Awake (GameObject go)
		{
			Controller.Instance.RegisterViewCommand (this, m_MessageList);
			levelContent = transform.Find("Scroll View/Viewport/Content");
			m_ScrollRect = transform.Find("Scroll View").GetComponent<ScrollRect>();

			// One slot per child of the scroll content; the loop at the end of Awake fills each
			// slot with that child's Level component.
			levels = new Level[levelContent.childCount];
			btn_back = transform.Find("TopBarPage/Frame/Button-back").GetComponent<Button>();
			btn_back.onClick.AddListener(OnBackClick);
			btn_box = transform.Find("Button-box").GetComponent<Button>();
			btn_box.onClick.AddListener(OnBoxClick);
			btn_coins = transform.Find("TopBarPage/Frame/Button-coins").GetComponent<Button>();
			btn_coins.onClick.AddListener(OnCoinsClick);
			coinsText = transform.Find("TopBarPage/Frame/Button-coins/Text").GetComponent<Text>();
			starsText = transform.Find("TopBarPage/Frame/Button-stars/Text").GetComponent<Text>();

            for (int i = 0; i < levelContent.childCount; i++)
			{
				levels[i] = levelContent.GetChild(i).GetComponent<Level>();
			}
		}

		public void OnCoinsClick()
		{
			GlobalDelegate.OnButtonClick();
			TTUIPage.ShowPage<GameMainPage>();
			TTUIPage.ClosePage<SmallLevelPage>();
			// Sent after GameMainPage is shown so the main page scrolls to its page at index 1.
			AppFacade.Instance.SendMessageCommand(TinyMessageType.SCROLL_TO_INDEX_PAGE, 1);
		}

		public void OnBoxClick()
		{
			TTUIPage.ShowPage<StarsRewardsPage>();
			// The message carries only the chapter; StarsRewardsPage.CheckState picks the gift
			// index itself.
			AppFacade.Instance.SendMessageCommand(TinyMessageType.ON_SHOW_STAR_REWARDS_PAGE, new StarRewardData(iBigLevel));
			GlobalDelegate.OnButtonClick();
		}

         /// <summary>
         /// Calls a static method on the SDK manager's Android bridge object; any exception is only
         /// logged with its stack trace, so the page keeps running.
         /// </summary>
         void ShowOffer(int taskType,string page)
        {
            try
            {
				AndroidJavaObject jo = AppFacade.Instance.GetManager<SDKManager>("SDKManager").AndroidCall;
                jo.CallStatic("showOffer", taskType, page);
            }
            catch (Exception e)
            {
                Debug.LogError(e.StackTrace);
            }
        }

		public void RefreshTexts()
		{
			RefreshRewardsStars();

			coinsText.text = InitScript.GetCoinsCount().ToString();
		}
		public void RefreshRewardsStars()
		{
            int totalStars = 0;
			// Sums the star counts of levels 0 through maxLevel inclusive, counting negative
			// values as zero, and shows the sum against three stars per level of maxLevel.
			int maxLevel = InitScript.GetMaxLevel();
			int maxStars = maxLevel*3;
            for (int i = 0; i <= maxLevel;i++)
            {
                int stars = InitScript.GetStarCount(i);
                if (stars < 0)
                {
                    stars = 0;
                }
                totalStars += stars;
            }
			starsText.text = totalStars.ToString()+"/"+maxStars.ToString();
			//星星奖励
			int starCount = 0;
			int maxStar = 0;
			btn_box.interactable = true;
			// The box label and slider follow the first gift tier that is either not yet reached
			// or reached but unclaimed. For example, with 45 chapter stars and gift 0 claimed, the
			// second tier shows 45/60; with gift 0 unclaimed it shows 30/30 and a full slider.
			// Once all three gifts are claimed, the box shows 120/120 and stops taking clicks.
			int starCountByChapter = InitScript.GetStarCountByChapter(iBigLevel, BigLevel.LEVEL_COUNT);
			if (starCountByChapter < StarsRewardsPage.giftStarsCount1)
			{
				starCount = starCountByChapter;
				maxStar = StarsRewardsPage.giftStarsCount1;
			}
			else if (!InitScript.GetStarRewardHasGet(iBigLevel,0))
			{
				starCount = StarsRewardsPage.giftStarsCount1;
				maxStar = StarsRewardsPage.giftStarsCount1;
			}
			else if (starCountByChapter < StarsRewardsPage.giftStarsCount2)
			{
				starCount = starCountByChapter;
				maxStar = StarsRewardsPage.giftStarsCount2;
			}
			else if (!InitScript.GetStarRewardHasGet(iBigLevel, 1))
			{
				starCount = StarsRewardsPage.giftStarsCount2;
				maxStar = StarsRewardsPage.giftStarsCount2;
			}
			else if (starCountByChapter < StarsRewardsPage.giftStarsCount3)
			{
				starCount = starCountByChapter;
				maxStar = StarsRewardsPage.giftStarsCount3;
			}
			else if (!InitScript.GetStarRewardHasGet(iBigLevel, 2))
			{
				starCount = StarsRewardsPage.giftStarsCount3;
				maxStar = StarsRewardsPage.giftStarsCount3;
			}
			else
			{
				starCount = StarsRewardsPage.giftStarsCount3;
				maxStar = StarsRewardsPage.giftStarsCount3;
				btn_box.interactable = false;
			}

			btn_box.transform.Find("Text").GetComponent<Text>().text = string.Format("{0}/{1}",starCount,maxStar); 
			// maxStar is 30, 60 or 120 in every branch and starCount never exceeds it, so the
			// slider value is at most 1.
			btn_box.transform.Find("slider").GetComponent<Slider>().value = (float)starCount / maxStar;

		}

		public override void OnMessage (IMessage message)
		{
			switch (message.Name)
			{
                case "COINS_CHANGE":
					Refresh();
					break;
                case TinyMessageType.REWARDS_STARS_CHAGED:
                    Refresh();
                    break;
                case TinyMessageType.ON_BACK_PRESS:
                    // Only the visible page reacts, so the back key does not close this page while
                    // it is inactive but still registered.
                    if (gameObject.activeSelf)
                    {
                        OnBackClick();
                    }
                    break;
			}
		}

		public override void Active ()
		{
			base.Active();
			// Marks the level page as the current state, which Hide later checks, and scrolls the
			// list to the top; a normalized vertical position of 1 is the top.
			LevelManager.Instance.GameState = GameState.GAME_LEVEL_PAGE;

			m_ScrollRect.verticalNormalizedPosition = 1.0f;
		}

		void OnBackClick()
		{
			TTUIPage.ShowPage<GameMainPage>();
			TTUIPage.ClosePage<SmallLevelPage>();
		}

		public override void Refresh ()
		{
			base.Refresh();
			for (int i = 0; i < levels.Length; i++)
			{
				// Level numbers start at 1, and each chapter covers LEVEL_COUNT of them: child i
				// of chapter c gets c*LEVEL_COUNT+i+1, so child 0 of chapter 2 is level
				// 2*LEVEL_COUNT+1.
				levels[i].level = i+1+ BigLevel.LEVEL_COUNT * iBigLevel;
				levels[i].Refresh();
			}
			RefreshTexts();
		}

		public override void Hide ()
		{
			
			base.Hide();
			// The focus message is sent only if nothing has changed the game state since Active,
			// that is, while the level page itself is still the current screen.
			if (LevelManager.Instance.GameState == GameState.GAME_LEVEL_PAGE)
			{
				AppFacade.Instance.SendMessageCommand(TinyMessageType.GAME_LEVEL_PAGE_ONFOCUS, null);
			}
		}
	}
}
