/*
 * Runs the gift popup shown before a level starts. When a READY_START_GAME message arrives with a
 * level number, the page loads that level's JSON, shows the level number and one icon per collect
 * target, and decides whether to offer the gift-video button. Watching the video, or clicking in
 * the editor, ends in GetGift, which picks a random gift, shows its icon and stores it in
 * LevelManager.GiftData. Closing shrinks the frame and then either starts the level or returns to
 * SmallLevelPage, depending on willPlayGame. Active resets the per-showing state each time the
 * page opens.
 */
using System.Collections.Generic;
using DG.Tweening;
using FruitGarden;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PribeZa.UI
{
    public class GiftPage : GamePage
    {
        private Button button_get;
        private Button button_close;
        private Button button_play;
        private Text level_text;

        private GameObject giftEffect;

        private SDKManager m_SDKMgr;

        private Spine.Unity.SkeletonGraphic giftSpine;

        private RectTransform frame;
        private Transform prop;
        private Vector2 originPoint;
        private Vector2 targetPoint;

        private GameObject targetObjPrefab;
        private Transform targetRoot;

        private LevelInfo levelInfo;

        /// <summary>
        /// Set by the play button and read when the close animation ends, to choose between
        /// starting the level and going back to SmallLevelPage; Active clears it on every showing.
        /// </summary>
        public bool willPlayGame = false;

        /// <summary>
        /// Levels whose number appears here never get the gift button, whatever the video state.
        /// </summary>
        private List<int> ingoreGiftLevel = new List<int>
        {
            9, 14, 11
        };
        public GiftPage()
            : base(UIType.Normal, UIMode.HideOther, UICollider.None)
        { }

        public override void Awake(GameObject go)
        {
            frame = transform.Find("Frame") as RectTransform;
            button_get = transform.Find("Frame/buttons/Button-Get").GetComponent<Button>();
            button_close = transform.Find("Frame/Button-Close").GetComponent<Button>();
            button_play = transform.Find("Frame/buttons/Button-Play").GetComponent<Button>();
            level_text = transform.Find("Frame/tittle/Level/LevelText").GetComponent<Text>();
            prop = transform.Find("Frame/Frame2/Prop");
            giftEffect = transform.Find("Frame/effect_lihe").gameObject;
            giftEffect.SetActive(false);
            button_get.onClick.AddListener(OnGetClick);
            button_close.onClick.AddListener(OnCloseClick);
            button_play.onClick.AddListener(OnPlayClick);

            originPoint = frame.anchoredPosition;
            targetPoint = new Vector2(originPoint.x, 800);

            // The target entry is a hidden template; SetTarget clones it under targetRoot once for
            // each collect target.
            targetObjPrefab = transform.Find("Frame/Frame2/target").gameObject;
            targetObjPrefab.SetActive(false);
            targetRoot = transform.Find("Frame/Frame2/targetRoot");


            m_SDKMgr = AppFacade.Instance.GetManager<SDKManager>("SDKManager");
            // Subscribes the page to the names in m_MessageList, so OnMessage receives only those
            // three.
            Controller.Instance.RegisterViewCommand(this, m_MessageList);
        }

        string[] m_MessageList = new string[]
         {
            "READY_START_GAME",
            "InterstitialGiftResp",
            "ON_WATCH_GIFT_VIDEO"
         };
        public override void OnMessage(IMessage message)
        {
            switch (message.Name)
            {
                case "READY_START_GAME":
                    // The body is the level number, and the level file is loaded from Resources at
                    // Levels/<number>.
                    int level = (int)message.Body;
                    TextAsset ta = Resources.Load<TextAsset>("Levels/" + level);
                    LevelData data = Newtonsoft.Json.JsonConvert.DeserializeObject<LevelData>(ta.text);
                    // Level numbers map to a 1-based slot inside a chapter, and chapters are
                    // 0-based: level LEVEL_COUNT gets index LEVEL_COUNT in chapter 0 rather than
                    // index 0, and level LEVEL_COUNT+1 gets index 1 in chapter 1.
                    int index = data.level % BigLevel.LEVEL_COUNT;
                    if (index == 0)
                    {
                        index = BigLevel.LEVEL_COUNT;
                    }
                    int chapter = (data.level - 1) / BigLevel.LEVEL_COUNT;
                    levelInfo = new LevelInfo(data, index, chapter);
                    level_text.text = levelInfo.data.level.ToString();
                    // Icons are added, not replaced; Hide destroys them so the next level starts
                    // with an empty targetRoot.
                    SetTarget();
                    // Must run after levelInfo is assigned above, because CanShowButtonGet reads
                    // levelInfo.data.
                    button_get.gameObject.SetActive(CanShowButtonGet());
                    break;
                case "InterstitialGiftResp":
                    SDKData sdkData = (SDKData)message.Body;
                    break;
                case "ON_WATCH_GIFT_VIDEO":
                    GetGift();
                    break;
            }
        }
        public override void Active()
        {
            button_play.gameObject.SetActive(true);
            button_get.interactable = true;
            targetRoot.gameObject.SetActive(true);
            prop.gameObject.SetActive(false);
            giftEffect.SetActive(false);
            // Clears any gift from an earlier showing, so only a gift earned during this showing
            // reaches the level.
            LevelManager.Instance.GiftData = null;
            willPlayGame = false;
            base.Active();
            GlobalDelegate.OnPageShow(this);
        }
        private void SetTarget()
        {
            // Returns without adding icons if no level has been loaded yet.
            if (levelInfo == null || levelInfo.data == null) return;
            List<CollectData> targets = levelInfo.data.targetList;
            for (int i = 0; i < targets.Count; i++)
            {
                CollectData target = targets[i];
                GameObject obj = Instantiate(targetObjPrefab);
                obj.transform.SetParent(targetRoot);
                obj.transform.localScale = Vector3.one;
                Image image = obj.GetComponent<Image>();
                // Each icon uses the sprite for the target item's id and colour, and its Text
                // child shows how many are needed.
                image.overrideSprite = ItemFactory.Instance.GetItemSprite(target.itemData.id, target.itemData.color);
                Text text = obj.transform.Find("Text").GetComponent<Text>();
                text.text = target.count.ToString();
                obj.SetActive(true);
            }
        }
        public bool CanShowButtonGet()
        {
            // All three must hold: a gift video is available (always treated as available in the
            // editor), the level has no guide data, and its number is not in ingoreGiftLevel.
            return (ADState.hasVideo("gift") || Application.isEditor) && levelInfo.data.guideDataList == null && !ingoreGiftLevel.Contains(levelInfo.data.level);
        }
        private void OnGetClick()
        {
            // Without an available video, the click only plays the button sound.
            if (ADState.hasVideo("gift") || Application.isEditor)
            {
                ADState.ShowVideo("gift");
                // The button is disabled and hidden at once, so a second click cannot request the
                // video again.
                button_get.interactable = false;
                button_get.gameObject.SetActive(false);
                if (Application.isEditor)
                {
                    // The editor has no video to wait for, so it posts the completion message
                    // itself; on a device the page waits for ON_WATCH_GIFT_VIDEO to reach
                    // OnMessage.
                    AppFacade.Instance.SendMessageCommand("ON_WATCH_GIFT_VIDEO", null);
                }

            }
            GlobalDelegate.OnButtonClick();
        }
        private void OnGiftClick()
        {
            OnGetClick();
        }
        private void GetGift()
        {
            // Swaps the target list for the gift display and shows the gift effect.
            button_play.gameObject.SetActive(true);
            button_get.gameObject.SetActive(false);
            prop.gameObject.SetActive(true);
            targetRoot.gameObject.SetActive(false);
            giftEffect.SetActive(true);
            int giftType = 0;
            // Random.Range on ints excludes 100, so 0 to 99 gives 35% type 1, 35% type 2, 20% type
            // 7 and 10% type 8; for example, 72 falls in the third band and gives type 7.
            int giftPercent = Random.Range(0, 100);
            if (giftPercent < 35)
            {
                giftType = 1;
            }
            else if (giftPercent < 70)
            {
                giftType = 2;
            }
            else if (giftPercent < 90)
            {
                giftType = 7;
            }
            else
            {
                giftType = 8;
            }
            int giftColor = 0;

            // Types 1 and 2 both show the stripe icon; exactly one of the three prop children
            // stays active.
            if (giftType == 1 || giftType == 2)
            {
                prop.Find("stripe").gameObject.SetActive(true);
                prop.Find("bomb").gameObject.SetActive(false);
                prop.Find("colorful").gameObject.SetActive(false);
            }
            else if (giftType == 7)
            {
                prop.Find("stripe").gameObject.SetActive(false);
                prop.Find("bomb").gameObject.SetActive(true);
                prop.Find("colorful").gameObject.SetActive(false);
            }
            else if (giftType == 8)
            {
                prop.Find("stripe").gameObject.SetActive(false);
                prop.Find("bomb").gameObject.SetActive(false);
                prop.Find("colorful").gameObject.SetActive(true);
            }

            // The gift always has colour 0; storing it on LevelManager is how it reaches the next
            // game.
            BaseItemData data = new BaseItemData(giftType, giftColor, 1);
            LevelManager.Instance.GiftData = data;
        }
        private void OnPlayClick()
        {
            willPlayGame = true;
            OnCloseClick();
        }
        public override void Hide()
        {
            base.Hide();
            // Destroy takes effect at the end of the frame, so childCount stays the same during
            // the loop and every target icon is removed.
            for (int i = 0; i < targetRoot.childCount; i++)
            {
                Destroy(targetRoot.GetChild(i).gameObject);
            }
        }
        private void OnCloseClick()
        {

            GlobalDelegate.OnPageHide(this);
            GlobalDelegate.OnButtonClick();

            // The page result is applied only after the 0.2-second shrink finishes; willPlayGame
            // decides whether LevelManager starts levelInfo's level.
            frame.DOScale(0f, 0.2f).OnComplete(() =>
            {
                if (willPlayGame)
                {
                    TTUIPage.ClosePage<SmallLevelPage>();
                    LevelManager.Instance.StartGame(levelInfo.data);
                    TTUIPage.ShowPage<GamePlayPage>();
                }
                else
                {
                    TTUIPage.ShowPage<SmallLevelPage>();
                }
                Hide();
                // Restores full scale after hiding, so the next showing does not open at scale 0.
                frame.localScale = Vector3.one;
            });
        }
    }
}
