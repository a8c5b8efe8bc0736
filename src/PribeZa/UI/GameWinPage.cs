/*
 * Shows the level-complete screen. Active picks one of two frames, Frame or Frame-adv, each with
 * its own three buttons and slide points, counts the score up and starts the win music. After 0.2
 * seconds OnShowFinished reveals the earned stars one by one and then pops in the retry, next and
 * close buttons. On levels 1 and 2 a mask and an arrow point at the next button, which is moved to
 * the page root and later put back by ResetGuide. The handling flag makes the three click handlers
 * ignore every click after the first until Refresh or the rate-page path clears it.
 */
using UnityEngine;
using PribeZa.UI;
using FruitGarden;
using UnityEngine.UI;
using DG.Tweening;
using LuaFramework;
using System;
using System.Collections.Generic;
using PribeZa.Tween;

namespace PribeZa.UI
{
    public class GameWinPage : GamePage
    {
        private Slider slider;
        private Button button_next;
        private Button button_retry;
        private Button button_close;
        private Button button_next_adv;
        private Button button_retry_adv;
        private Button button_close_adv;

        /// <summary>
        /// Buttons of whichever frame Active chose; the star sequence, the guide and ResetGuide all
        /// work through these rather than through the per-frame fields.
        /// </summary>
        private Button current_next;
        private Button current_retry;
        private Button current_close;


        private Text scoreText;
        private Text levelText;

        /// <summary>
        /// Slide start and end for the chosen frame, copied in Active from either the 1 pair or the
        /// 2 pair.
        /// </summary>
        private Vector2 originPoint, targetPoint;
        private Vector2 originPoint1, targetPoint1;
        private Vector2 originPoint2, targetPoint2;

        /// <summary>
        /// Frame whose Stars and diban children Refresh, Active and OnShowFinished look up; it
        /// starts as frame_adv, so a Refresh before the first Active hides the stars in that frame.
        /// </summary>
        private RectTransform currentFrame;

        private RectTransform frame, frame_adv;

        private SoundManager soundMgr;

        private Animation[] star_anims;
        private GameObject[] starShowObjs;
        private GameObject[] startObjs;

        private string[] m_MessageList = new string[]
        {
        };


        /// <summary>
        /// Levels where the rate prompt may appear; on these levels Active always uses the plain
        /// frame, and OnNextClick may open RatePage instead of advancing.
        /// </summary>
        private List<int> showRateLevels = new List<int> { 7, 36, 66, 100, 140 };

        public GameWinPage() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
        {
        }

        public override void Awake(GameObject go)
        {
            Controller.Instance.RegisterViewCommand(this, m_MessageList);
            soundMgr = AppFacade.Instance.GetManager<SoundManager>(ManagerName.Sound);
            frame = transform.Find("Frame") as RectTransform;
            frame_adv = transform.Find("Frame-adv") as RectTransform;
            currentFrame = frame_adv;
            maskPanel = transform.Find("MaskPanel") as RectTransform;
            arrow = transform.Find("arrow") as RectTransform;
            // Rest positions are read once from the scene layout; each target keeps the same x and
            // moves y to 800 for the plain frame or 600 for the adv frame.
            originPoint1 = frame.anchoredPosition;
            targetPoint1 = new Vector2(originPoint1.x, 800);
            originPoint2 = frame_adv.anchoredPosition;
            targetPoint2 = new Vector2(originPoint2.x, 600);
            button_next = transform.Find("Frame/Button-next").GetComponent<Button>();
            button_retry = transform.Find("Frame/Button-retry").GetComponent<Button>();
            button_close = transform.Find("Frame/Button-close").GetComponent<Button>();

            button_next_adv = transform.Find("Frame-adv/Button-next").GetComponent<Button>();
            button_retry_adv = transform.Find("Frame-adv/Button-retry").GetComponent<Button>();
            button_close_adv = transform.Find("Frame-adv/Button-close").GetComponent<Button>();

            // Both frames' buttons share the same handlers, so click behaviour does not depend on
            // which frame is showing.
            button_next.onClick.AddListener(OnNextClick);
            button_retry.onClick.AddListener(OnRetryClick);
            button_close.onClick.AddListener(OnColseClick);
            button_next_adv.onClick.AddListener(OnNextClick);
            button_retry_adv.onClick.AddListener(OnRetryClick);
            button_close_adv.onClick.AddListener(OnColseClick);
            star_anims = new Animation[3];
            startObjs = new GameObject[3];


            starShowObjs = new GameObject[3];
        }

        public override void OnMessage(IMessage message)
        {
            var name = message.Name;

        }

        public override void Refresh()
        {
            base.Refresh();

            // Reopens the page to clicks; without this, a click from an earlier showing would keep
            // every button ignored.
            handling = false;
            // Star show objects are hidden here and again in OnShowFinished before their
            // animations play.
            GameObject star1 = currentFrame.Find("Stars/Star1/show").gameObject;
            GameObject star2 = currentFrame.Find("Stars/Star2/show").gameObject;
            GameObject star3 = currentFrame.Find("Stars/Star3/show").gameObject;
            star1.SetActive(false);
            star2.SetActive(false);
            star3.SetActive(false);
            maskPanel.gameObject.SetActive(false);
            arrow.gameObject.SetActive(false);
            // Returns the arrow to the page root in case CheckDoGuide left it parented under the
            // next button.
            arrow.SetParent(transform);
        }

        RectTransform maskPanel, arrow;
        private Transform currentNextParent;

        public override void Active()
        {
            base.Active();
            int level = LevelManager.Instance.data.level;
            bool shouldShowADPage = CheckShowRemoveADPage();
            // The adv frame is used only when ADState reports a native "success", the level is not
            // a rate level and CheckShowRemoveADPage is false; level 36, for example, always gets
            // the plain frame.
            if (ADState.hasNative("success") && !showRateLevels.Contains(level) && !shouldShowADPage)
            {
                AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallSDK(new MsgInfo(17, null));
                frame.gameObject.SetActive(false);
                frame_adv.gameObject.SetActive(true);
                currentFrame = frame_adv;
                current_close = button_close_adv;
                current_next = button_next_adv;
                current_retry = button_retry_adv;
                originPoint = originPoint2;
                targetPoint = targetPoint2;
                // Saved so ResetGuide can put the next button back after CheckDoGuide moves it to
                // the page root.
                currentNextParent = current_next.transform.parent;
            }
            else
            {
                frame.gameObject.SetActive(true);
                frame_adv.gameObject.SetActive(false);
                currentFrame = frame;
                current_close = button_close;
                current_next = button_next;
                current_retry = button_retry;
                originPoint = originPoint1;
                targetPoint = targetPoint1;
                currentNextParent = current_next.transform.parent;
            }
            // Buttons stay hidden until the star sequence scales them in.
            current_retry.gameObject.SetActive(false);
            current_next.gameObject.SetActive(false);
            current_close.gameObject.SetActive(false);
            levelText = currentFrame.Find("diban/Level/LevelText").GetComponent<Text>();
            scoreText = currentFrame.Find("diban/Score/ScoreText").GetComponent<Text>();
            levelText.text = LevelManager.Instance.data.level.ToString();
            // The tween getter and setter both capture temp; DOTween drives it from 0 to
            // totalScore over 1.5 seconds, and each update writes the current integer into
            // scoreText.
            int temp = 0;
            int score = LevelManager.Instance.gameData.totalScore;
            DOTween.To(() => temp, value => temp = value, score, 1.5f).OnUpdate(() =>
            {
                scoreText.text = temp.ToString();
            });

            soundMgr.PlayBacksound("Sounds/music_succ", true, false);

            GlobalDelegate.OnPageShow(this);


            // A sequence that holds only a callback acts as a 0.2 second delay before the star
            // reveal.
            var sequence_all = DOTween.Sequence();
            sequence_all.InsertCallback(0.2f, () =>
            {
                OnShowFinished();
            });
        }

        /// <summary>
        /// Builds a timed reveal: one TWEEN_SPEED interval before each earned star, one more before
        /// retry, then 0.1 seconds before next and another 0.1 before close. With two stars and
        /// interval t: star1 at t, star2 at 2t, retry at 3t, next at 3t+0.1, close at 3t+0.2. When
        /// starCount is 0 or less nothing is scheduled and the buttons stay hidden.
        /// </summary>
        private void OnShowFinished()
        {
            GameObject star1 = currentFrame.Find("Stars/Star1/show").gameObject;
            GameObject star2 = currentFrame.Find("Stars/Star2/show").gameObject;
            GameObject star3 = currentFrame.Find("Stars/Star3/show").gameObject;
            Animation star1_anim = star1.transform.parent.GetComponent<Animation>();
            Animation star2_anim = star2.transform.parent.GetComponent<Animation>();
            Animation star3_anim = star3.transform.parent.GetComponent<Animation>();
            star1.SetActive(false);
            star2.SetActive(false);
            star3.SetActive(false);
            int starCount = LevelManager.Instance.GetCurrentStarCount();
            float t = TWEEN_SPEED;
            if (starCount > 0)
            {
                Sequence star_sequence = DOTween.Sequence();
                // Button Animators are switched off while the reveal runs and switched back on in
                // the last callback; a button without one is skipped both times.
                var animator_retry = current_retry.GetComponent<Animator>();
                var animator_next = current_next.GetComponent<Animator>();
                var animator_close = current_close.GetComponent<Animator>();
                if (animator_retry != null)
                {
                    animator_retry.enabled = false;
                }
                if (animator_next != null)
                {
                    animator_next.enabled = false;
                }
                if (animator_close != null)
                {
                    animator_close.enabled = false;
                }
                // This test always passes inside the outer branch; each further test adds one more
                // interval and star.
                if (starCount >= 1)
                {
                    star_sequence.AppendInterval(t);
                    star_sequence.AppendCallback(() =>
                    {
                        star1_anim.Play();
                        soundMgr.Play("Sounds/sound_star1", Vector3.zero);
                    });
                }
                if (starCount >= 2)
                {
                    star_sequence.AppendInterval(t);
                    star_sequence.AppendCallback(() =>
                    {
                        star2_anim.Play();
                        soundMgr.Play("Sounds/sound_star2", Vector3.zero);
                    });
                }
                if (starCount >= 3)
                {
                    star_sequence.AppendInterval(t);
                    star_sequence.AppendCallback(() =>
                    {
                        star3_anim.Play();
                        soundMgr.Play("Sounds/sound_star1", Vector3.zero);
                    });
                }

                star_sequence.AppendInterval(t);
                star_sequence.AppendCallback(() =>
                {
                    ButtonDoScaleShow(current_retry);
                });
                star_sequence.AppendInterval(0.1f);
                star_sequence.AppendCallback(() =>
                {
                    ButtonDoScaleShow(current_next);
                });
                star_sequence.AppendInterval(0.1f);
                star_sequence.AppendCallback(() =>
                {
                    if (animator_retry != null)
                    {
                        animator_retry.enabled = true;
                    }
                    if (animator_next != null)
                    {
                        animator_next.enabled = true;
                    }
                    if (animator_close != null)
                    {
                        animator_close.enabled = true;
                    }
                    // The guide and the remove-ad check run only after all three buttons have been
                    // scaled in, so the arrow attaches to a visible next button.
                    ButtonDoScaleShow(current_close);
                    CheckDoGuide();
                    if (CheckShowRemoveADPage())
                    {
                        TTUIPage.ShowPage<RemoveADPage>();
                    }
                });
                star_sequence.Play();
            }
        }
        /// <summary>
        /// Pops a button in from zero scale to full scale over 0.3 seconds with an overshooting
        /// ease.
        /// </summary>
        private void ButtonDoScaleShow(Button btn)
        {
            btn.gameObject.SetActive(true);
            btn.transform.localScale = Vector3.zero;
            btn.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
        }

        /// <summary>
        /// On levels 1 and 2 only, the mask and then the next button go to the end of the root's
        /// sibling list, so the button draws above the mask; the arrow is parented to the button
        /// and placed 100 units above its anchor.
        /// </summary>
        private void CheckDoGuide()
        {
            int level = LevelManager.Instance.data.level;
            if (level == 1 || level == 2)
            {
                maskPanel.gameObject.SetActive(true);
                arrow.gameObject.SetActive(true);
                maskPanel.transform.SetAsLastSibling();
                arrow.transform.SetAsLastSibling();
                current_next.transform.SetParent(transform);
                current_next.transform.SetAsLastSibling();
                arrow.SetParent(current_next.transform);
                arrow.anchoredPosition = Vector2.up * 100f;
                arrow.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Undoes CheckDoGuide's reparenting; OnNextClick calls it on every next click, whether or
        /// not a guide was shown.
        /// </summary>
        private void ResetGuide()
        {
            maskPanel.gameObject.SetActive(false);
            arrow.gameObject.SetActive(false);
            current_next.transform.SetParent(currentNextParent);
        }

        /// <summary>
        /// Set by whichever click handler runs first and blocks the others; cleared in Refresh or
        /// when the rate page opens.
        /// </summary>
        private bool handling = false;
        /// <summary>
        /// 点击下一关，直接进入下一关
        /// </summary>
        private void OnNextClick()
        {
            if (handling)
            {
                return;
            }
            handling = true;
            GlobalDelegate.OnPageHide(this);
            GlobalDelegate.OnButtonClick();
            ResetGuide();
            var level = LevelManager.Instance.data.level;
            // The rate prompt needs a listed level plus both InitScript checks; the level is then
            // marked as shown, RatePage opens and the method returns without advancing, clearing
            // handling so next can be pressed again.
            var isShowRateRage = showRateLevels.Contains(level) && InitScript.CheckShowRate(level) && InitScript.CheckFirstShowRate();
            if (isShowRateRage)
            {
                InitScript.SetShowRate(level);
                TTUIPage.ShowPage<RatePage>();
                handling = false;

                return;
            }



            AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallSDK(new MsgInfo(5, null));
            // The level change runs only in the callback given to onHide.
            onHide(transform as RectTransform, () =>
            {
                // The next level is the level read after EndGame plus one, clamped to maxLevel;
                // finishing level 10 when maxLevel is 10 starts level 10 again.
                int maxLevel = InitScript.GetMaxLevel();
                LevelManager.Instance.EndGame();
                int startLevel = LevelManager.Instance.data.level + 1;
                if (startLevel > maxLevel)
                {
                    startLevel = maxLevel;
                }
                AppFacade.Instance.SendMessageCommand("StartGame", startLevel);
                Hide();
            });
        }

        /// <summary>
        /// Retry
        /// </summary>
        private void OnRetryClick()
        {
            if (handling)
            {
                return;
            }
            handling = true;
            GlobalDelegate.OnPageHide(this);
            GlobalDelegate.OnButtonClick();
            AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallSDK(new MsgInfo(5, null));
            onHide(transform as RectTransform, () =>
            {
                // Restarts the current level after the hide callback fires.
                LevelManager.Instance.Retry();
                Hide();
            });

        }

        private void OnColseClick()
        {
            if (handling)
            {
                return;
            }
            handling = true;
            GlobalDelegate.OnPageHide(this);
            GlobalDelegate.OnButtonClick();
            AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallSDK(new MsgInfo(5, null));
            onHide(transform as RectTransform, () =>
            {
                // Returns to the level list and switches to the menu music, looping.
                Hide();
                LevelManager.Instance.EndGame();
                TTUIPage.ShowPage<SmallLevelPage>();
                AppFacade.Instance.GetManager<SoundManager>(ManagerName.Sound).PlayBacksound("Sounds/music_menu", true, true);
            });

        }
        public override void Hide()
        {
            base.Hide();
        }



        #region 评价
        /// <summary>
        /// 检查是否显示移除广告页面
        /// </summary>
        /// <returns></returns>
        private bool CheckShowRemoveADPage()
        {
            // A constant false keeps both Active and OnShowFinished off the remove-ad path.
            return false;
        }
        #endregion
    }
}
