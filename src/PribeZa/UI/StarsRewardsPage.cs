/*
 * Holds and claims the three star gifts of a chapter. SmallLevelPage opens this page and sends
 * ON_SHOW_STAR_REWARDS_PAGE with a StarRewardData; OnMessage stores it, and CheckState picks the
 * first gift tier whose star threshold (30, 60 or 120) is unmet or whose gift is unclaimed.
 * CheckState writes that tier into giftIndex and shows either a progress view or a claim view.
 * Claiming reads the same giftIndex, grants the items from GetRewardListByIndex through
 * InitScript, marks the gift claimed and broadcasts the coin and star-reward change messages that
 * make SmallLevelPage refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FruitGarden;

/// <summary>
/// Message body naming a chapter and one of its gift indices; the one-argument constructor starts
/// at gift 0, and CheckState later replaces giftIndex with the tier it selects.
/// </summary>
public class StarRewardData
{
    public int chapter;
    public int giftIndex;

    public StarRewardData(int chapter)
    {
        this.chapter = chapter;
        this.giftIndex = 0;
    }
    public StarRewardData(int chapter, int giftIndex)
    {
        this.chapter = chapter;
        this.giftIndex = giftIndex;
    }
}

namespace PribeZa.UI
{
    public class StarsRewardsPage : GamePage
    {

        private StarRewardData starRewardData;
        Button btn_close;
        Button btn_cliam;
        Button btn_ok;

        GameObject activeObj;
        GameObject unactiveObj;
        Text star_text;
        Text remainStar_text;
        Text coins_text;

        /// <summary>
        /// Numbers written into the claim view's coins text for gifts 0, 1 and 2; the items
        /// actually granted come from GetRewardListByIndex.
        /// </summary>
        public const int giftRewards1 = 15;
        public const int giftRewards2 = 30;
        public const int giftRewards3 = 60;

        /// <summary>
        /// Chapter star totals needed for gifts 0, 1 and 2; SmallLevelPage uses the same thresholds
        /// for its box progress.
        /// </summary>
        public const int giftStarsCount1 = 30;
        public const int giftStarsCount2 = 60;
        public const int giftStarsCount3 = 120;

        public StarsRewardsPage()
            : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
        {
        }

        string[] m_MessageList =
		{
            TinyMessageType.ON_SHOW_STAR_REWARDS_PAGE
		};
        public override void Awake(GameObject go)
        {
            Controller.Instance.RegisterViewCommand(this, m_MessageList);
            btn_close = transform.Find("Frame/Button-close").GetComponent<Button>();
            btn_close.onClick.AddListener(OnCloseClick);

            activeObj = transform.Find("Frame/content/active").gameObject;
            unactiveObj = transform.Find("Frame/content/unactive").gameObject;

            star_text = unactiveObj.transform.Find("star/Text").GetComponent<Text>();
            coins_text = activeObj.transform.Find("coins/Text").GetComponent<Text>();

            btn_cliam = activeObj.transform.Find("Button-claim").GetComponent<Button>();
            btn_ok = unactiveObj.transform.Find("button-ok").GetComponent<Button>();
            // The OK button on the progress view only hides the page, while the claim button
            // grants the gift first.
            btn_ok.onClick.AddListener(Hide);
            btn_cliam.onClick.AddListener(OnCliamClick);
        }

        public override void OnMessage(IMessage message)
        {
            switch (message.Name)
            {
                case TinyMessageType.ON_SHOW_STAR_REWARDS_PAGE:
                    // Keeps the message body so that OnCliamClick later claims the tier CheckState
                    // writes into it.
                    starRewardData = (StarRewardData)message.Body;
                    CheckState();
                    break;
            }

        }

        public override void Active()
        {
            base.Active();

            GlobalDelegate.OnPageShow(this);
        }

        /// <summary>
        /// Restores the close button, which CheckState hides whenever it shows a claim view.
        /// </summary>
        public override void Refresh()
        {
            btn_close.gameObject.SetActive(true);


        }

        void OnCliamClick()
        {
            //领取成功，不做重复领取
            bool hasGet = InitScript.GetStarRewardHasGet(starRewardData.chapter, starRewardData.giftIndex);
            if(!hasGet)
            {
                // The claimed flag is checked first so each gift is granted once; an index outside
                // 0 to 2 yields an empty list, which grants nothing and leaves the flag unset.
                List<RewardItem> rewardList = GetRewardListByIndex(starRewardData.chapter, starRewardData.giftIndex);
                if(rewardList.Count>0)
                {
                    for(int i=0;i<rewardList.Count;i++)
                    {
                        RewardItem reward = rewardList[i];
                        // Reward types other than the four handled here are skipped without
                        // effect.
                        switch (reward.type)
                        {
                            case RewardType.Coin:
                                InitScript.AddCoinsCount(reward.count);
                                break;
                            case RewardType.Hammer:
                                InitScript.AddProp(PropType.HAMMER, reward.count);
                                break;
                            case RewardType.Cross:
                                InitScript.AddProp(PropType.CROSS, reward.count);
                                break;
                            case RewardType.Colorful:
                                InitScript.AddProp(PropType.COLORFUL, reward.count);
                                break;
                        }
                    }
                    // The claimed flag is written after all items are added; the change messages
                    // then let listening pages refresh their coins and gift progress, and
                    // GetPropPage is shown the granted list.
                    InitScript.SetStarRewardHasGet(starRewardData.chapter, starRewardData.giftIndex, true);

                    AppFacade.Instance.SendMessageCommand("COINS_CHANGE", null);
                    AppFacade.Instance.SendMessageCommand(TinyMessageType.REWARDS_STARS_CHAGED, null);

                    TTUIPage.ShowPage<GetPropPage>();
                    AppFacade.Instance.SendMessageCommand(TinyMessageType.GET_REWARD_ITEM, rewardList);

                }
            }
            // Hides in every case, whether or not anything was granted.
            Hide();
        }

        void OnCloseClick()
        {
            Hide();
        }

        public override void Hide()
        {
            // base.Hide is passed as the callback to onHide rather than called directly, and
            // OnPageHide is called right after onHide returns.
            onHide(transform as RectTransform, () => { base.Hide(); });
            GlobalDelegate.OnPageHide(this);
        }

        public static List<RewardItem> GetRewardListByIndex(int chapter,int index)
        {
            switch(index)
            {
                case 0:
                    // Random.Range with integer bounds excludes the upper bound, so gift 0 is a
                    // single item of a RewardType value from 1 to 3, chosen at random.
                    int rewardIndex = UnityEngine.Random.Range(1, 4);
                    return new List<RewardItem>(){ new RewardItem((RewardType)rewardIndex, 1) };
                case 1:
                    // Gift 1 is coins that grow by 100 per chapter: chapter 0 gives 300 and
                    // chapter 2 gives 500.
                    return new List<RewardItem>(){ new RewardItem(RewardType.Coin, (chapter+1)*100+200) };
                case 2:
                    // Gift 2 is two each of the three listed prop types.
                    return new List<RewardItem>(){ new RewardItem(RewardType.Hammer,2),new RewardItem(RewardType.Cross,2),new RewardItem(RewardType.Colorful,2) };
            }
            return new List<RewardItem>();
        }

        void CheckState()
        {
            int starsCount = InitScript.GetStarCountByChapter(starRewardData.chapter, BigLevel.LEVEL_COUNT);
            // Uses the same tier order as SmallLevelPage.RefreshRewardsStars. An unreached
            // threshold shows the progress view with stars over the threshold, and a reached but
            // unclaimed gift shows the claim view with the close button hidden. For example, 70
            // stars with gifts 0 and 1 claimed selects giftIndex 2 and shows 70/120.
            if (starsCount < giftStarsCount1)
            {
                activeObj.SetActive(false);
                unactiveObj.SetActive(true);
                starRewardData.giftIndex = 0;
                star_text.text = starsCount.ToString() + "/" + giftStarsCount1.ToString();
            }
            else if (!InitScript.GetStarRewardHasGet(starRewardData.chapter, 0))
            {
                activeObj.SetActive(true);
                btn_close.gameObject.SetActive(false);
                unactiveObj.SetActive(false);
                starRewardData.giftIndex = 0;
                coins_text.text = StarsRewardsPage.giftRewards1.ToString();

            }
            else if (starsCount < giftStarsCount2)
            {
                activeObj.SetActive(false);
                unactiveObj.SetActive(true);
                starRewardData.giftIndex = 1;
                star_text.text = starsCount.ToString() + "/" + giftStarsCount2.ToString();
            }
            else if (!InitScript.GetStarRewardHasGet(starRewardData.chapter, 1))
            {
                starRewardData.giftIndex = 1;
                activeObj.SetActive(true);
                unactiveObj.SetActive(false);
                btn_close.gameObject.SetActive(false);
                coins_text.text = StarsRewardsPage.giftRewards2.ToString();

            }
            else if (starsCount < giftStarsCount3)
            {
                starRewardData.giftIndex = 2;
                activeObj.SetActive(false);
                unactiveObj.SetActive(true);
                star_text.text = starsCount.ToString() + "/" + giftStarsCount3.ToString();
            }
            else if (!InitScript.GetStarRewardHasGet(starRewardData.chapter, 2))
            {
                starRewardData.giftIndex = 2;
                activeObj.SetActive(true);
                unactiveObj.SetActive(false);
                btn_close.gameObject.SetActive(false);
                coins_text.text = StarsRewardsPage.giftRewards3.ToString();
            }
            else
            {
                // All three gifts are claimed: both views are hidden, and giftIndex keeps its
                // incoming value.
                activeObj.SetActive(false);
                unactiveObj.SetActive(false);
            }

        }
    }
}
