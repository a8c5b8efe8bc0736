/*
 * Runs the in-level HUD: a score board with level number, remaining moves, score bar, three stars
 * and up to four collect targets, plus a banner with hammer, cross and colorful prop buttons.
 * Awake resolves every child by path, registers the page for the seven names in m_MessageList and
 * calls ReSetPage, and Active resets again and slides the board and banner into place. OnMessage
 * drives the HUD during play: destroyed target items fly to their slot as pooled icons, score
 * changes refill the bar and launch star effects, and prop messages refresh counts or lift the
 * chosen button above a mask. Each target has two counters, LevelManager's gameData.targetCount
 * and this page's targetCount, and the text follows the second, which drops only when a flying
 * icon lands.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using FruitGarden;
using LuaFramework;
using UnityEngine;
using UnityEngine.UI;
using PribeZa.UI;

namespace PribeZa.UI
{
    /// <summary>
    /// 游戏过程中
    /// </summary>
    public class GamePlayPage : TTUIPage
    {
        #region Cache
        /// <summary>
        /// Prefab loaded in Awake that backs the "CollectUIItem" pool used for flying collect
        /// icons.
        /// </summary>
        private GameObject collectTarget;
        private RectTransform canvasRect;

        private RectTransform collectRoot;
        /// <summary>
        /// Parallel per-slot arrays of size four; Awake fills one entry per child of the Collect
        /// node, so that node must have at most four children.
        /// </summary>
        private RectTransform[] m_TargetTrans = new RectTransform[4];
        private Animation[] m_TargetAnim = new Animation[4];
        private Text[] m_TargetText = new Text[4];
        private Image[] m_TargetRight = new Image[4];
        private Text m_MoveText;
        private Text m_ScoreText;
        private Image m_ScoreBar;
        /// <summary>
        /// Upper limit for the score bar's fill amount; UPDATE_SCORE clamps to it.
        /// </summary>
        private float Max_Value = 1.0f;
        private GameObject[] m_StarsObjs = new GameObject[3];
        /// <summary>
        /// Counts shown in the target texts, loaded from the level in ReSetPage and lowered in the
        /// icon arrival callback, not when the item is destroyed.
        /// </summary>
        private int[] targetCount = new int[4];
        private float targetImageScale = 1.0f;
        /// <summary>
        /// Move text colour as it was at the last ReSetPage.
        /// </summary>
        private Color oriMoveColor = default(Color);

        /// <summary>
        /// Banner target positions: the has-ads one is the scene layout's own, the no-ads one keeps
        /// x and sets y to 40.
        /// </summary>
        private Vector2 banner_no_ads_pos;
        private Vector2 banner_has_ads_pos;
        private Button btn_pause;
        private Button btn_hammer;
        private Button btn_cross;
        private Button btn_colorful;
        private GameObject bubblePrefab;

        private Transform Root;
        private TimerManager timerMgr;
        private ObjectPoolManager objPoolMgr;
        private TimerEvent timeEvent;
        private Text LevelNum;
        private GameObject hammer_add;
        private GameObject cross_add;
        private GameObject colorful_add;
        private GameObject hammer_lock;
        private GameObject cross_lock;
        private GameObject colorful_lock;
        private GameObject[] rects_mask;
        private GameObject bannerMask;
        private GameObject boardMask;
        private GameObject maskPanel;
        private Transform hammerRoot;
        private Transform crossRoot;
        private Transform colorfulRoot;
        private Transform bubblesRoot;

        /// <summary>
        /// Names passed to RegisterViewCommand in Awake; each has a matching case in OnMessage.
        /// </summary>
        private readonly string[] m_MessageList = new string[]
        {
            "ItemDestroy",
            "UPDATE_SCORE",
            "UPDATE_MOVES",
            "PropCountChange",
            "PROP_USING_STATE_CHANGE",
            "ON_BACK_PRESS",
            "GUIDE_STATE_CHANGED"
        };
        private RectTransform scoreBoard;
        private RectTransform banner;
        private Text hammer_text;
        private Text cross_text;
        private Text colorful_text;
        /// <summary>
        /// One flag per star so CheckStarEffect plays its animation once until ReSetPage clears it.
        /// </summary>
        private bool[] starsDone;
        /// <summary>
        /// Stars that fly to their slot; effect_stars are the separate objects switched on when
        /// that flight ends.
        /// </summary>
        private RectTransform[] effectStars;
        /// <summary>
        /// Resting positions that Active tweens the board and banner back to.
        /// </summary>
        private Vector2 scoreOriginal;
        private Vector2 bannerOriginal;
        private GameObject[] effect_stars;
        private SoundManager soundMgr;
        /// <summary>
        /// True while a prop is selected; set only through SetUsingProp here, it blocks the pause
        /// button and makes a prop button click cancel instead of select.
        /// </summary>
        public bool usingProp=false;
        private Dictionary<int, List<BezierMove>> collectMap;
        #endregion

        /// <summary>
        /// All setup waits for Awake; the constructor only passes fixed settings to the base page.
        /// </summary>
        public GamePlayPage() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
        {

        }

        /// <summary>
        /// Every lookup is a fixed hierarchy path, so a renamed child makes Find or GetComponent
        /// yield null and the later use throws. ReSetPage runs last because it needs all these
        /// references.
        /// </summary>
        public override void Awake(GameObject go)
        {
            Controller.Instance.RegisterViewCommand(this,m_MessageList);

            scoreBoard=transform.Find("ScoreBoard") as RectTransform;
            banner=transform.Find("Banner") as RectTransform;

            // Read before Active moves the banner, so this is the layout position from the scene.
            banner_has_ads_pos = banner.anchoredPosition;
            banner_no_ads_pos = new Vector2(banner.anchoredPosition.x, 40);

            scoreOriginal = scoreBoard.anchoredPosition;
            // Chosen once here, so a later change in remove-ads state is not reflected in where
            // Active slides the banner.
            if (InitScript.GetRemoveAds())
            {
                bannerOriginal = banner_no_ads_pos;
            }
            else
            {
                bannerOriginal = banner_has_ads_pos;
            }
            LevelNum=transform.Find("ScoreBoard/Level/LevelNum").GetComponent<Text>();


            collectMap = new Dictionary<int, List<BezierMove>>();

            timerMgr = AppFacade.Instance.GetManager<TimerManager>("TimeManager");
            collectTarget = Resources.Load<GameObject>("Prefabs/CollectTarget");
            objPoolMgr = AppFacade.Instance.GetManager<ObjectPoolManager>("ObjectPoolManager");

            // Pool is created on each Awake; OnMessage gets from it and the arrival callback
            // releases back to it.
            objPoolMgr.CreatePool("CollectUIItem", 10, 81, collectTarget);

            Root = transform.Find("Root").transform;
            canvasRect = TTUIRoot.Instance.Canvas.transform as RectTransform;

            btn_pause=transform.Find("ScoreBoard/Pause/Button-Pause").GetComponent<Button>();
            btn_pause.onClick.AddListener(OnPuaseClick);

            btn_hammer=transform.Find("Banner/hammer/Button-hammer").GetComponent<Button>();
            btn_cross=transform.Find("Banner/cross/Button-cross").GetComponent<Button>();
            btn_colorful=transform.Find("Banner/colorful/Button-colorful").GetComponent<Button>();
            btn_hammer.onClick.AddListener(OnHammerClick);
            btn_colorful.onClick.AddListener(OnColorClick);
            btn_cross.onClick.AddListener(OnCrossClick);

            soundMgr = AppFacade.Instance.GetManager<SoundManager>("SoundManager");

            collectRoot = transform.Find("ScoreBoard/Collect/Collect") as RectTransform;

            // Slot i takes child i, with its pulse Animation, count Text and "Right" check image.
            for (int i = 0; i < collectRoot.childCount; i++)
            {
                m_TargetTrans[i] = collectRoot.GetChild(i) as RectTransform;
                m_TargetAnim[i] = m_TargetTrans[i].GetComponent<Animation>();
                m_TargetText[i] = m_TargetTrans[i].Find("Text").GetComponent<Text>();
                m_TargetRight[i] = m_TargetTrans[i].Find("Right").GetComponent<Image>();
            }
            m_MoveText = transform.Find("ScoreBoard/Move/MoveText").GetComponent<Text>();
            m_ScoreText = transform.Find("ScoreBoard/Score/ScoreText").GetComponent<Text>();
            m_ScoreBar = transform.Find("ScoreBoard/Slider/SliderBar/slider/FillArea").GetComponent<Image>();
            hammer_add = btn_hammer.gameObject.transform.Find("add").gameObject;
            cross_add = btn_cross.gameObject.transform.Find("add").gameObject;
            colorful_add = btn_colorful.gameObject.transform.Find("add").gameObject;

            hammer_text = btn_hammer.gameObject.transform.Find("num/Text").GetComponent<Text>();
            cross_text = btn_cross.gameObject.transform.Find("num/Text").GetComponent<Text>();
            colorful_text = btn_colorful.gameObject.transform.Find("num/Text").GetComponent<Text>();
            
            hammer_lock = btn_hammer.gameObject.transform.Find("lock").gameObject;
            cross_lock =  btn_cross.gameObject.transform.Find("lock").gameObject;
            colorful_lock=btn_colorful.gameObject.transform.Find("lock").gameObject;

            maskPanel=transform.Find("MaskPanel").gameObject;
            hammerRoot=transform.Find("Banner/hammer");
            crossRoot=transform.Find("Banner/cross");
            colorfulRoot=transform.Find("Banner/colorful");
            bannerMask=transform.Find("Banner/BannerMask").gameObject;
            boardMask=transform.Find("ScoreBoard/BoardMask").gameObject;

            // Masks over the three prop slots; ReSetPage switches all of them off.
            rects_mask=new GameObject[3];
            rects_mask[0]=banner.Find("hammer/rect_mask").gameObject;
            rects_mask[1]=banner.Find("cross/rect_mask").gameObject;
            rects_mask[2]=banner.Find("colorful/rect_mask").gameObject;

            LevelData data = LevelManager.Instance.data;

            effect_stars=new GameObject[3];
            effectStars = new RectTransform[3];
            starsDone = new bool[3];
            // Paths are built from i + 1, so i = 0 reads "star1/show", "star1/effect_star" and
            // "star1/effectStar".
            for (int i = 0; i < m_StarsObjs.Length; i++)
            {
                m_StarsObjs[i] = transform.Find("ScoreBoard/Slider/SliderBar/Stars/star" + (i + 1) + "/show").gameObject;
                effect_stars[i] = transform.Find("ScoreBoard/Slider/SliderBar/Stars/star" + (i + 1) + "/effect_star").gameObject;
                effectStars[i] = transform.Find("ScoreBoard/Slider/SliderBar/Stars/star" + (i + 1) + "/effectStar") as RectTransform;
            }

            ReSetPage();
        }
        /// <summary>
        /// Spawns 20 bubble instances under Banner/Bubbles at random offsets; x spans twice the
        /// mask width each way and y one height each way, so a 100x50 mask gives x in [-200, 200]
        /// and y in [-50, 50].
        /// </summary>
        private void initBubbles()
        {
            bubblePrefab = Resources.Load<GameObject>("Prefabs/bubble");
            RectTransform mask=transform.Find("Banner/Bubbles") as RectTransform;
            int count = 20;
            float range_x = mask.sizeDelta.x*2;
            float range_y = mask.sizeDelta.y;
            for (int i = 0; i < count; i++)
            {
                GameObject obj = GameObject.Instantiate(bubblePrefab);
                RectTransform rect = obj.transform as RectTransform;
                // localScale is reset after SetParent so the instance keeps unit size under the
                // mask.
                rect.SetParent(mask);
                rect.localScale = Vector3.one;
                float x = UnityEngine.Random.Range(-range_x, range_x);
                float y = UnityEngine.Random.Range(-range_y, range_y);
                
                rect.anchoredPosition=new Vector2(x,y);
            }
        }

        /// <summary>
        /// For each prop, a count of zero or less shows the "add" badge and hides the number,
        /// otherwise the number is shown with the count. Runs from ReSetPage and on
        /// PropCountChange.
        /// </summary>
        private void ResetProp()
        {
            int count=PropManager.Instance.GetPropCount(FruitGarden.PropType.HAMMER);
             if(count<=0)
                {
                    hammer_add.SetActive(true);
                    this.hammer_text.gameObject.SetActive(false);
                }
                else
                {
                    this.hammer_text.gameObject.SetActive(true);
                    hammer_add.SetActive(false);
                    this.hammer_text.text=count.ToString();
                }
            count=PropManager.Instance.GetPropCount(FruitGarden.PropType.CROSS);
                if(count<=0)
                {
                    this.cross_text.gameObject.SetActive(false);
                    cross_add.SetActive(true);
                }
                else
                {
                    this.cross_text.gameObject.SetActive(true);
                    cross_add.SetActive(false);
                    this.cross_text.text=count.ToString();
                }
            count=PropManager.Instance.GetPropCount(FruitGarden.PropType.COLORFUL);
                if(count<=0)
                {
                    this.colorful_text.gameObject.SetActive(false);
                    colorful_add.SetActive(true);
                }
                else
                {
                    this.colorful_text.gameObject.SetActive(true);
                    colorful_add.SetActive(false);
                    this.colorful_text.text=count.ToString();
                }
        }
        /// <summary>
        /// Dispatches on message name only; names outside the registered list fall through with no
        /// effect.
        /// </summary>
        public override void OnMessage(IMessage message)
        {
            string name = message.Name;
            switch (name)
            {
                // CheckTarget gives the target slot for the item's data, or -1 when the item is
                // not a target of this level.
                case "ItemDestroy":
                    Item item = message.Body as Item;
                    int target_id = LevelManager.Instance.CheckTarget(item.baseData);
                    if (target_id != -1)
                    {
                        GameData gameData = LevelManager.Instance.gameData;
                        // Once the level's count has reached zero, more matching items show the
                        // check mark and send no icon, and the count is held at zero.
                        if (gameData.targetCount[target_id] <= 0)
                        {
                            m_TargetRight[target_id].gameObject.SetActive(true);
                            m_TargetText[target_id].gameObject.SetActive(false);
                            gameData.targetCount[target_id] = 0;
                            return;
                        }
                        // The level count drops at once, so later destroys in the same cascade see
                        // the new value; the displayed count waits for the icon to arrive.
                        gameData.targetCount[target_id]--;

                        // World position goes to screen space through the main camera, then into
                        // the slot's local space through the UI camera, so the icon starts over
                        // the destroyed item.
                        Vector3 from = (Vector2)Camera.main.WorldToScreenPoint(item.transform.position);
                        Vector2 collectPoint = Vector3.zero;
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_TargetTrans[target_id],
                                from,
                                TTUIRoot.Instance.uiCamera,
                                out collectPoint);

                        GameObject itemInCollect = objPoolMgr.Get("CollectUIItem");
                        // Parenting to the slot puts the start point and the slot's "image"
                        // position in the same local space; last sibling draws the icon above the
                        // slot art.
                        itemInCollect.transform.SetParent(m_TargetTrans[target_id]);
                        RectTransform itemRect = itemInCollect.transform as RectTransform;

                        itemInCollect.GetComponent<Image>().sprite = item.GetCurrentSprite();

                        itemRect.anchoredPosition = collectPoint;

                        itemInCollect.transform.localScale = Vector3.one;
                        itemInCollect.transform.SetAsLastSibling();

                        itemRect.sizeDelta = new Vector2(58, 58);
                        
                        // Pooled objects keep their BezierMove from an earlier use, so one is
                        // added only the first time.
                        BezierMove bezierMove = itemInCollect.GetComponent<BezierMove>();
                        if (bezierMove == null)
                        {
                            bezierMove = itemInCollect.AddComponent<BezierMove>();
                        }
                        // The 0.3 s scale to 0.8 starts right away, while the move waits
                        // item.delayCollectTime before its own 0.3 s.
                        float dur = 0.3f;
                        itemInCollect.transform.localScale = Vector3.one;

                        itemInCollect.transform.DOScale(new Vector3(0.8f, 0.8f, 0.8f), dur).SetEase(Ease.Linear);
                        bezierMove.delay = item.delayCollectTime;
                        bezierMove.Set(itemRect.anchoredPosition,(m_TargetTrans[target_id].Find("image").transform as RectTransform).anchoredPosition,
                            dur,
                            target_id,
                            delegate
                            {
                                // Arrival callback: lowers the shown count, clamps at zero with
                                // the check mark, restarts the slot pulse, plays the collect sound
                                // and returns the icon to the pool.
                                targetCount[target_id]--;
                                if (targetCount[target_id] <= 0)
                                {
                                    m_TargetRight[target_id].gameObject.SetActive(true);
                                    m_TargetText[target_id].gameObject.SetActive(false);
                                    targetCount[target_id] = 0;
                                }
                                // Stop then Play restarts the pulse from the start when icons land
                                // in quick succession.
                                if (m_TargetAnim[target_id].isPlaying)
                                {
                                    m_TargetAnim[target_id].Stop();
                                    m_TargetAnim[target_id].Play();
                                }
                                else
                                {
                                    m_TargetAnim[target_id].Play();
                                }
                                soundMgr.Play("Sounds/sound_target_collect", Vector3.zero, 0.3f);
                                m_TargetText[target_id].text = targetCount[target_id].ToString();
                                objPoolMgr.Release("CollectUIItem", itemInCollect);
                            });
                        bezierMove.ReStart();
                        
                    }
                    break;
                // Fill is score divided by the next unreached threshold, times that band's share.
                // With star1 = 1000, star2 = 2000, star3 = 3000: 500 gives 0.5 × 1/3 ≈ 0.167, 1500
                // gives 0.75 × 2/3 = 0.5, 2500 gives ≈ 0.833, and 3600 gives 1.2, clamped to
                // Max_Value.
                case "UPDATE_SCORE":

                    GameData data = LevelManager.Instance.gameData;
                    LevelData info = LevelManager.Instance.data;
                    m_ScoreText.text = data.totalScore.ToString();
                    float tempValue1 = 0;
                    float tempValue2 = 0;
                    if (data.totalScore < info.star1)
                    {
                        tempValue2 = (float)data.totalScore / ((float)info.star1);
                        tempValue1 = 1F / 3F;
                    }
                    else if (data.totalScore < info.star2)
                    {
                        tempValue2 = (float)data.totalScore / ((float)info.star2);
                        tempValue1 = 2F / 3F;
                    }
                    else
                    {
                        tempValue2 = (float)data.totalScore / ((float)info.star3);
                        tempValue1 = 1;
                    }
                    float fillAmount = Max_Value * tempValue2 * tempValue1;
                    if (fillAmount > Max_Value)
                    {
                        fillAmount = Max_Value;
                    }
                    // Tweens to the new fill over 0.5 s instead of setting it directly.
                    m_ScoreBar.DOFillAmount(fillAmount,0.5f);
                    // Thresholds are checked separately, so one jump past several thresholds
                    // starts each star's effect; repeats are skipped by starsDone.
                    if (data.totalScore >= info.star1)
                    {
                        CheckStarEffect(0);
                    }
                    if(data.totalScore >= info.star2)
                    {
                        CheckStarEffect(1);
                    }
                    if(data.totalScore >= info.star3)
                    {
                        CheckStarEffect(2);
                    }
                    break;
                case "UPDATE_MOVES":
                    // Body is expected to be the GameData whose remainStep is shown; the scale
                    // reset clears any leftover tween scale on the text.
                    GameData mData = message.Body as GameData;
                    Sequence seq = DOTween.Sequence();
                    m_MoveText.transform.localScale = Vector3.one;
                    m_MoveText.text = mData.remainStep.ToString();
                    break;
                case "PropCountChange":
                    ResetProp();
                    break;
                case "PROP_USING_STATE_CHANGE":
                    // Body is an unboxed PropType; NONE clears the selection.
                    PropType type = (PropType)message.Body;
                    SetUsingProp(type);
                    break;
                case "ON_BACK_PRESS":
                    // Back opens the pause page only while this page is active and the level is
                    // not already paused; OnPuaseClick then applies its own checks.
                    if (gameObject.activeSelf)
                    {
                        if (!LevelManager.Instance.IsPause())
                        {
                            OnPuaseClick();
                        }
                    }
                    break;
                case "GUIDE_STATE_CHANGED":
                    // Body is a bool that shows or hides both guide masks together.
                    bool flag=(bool)message.Body;
                    bannerMask.SetActive(flag);
                    boardMask.SetActive(flag);
                    break;
            }
        }
        /// <summary>
        /// Plays star i's reveal once: the flying star starts at (i × -75, -300), e.g. (-150, -300)
        /// for i = 2, grows from zero to 0.9 over 0.6 s, then moves to its slot while rescaling
        /// over 0.45 s. On completion the star and its effect show, the flying copy hides and the
        /// star sound plays.
        /// </summary>
        private void CheckStarEffect(int i)
        {
            if (!starsDone[i])
            {
                starsDone[i] = true;
                effectStars[i].gameObject.SetActive(true);
                effectStars[i].transform.localScale = Vector3.zero;
                effectStars[i].anchoredPosition = new Vector2(i * -75, -300);
                Sequence seq = DOTween.Sequence();
                seq.Append(effectStars[i].transform.DOScale(Vector3.one * 0.9f, 0.6f));
                seq.Append(effectStars[i].DOAnchorPos(Vector2.zero, 0.45f));
                seq.Join(effectStars[i].transform.DOScale(new Vector2(TWEEN_SPEED,TWEEN_SPEED),0.45f));
                seq.OnComplete(
                    delegate 
                    {
                        m_StarsObjs[i].SetActive(true);
                        effect_stars[i].SetActive(true);
                        effectStars[i].gameObject.SetActive(false);
                        soundMgr.Play("Sounds/sound_starshow",Vector3.zero,1);

                    });
                seq.Play();
            }
        }
        /// <summary>
        /// Brings the HUD back to the current level's starting state from LevelManager's data;
        /// called from Awake and each Active.
        /// </summary>
        private void ReSetPage()
        {

            LevelData data = LevelManager.Instance.data;
            GameData gameData = LevelManager.Instance.gameData;

            ResetProp();

            m_ScoreBar.fillAmount = 0.0f;
            m_ScoreText.text = "0";
            boardMask.SetActive(false);
            bannerMask.SetActive(false);
            for (int i = 0; i < rects_mask.Length; i++)
            {
                rects_mask[i].SetActive(false);
            }
            int level = FruitGarden.LevelManager.Instance.data.level;
            int l = level % 48;
            if (l == 0)
            {
                l = 48;
            }
            int id = (level-1)/ 48 + 1;
            // The level number is shown as stored, with no wrap.
            LevelNum.text = level.ToString();
            
            m_MoveText.text = data.moves.ToString();
            oriMoveColor = m_MoveText.color;
            for (int i = 0; i < m_StarsObjs.Length; i++)
            {
                m_StarsObjs[i].gameObject.SetActive(false);
                effect_stars[i].SetActive(false);
                effectStars[i].gameObject.SetActive(false);
                starsDone[i] = false;
            }
            
            Image image = null;
            Image anim = null;
            // Indexes slots by target index, so a level can have at most four targets. Items with
            // id 0 use a sprite for their colour, others the colour-0 sprite, and ids 9, 6 and 3
            // are forced to 108x108 after native sizing.
            for (int i = 0; i < data.targetList.Count; i++)
            {
                CollectData temp = data.targetList[i];
                image = m_TargetTrans[i].Find("image").GetComponent<Image>();
                anim = m_TargetTrans[i].Find("anim").GetComponent<Image>();
                if(temp.itemData.id==0)
                {
                    image.sprite = ItemFactory.Instance.GetItemSprite(temp.itemData.id, temp.itemData.color);
                    anim.sprite=image.sprite;
                    image.SetNativeSize();
                }
                else
                {
                    image.sprite = ItemFactory.Instance.GetItemSprite(temp.itemData.id, 0);
                    anim.sprite=image.sprite;
                    image.SetNativeSize();
                    if(temp.itemData.id==9 || temp.itemData.id==6 || temp.itemData.id==3)
                    {
                        image.rectTransform.sizeDelta = new Vector2(108, 108);
                    }
                }
            }
            // Walks all four slots so slots beyond the target list are hidden and every slot's
            // text and check mark are reset.
            for (int i = 0; i < m_TargetTrans.Length; i++)
            {
                if (data.targetList.Count > i)
                {
                    CollectData temp = data.targetList[i];
                    m_TargetText[i].text = temp.count.ToString();
                    m_TargetTrans[i].gameObject.SetActive(true);
                    targetCount[i] = temp.count;
                }
                else
                {
                    m_TargetTrans[i].gameObject.SetActive(false);
                }
                m_TargetText[i].gameObject.SetActive(true);
                m_TargetRight[i].gameObject.SetActive(false);
            }
            
            // Clears any prop selection, returning all three buttons to the banner and hiding the
            // mask.
            SetUsingProp(PropType.NONE);
        }

        /// <summary>
        /// Content resets before the base page shows; then the board is placed at y = 150 and the
        /// banner at y = 70 and both tween to their rest positions over 0.7 s.
        /// </summary>
        public override void Active()
        {
            ReSetPage();
            base.Active();

            scoreBoard.anchoredPosition = new Vector2(scoreBoard.anchoredPosition.x,150);
            banner.anchoredPosition = new Vector2(banner.anchoredPosition.x, 70);
            
            scoreBoard.DOAnchorPos(scoreOriginal,0.7f);
            banner.DOAnchorPos(bannerOriginal, 0.7f);
        }

        /// <summary>
        /// All three buttons first go back under their banner roots, then the selected one moves
        /// under the page as last sibling so it draws above MaskPanel. Switching from one prop to
        /// another therefore returns the earlier button before lifting the new one.
        /// </summary>
        private void SetUsingProp(PropType type)
        {
            bool flag = true;
            if(type==PropType.NONE)
            {
                flag=false;
            }
            usingProp = flag;
            maskPanel.SetActive(flag);
            btn_hammer.transform.SetParent(hammerRoot);
            btn_cross.transform.SetParent(crossRoot);
            btn_colorful.transform.SetParent(colorfulRoot);
            if(type==PropType.HAMMER)
            {
                btn_hammer.transform.SetParent(transform);
                btn_hammer.transform.SetAsLastSibling();
            }
            else if(type==PropType.CROSS)
            {
                btn_cross.transform.SetParent(transform);
                btn_cross.transform.SetAsLastSibling();
            }
            else if(type==PropType.COLORFUL)
            {
                btn_colorful.transform.SetParent(transform);
                btn_colorful.transform.SetAsLastSibling();
            }
        }

        public override void Hide()
        {
            base.Hide();
        }

        /// <summary>
        /// Ignored while the level cannot show UI or a prop is selected, so the pause page cannot
        /// open over prop targeting.
        /// </summary>
        private void OnPuaseClick()
        {
            if (!LevelManager.Instance.CanShowUI()||usingProp)
            {
                return;
            }
            GlobalDelegate.OnButtonClick();
            ShowPage<GamePausePage>();
        }

        /// <summary>
        /// The click hook fires before the checks, unlike the pause button. With no hammers the buy
        /// page opens and PropButtonClick carries the type; otherwise a click cancels any selected
        /// prop, even a different one, and only selects the hammer when none is selected.
        /// </summary>
        private void OnHammerClick()
        {
            GlobalDelegate.OnButtonClick();
            if(!LevelManager.Instance.CanShowUI() ||LevelManager.Instance.GetTweenFlag())
            {
                return;
            }
            if (PropManager.Instance.GetPropCount(PropType.HAMMER) <= 0)
            {
                TTUIPage.ShowPage<BuyPropsPage>();
                AppFacade.Instance.SendMessageCommand("PropButtonClick", PropType.HAMMER);
            }
            else if (usingProp)
            {
                PropManager.Instance.SetUsingProp(PropType.NONE);
            }
            else if(!usingProp)
            {
                PropManager.Instance.SetUsingProp(PropType.HAMMER);
            }
        }

        /// <summary>
        /// Same flow as the hammer button, for the cross prop.
        /// </summary>
        private void OnCrossClick()
        {
            GlobalDelegate.OnButtonClick();
            if (!LevelManager.Instance.CanShowUI() || LevelManager.Instance.GetTweenFlag())
            {
                return;
            }
            if (PropManager.Instance.GetPropCount(PropType.CROSS) <= 0)
            {
                TTUIPage.ShowPage<BuyPropsPage>();
                AppFacade.Instance.SendMessageCommand("PropButtonClick", PropType.CROSS);
            }
            else if (usingProp)
            {
                PropManager.Instance.SetUsingProp(PropType.NONE);
            }
            else if(!usingProp)
            {
                PropManager.Instance.SetUsingProp(PropType.CROSS);
            }
        }

        /// <summary>
        /// Same flow as the hammer button, for the colorful prop.
        /// </summary>
        private void OnColorClick()
        {
            GlobalDelegate.OnButtonClick();
            if (!LevelManager.Instance.CanShowUI() || LevelManager.Instance.GetTweenFlag())
            {
                return;
            }
            if (PropManager.Instance.GetPropCount(PropType.COLORFUL) <= 0)
            {
                TTUIPage.ShowPage<BuyPropsPage>();
                AppFacade.Instance.SendMessageCommand("PropButtonClick", PropType.COLORFUL);
            }
            else if (usingProp)
            {
                PropManager.Instance.SetUsingProp(PropType.NONE);
            }
            else if(!usingProp)
            {
                PropManager.Instance.SetUsingProp(PropType.COLORFUL);
            }
        }

    }

}
