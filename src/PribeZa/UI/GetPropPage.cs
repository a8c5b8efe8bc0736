/*
 * Pop-up that shows a bought prop, a coin amount or a grid of reward items, depending on which
 * registered message arrives; each message turns on one of three roots and turns off the others.
 * ShowGetCoinsPage opens the page first, then sends ON_TASK_REWARD with the amount and a
 * COINS_CHANGE notice. Reward grids are built under a fresh items object for each message and
 * destroyed on Active and Hide. A click on the trigger object hides the page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PribeZa.UI;
using FruitGarden;
using UnityEngine.EventSystems;

namespace PribeZa.UI
{
    /// <summary>
    /// 获得道具、金币或奖励的页面
    /// </summary>
    public class GetPropPage : TTUIPage
    {

        private GameObject propRoot;
        private GameObject coinsRoot;
        private GameObject rewardRoot;

        private GameObject hammer, cross, colorful;

        /// <summary>
        /// Holds the current reward grid; it is recreated for each GET_REWARD_ITEM and destroyed on
        /// Active and Hide, so items from earlier showings do not pile up.
        /// </summary>
        private GameObject itemsRoot;
        private GameObject rewardItemPrefab;
        //金币文本
        private Text coins_text;

        private GameObject triggerObj;
        /// <summary>
        /// Message names OnMessage handles; they are registered with Controller in Awake.
        /// </summary>
        private string[] m_MessageList = new string[]
        {
            "PROP_BUY","ON_TASK_REWARD","GET_REWARD_ITEM"
        };

        public GetPropPage() : base(UIType.PopUp, UIMode.HideOther, UICollider.None)
        {

        }

        public static void ShowGetCoinsPage(int coins)
        {
            SDKData data = new SDKData();
            data.intValue = coins;
            TTUIPage.ShowPage<GetPropPage>();
            AppFacade.Instance.SendMessageCommand("ON_TASK_REWARD", data);
            AppFacade.Instance.SendMessageCommand("COINS_CHANGE", null);
        }

        public override void Awake(GameObject go)
        {
            Controller.Instance.RegisterViewCommand(this, m_MessageList);
            propRoot = transform.Find("PropRoot").gameObject;
            coinsRoot = transform.Find("CoinsRoot").gameObject;
            rewardRoot = transform.Find("RewardRoot").gameObject;

            // Only the reward root stays on until a message picks a view.
            propRoot.SetActive(false);
            coinsRoot.SetActive(false);

            hammer = transform.Find("PropRoot/hammer").gameObject;
            cross = transform.Find("PropRoot/cross").gameObject;
            colorful = transform.Find("PropRoot/colorful").gameObject;
            coins_text = coinsRoot.transform.Find("coins/Text").GetComponent<Text>();

            // Loaded once and cloned for each reward entry.
            rewardItemPrefab = Resources.Load<GameObject>("Prefabs/RewardItem");

            triggerObj = transform.Find("trigger").gameObject;
            // Click handling is added at runtime: a PointerClick entry on the trigger object calls
            // OnPointerClick.
            var trigger = triggerObj.AddComponent<EventTrigger>();
            var entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener(OnPointerClick);
            trigger.triggers.Add(entry);
        }



        public override void OnMessage(IMessage message)
        {
            switch (message.Name)
            {
                case "PROP_BUY":
                    // The body must be a PropType; each of the three known values shows exactly
                    // one of hammer, cross and colorful, and any other value leaves their earlier
                    // states as they were.
                    PropType proType = (PropType)message.Body;
                    propRoot.SetActive(true);
                    coinsRoot.SetActive(false);
                    rewardRoot.SetActive(false);
                    if (proType == PropType.HAMMER)
                    {
                        hammer.SetActive(true);
                        cross.SetActive(false);
                        colorful.SetActive(false);
                    }
                    else if (proType == PropType.CROSS)
                    {
                        hammer.SetActive(false);
                        cross.SetActive(true);
                        colorful.SetActive(false);
                    }
                    else if (proType == PropType.COLORFUL)
                    {
                        hammer.SetActive(false);
                        cross.SetActive(false);
                        colorful.SetActive(true);
                    }
                    break;
                case "ON_TASK_REWARD":
                    // The body must be SDKData, and its intValue is shown as the coin count.
                    var coinsData = (SDKData)message.Body;
                    rewardRoot.SetActive(false);
                    propRoot.SetActive(false);
                    coinsRoot.SetActive(true);
                    coins_text.text = coinsData.intValue.ToString();
                    break;
                case "GET_REWARD_ITEM":
                    var rewardItemList = (List<RewardItem>)message.Body;
                    // A null list returns before any root changes, so the previous view stays.
                    if (rewardItemList == null)
                    {
                        return;
                    }
                    rewardRoot.SetActive(true);
                    propRoot.SetActive(false);
                    coinsRoot.SetActive(false);
                    // Unity defers Destroy to the end of the frame, so for one frame the old grid
                    // can exist beside the new one.
                    if (itemsRoot != null)
                    {
                        Object.Destroy(itemsRoot);
                    }
                    itemsRoot = new GameObject("items");
                    itemsRoot.AddComponent<RectTransform>();
                    itemsRoot.transform.SetParent(rewardRoot.transform);
                    itemsRoot.transform.localScale = Vector3.one;
                    (itemsRoot.transform as RectTransform).anchoredPosition = Vector2.zero;
                    // The grid lays items left to right, three per row, in 130 by 150 cells; five
                    // items give a row of three and then a row of two.
                    var gridLayoutGroup = itemsRoot.AddComponent<GridLayoutGroup>();
                    gridLayoutGroup.cellSize = new Vector2(130, 150);
                    gridLayoutGroup.startCorner = GridLayoutGroup.Corner.UpperLeft;
                    gridLayoutGroup.startAxis = GridLayoutGroup.Axis.Horizontal;
                    gridLayoutGroup.childAlignment = TextAnchor.MiddleCenter;
                    gridLayoutGroup.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
                    gridLayoutGroup.constraintCount = 3;

                    for (int i = 0; i < rewardItemList.Count; i++)
                    {
                        var rewardItem = Object.Instantiate<GameObject>(rewardItemPrefab, itemsRoot.transform);
                        rewardItem.transform.localScale = Vector3.one;
                        var path = Settings.GetImagePathByType(rewardItemList[i].type);
                        var image = rewardItem.transform.Find("Icon").GetComponent<Image>();
                        image.overrideSprite = Resources.Load<Sprite>(path);
                        // Coin icons keep their sprite's native size, while every other reward
                        // type is forced to 100 by 100.
                        if (rewardItemList[i].type == RewardType.Coin)
                        {
                            image.SetNativeSize();
                        }else
                        {
                            image.rectTransform.sizeDelta = new Vector2(100, 100);
                        }
                        var text = rewardItem.transform.Find("num/Text").GetComponent<Text>();
                        text.text = rewardItemList[i].count.ToString();
                    }
                    break;
            }
        }
        public override void Active()
        {
            base.Active();
            // Clears any grid left over from a previous showing.
            if(itemsRoot!=null)
            Object.Destroy(itemsRoot);
        }
        public override void Hide()
        {
            base.Hide();
            if(itemsRoot!=null)
            Object.Destroy(itemsRoot);
        }


        /// <summary>
        /// EventTrigger callback; any click on the trigger closes the page.
        /// </summary>
        public void OnPointerClick(BaseEventData data)
        {
            this.Hide();
        }

    }

}
