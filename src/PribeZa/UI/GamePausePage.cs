/*
 * Pause dialog for a level: on activation it pauses the game and shows one of two layouts, chosen
 * by whether a native ad is available for "pause". It also shows sound and music toggle buttons
 * that match the SoundManager's current state. The restart, retry and menu handlers share the
 * tweenFinish gate, which opens half a second after Active and stays closed while a hide animation
 * runs. Each of those handlers deactivates the native ad, plays the hide animation through onHide,
 * and then resumes, retries, or exits to SmallLevelPage. Messages registered in Awake let an ad
 * switch change the layout and let a back press act like restart.
 */
using FruitGarden;
using LuaFramework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace PribeZa.UI
{
    /// <summary>
    /// 跳转到菜单或者重新一局游戏
    /// </summary>
    public class GamePausePage:GamePage
    {
        /// <summary>
        /// Each action exists twice, once under "Frame" and once under "Frame-ads", and both copies
        /// are wired to the same handler.
        /// </summary>
        private Button restart;
        private Button retry;
        private Button menu;
        private Button restart_adv;
        private Button retry_adv;
        private Button menu_adv;
        private Button btn_sound;
        private Button btn_music;
        private Button btn_sound_mute;
        private Button btn_music_mute;
        private Button btn_sound_adv;
        private Button btn_music_adv;
        private Button btn_sound_mute_adv;
        private Button btn_music_mute_adv;
        /// <summary>
        /// Active points these at the sound and music buttons of the chosen layout, and Refresh and
        /// the toggle handlers read them, so Active must run before either.
        /// </summary>
        private Button current_sound;
        private Button current_music;
        private Button current_sound_mute;
        private Button current_music_mute;

        /// <summary>
        /// Active copies one of the two pairs below into these, matching the chosen layout.
        /// </summary>
        private Vector2 originPoint;
        private Vector2 targetPoint;
        /// <summary>
        /// Each target keeps its frame's x and replaces y, with 800 for the plain frame and 600 for
        /// the ad frame.
        /// </summary>
        private Vector2 originPoint1;
        private Vector2 targetPoint1;
        private Vector2 originPoint2;
        private Vector2 targetPoint2;

        private RectTransform currentFrame;
        private RectTransform frame;
        private RectTransform frame_adv;
        /// <summary>
        /// Gates the restart, retry, menu and back-press actions. It is false from Active until the
        /// coroutine sets it, and again from a click until that click's hide callback finishes.
        /// </summary>
        private bool tweenFinish;
        private string[] m_MessageList = { "AdvSwitch", "ON_BACK_PRESS" };
        /// <summary>
        /// Set from AppConst.ADSMode and from "AdvSwitch" messages, but Active decides the visible
        /// layout from ADState.hasNative instead.
        /// </summary>
        private bool haveADS = false;

        private SDKManager m_SDKMgr;
        private SoundManager soundManager;

        public GamePausePage() : base(UIType.Normal,UIMode.DoNothing,UICollider.None)
        {
        }

        /// <summary>
        /// Every child path must exist, because a missing child makes GetComponent run on null and
        /// throw before any listener is added.
        /// </summary>
        public override void Awake(GameObject go)
        {
            Controller.Instance.RegisterViewCommand(this, m_MessageList);

            restart = transform.Find("Frame/Button-Restart").GetComponent<Button>();
            retry = transform.Find("Frame/Buttons/Button-Retry").GetComponent<Button>();
            menu = transform.Find("Frame/Buttons/Button-Menu").GetComponent<Button>();
            restart_adv = transform.Find("Frame-ads/Button-Restart").GetComponent<Button>();
            retry_adv = transform.Find("Frame-ads/Buttons/Button-Retry").GetComponent<Button>();
            menu_adv = transform.Find("Frame-ads/Buttons/Button-Menu").GetComponent<Button>();
            btn_sound = transform.Find("Frame/Buttons/Button-Sound").GetComponent<Button>();
            btn_music = transform.Find("Frame/Buttons/Button-Music").GetComponent<Button>();
            btn_sound_mute = transform.Find("Frame/Buttons/Button-Sound-mute").GetComponent<Button>();
            btn_music_mute = transform.Find("Frame/Buttons/Button-Music-mute").GetComponent<Button>();
            btn_sound_adv = transform.Find("Frame-ads/Buttons/Button-Sound").GetComponent<Button>();
            btn_music_adv = transform.Find("Frame-ads/Buttons/Button-Music").GetComponent<Button>();
            btn_sound_mute_adv = transform.Find("Frame-ads/Buttons/Button-Sound-mute").GetComponent<Button>();
            btn_music_mute_adv = transform.Find("Frame-ads/Buttons/Button-Music-mute").GetComponent<Button>();

            restart.onClick.AddListener(OnRestartClick);
            restart_adv.onClick.AddListener(OnRestartClick);
            retry.onClick.AddListener(OnRetryClick);
            retry_adv.onClick.AddListener(OnRetryClick);
            menu.onClick.AddListener(OnMenuClick);
            menu_adv.onClick.AddListener(OnMenuClick);
            btn_sound.onClick.AddListener(OnSoundClick);
            btn_music.onClick.AddListener(OnMusicClick);
            btn_sound_mute.onClick.AddListener(OnSoundMuteClick);
            btn_music_mute.onClick.AddListener(OnMusicMuteClick);
            btn_sound_adv.onClick.AddListener(OnSoundClick);
            btn_music_adv.onClick.AddListener(OnMusicClick);
            btn_sound_mute_adv.onClick.AddListener(OnSoundMuteClick);
            btn_music_mute_adv.onClick.AddListener(OnMusicMuteClick);

            frame = transform.Find("Frame") as RectTransform;
            frame_adv = transform.Find("Frame-ads") as RectTransform;
            // Defaults to the ad frame until Active picks a layout.
            currentFrame = frame_adv;
            originPoint1 = frame.anchoredPosition;
            targetPoint1 = new Vector2(originPoint1.x, 800);
            originPoint2 = frame_adv.anchoredPosition;
            targetPoint2 = new Vector2(originPoint2.x, 600);

            // Sets the first visibility of the two frames, and Active later replaces it.
            haveADS = AppConst.ADSMode;
            frame.gameObject.SetActive(!haveADS);
            frame_adv.gameObject.SetActive(haveADS);

            m_SDKMgr = AppFacade.Instance.GetManager<SDKManager>("SDKManager");
            soundManager = AppFacade.Instance.GetManager<SoundManager>("SoundManager");
        }

        /// <summary>
        /// An "AdvSwitch" body must be a bool, or the cast throws.
        /// </summary>
        public override void OnMessage(IMessage message)
        {
            switch (message.Name)
            {
                case "AdvSwitch":
                    haveADS = (bool)message.Body;
                    frame.gameObject.SetActive(!haveADS);
                    frame_adv.gameObject.SetActive(haveADS);
                    break;
                case "ON_BACK_PRESS":
                    // A back press acts as restart only while this page is active, the level is
                    // paused and the gate is open, so a press during the show or hide animation is
                    // ignored.
                    if (gameObject.activeSelf && LevelManager.Instance.IsPause() && tweenFinish)
                    {
                        OnRestartClick();
                    }
                    break;
            }
        }

        public override void Active()
        {
            tweenFinish = false;
            // When a native ad exists for "pause", the ad frame is used and the native ad is
            // activated. Otherwise the plain frame is used.
            if (ADState.hasNative("pause"))
            {
                //激活展示原生推广
                m_SDKMgr.CallSDK(new MsgInfo((int)MsgType.ActivateNative, null));
                frame_adv.gameObject.SetActive(true);
                frame.gameObject.SetActive(false);
                currentFrame = frame_adv;
                originPoint = originPoint2;
                targetPoint = targetPoint2;
                current_sound = btn_sound_adv;
                current_music = btn_music_adv;
                current_sound_mute = btn_sound_mute_adv;
                current_music_mute = btn_music_mute_adv;
            }
            else
            {
                frame.gameObject.SetActive(true);
                frame_adv.gameObject.SetActive(false);
                currentFrame = frame;
                originPoint = originPoint1;
                targetPoint = targetPoint1;
                current_sound = btn_sound;
                current_music = btn_music;
                current_sound_mute = btn_sound_mute;
                current_music_mute = btn_music_mute;
            }
            
            // The layout and current_* buttons are set before base.Active and Refresh, because
            // Refresh reads current_*.
            base.Active();
            GlobalDelegate.OnPageShow(this);

            LevelManager.Instance.PauseGame();

            Refresh();
            // The coroutine runs on the SDK manager's StartCoroutine.
            m_SDKMgr.StartCoroutine(TweenFinishedCor());
        }

        System.Collections.IEnumerator TweenFinishedCor()
        {
            // WaitForSeconds counts scaled time, so this delay follows Time.timeScale.
            yield return new WaitForSeconds(0.5f);
            tweenFinish = true;
        }

        /// <summary>
        /// Every close path ends here, so the game resumes whether the player restarted, retried or
        /// went to the menu.
        /// </summary>
        public override void Hide()
        {
            base.Hide();
            LevelManager.Instance.ResumeGame();
        }

        /// <summary>
        /// All eight toggle buttons are hidden first, and then one button of each pair in the
        /// current layout is shown. For example, with effects on and music off, only current_sound
        /// and current_music_mute stay visible.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            btn_sound.gameObject.SetActive(false);
            btn_sound_mute.gameObject.SetActive(false);
            btn_sound_mute_adv.gameObject.SetActive(false);
            btn_sound_adv.gameObject.SetActive(false);
            btn_music.gameObject.SetActive(false);
            btn_music_mute.gameObject.SetActive(false);
            btn_music_mute_adv.gameObject.SetActive(false);
            btn_music_adv.gameObject.SetActive(false);

            bool canPlaySound = soundManager.CanPlaySoundEffect();
            current_sound.gameObject.SetActive(canPlaySound);
            current_sound_mute.gameObject.SetActive(!canPlaySound);

            bool canPlayMusic = soundManager.CanPlayBackSound();
            current_music.gameObject.SetActive(canPlayMusic);
            current_music_mute.gameObject.SetActive(!canPlayMusic);
        }

        private void OnRestartClick()
        {
            // Closing the gate before the animation turns a second click during the hide into a
            // no-op. The callback reopens the gate after Hide.
            if (!tweenFinish)
                return;
            tweenFinish = false;
            GlobalDelegate.OnButtonClick();
            GlobalDelegate.OnPageHide(this);
            m_SDKMgr.CallSDK(new MsgInfo((int)MsgType.DeactivateNative, null));
            // For restart, the callback only hides the page, and Hide resumes the paused level.
            onHide(transform as RectTransform,()=> {
                Hide();
                tweenFinish = true;
            });
        }

        private void OnRetryClick()
        {
            if (!tweenFinish)
                return;
            tweenFinish = false;
            GlobalDelegate.OnButtonClick();
            GlobalDelegate.OnPageHide(this);
            Debug.Log("Method [OnRetryClick");
            m_SDKMgr.CallSDK(new MsgInfo((int)MsgType.DeactivateNative, null));
            onHide(transform as RectTransform, () => {
                // Retry runs before Hide, so ResumeGame acts on the restarted level.
                LevelManager.Instance.Retry();
                Hide();
                tweenFinish = true;
            });
        }

        private void OnMenuClick()
        {
            if (!tweenFinish)
                return;
            tweenFinish = false;
            GlobalDelegate.OnButtonClick();
            GlobalDelegate.OnPageHide(this);
            Debug.Log("Method [OnMenuClick");
            m_SDKMgr.CallSDK(new MsgInfo((int)MsgType.DeactivateNative, null));
            // Everything in this callback runs after the hide animation, while OnGameFailed at the
            // end runs right away on the click.
            onHide(transform as RectTransform, () =>
            {
                // Ending the game and showing SmallLevelPage wait for ExitGame's own callback, but
                // the menu music and Hide run right after ExitGame is called.
                LevelManager.Instance.ExitGame(() =>
                {
                    LevelManager.Instance.EndGame();
                    TTUIPage.ShowPage<SmallLevelPage>();
                });
                AppFacade.Instance.GetManager<SoundManager>("SoundManager").PlayBacksound("Sounds/music_menu", true, true);
                Hide();
                tweenFinish = true;
            });
            LevelManager.Instance.OnGameFailed();
        }

        private static System.Action ayu;

        /// <summary>
        /// Clicking the visible "on" button turns effects off. All four sound buttons are hidden,
        /// and then only the current layout's mute button is shown.
        /// </summary>
        private void OnSoundClick()
        {
            soundManager.SetSoundEffect(false);
            btn_sound.gameObject.SetActive(false);
            btn_sound_mute.gameObject.SetActive(false);
            btn_sound_mute_adv.gameObject.SetActive(false);
            btn_sound_adv.gameObject.SetActive(false);
            current_sound.gameObject.SetActive(false);
            current_sound_mute.gameObject.SetActive(true);
        }

        /// <summary>
        /// This mirrors OnSoundClick for background music, showing the current layout's music mute
        /// button.
        /// </summary>
        private void OnMusicClick()
        {
            soundManager.SetPlayBackSound(false);
            btn_music.gameObject.SetActive(false);
            btn_music_mute.gameObject.SetActive(false);
            btn_music_mute_adv.gameObject.SetActive(false);
            btn_music_adv.gameObject.SetActive(false);
            current_music.gameObject.SetActive(false);
            current_music_mute.gameObject.SetActive(true);
        }

        /// <summary>
        /// Clicking the mute button turns effects back on. The click sound is raised after
        /// SetSoundEffect(true).
        /// </summary>
        private void OnSoundMuteClick()
        {
            soundManager.SetSoundEffect(true);
            btn_sound.gameObject.SetActive(false);
            btn_sound_mute.gameObject.SetActive(false);
            btn_sound_mute_adv.gameObject.SetActive(false);
            btn_sound_adv.gameObject.SetActive(false);
            current_sound.gameObject.SetActive(true);
            current_sound_mute.gameObject.SetActive(false);

            GlobalDelegate.OnButtonClick();
        }

        private void OnMusicMuteClick()
        {
            soundManager.SetPlayBackSound(true);
            // Gameplay music is started only if nothing is playing, so a track that is already
            // playing is not restarted.
            if (!soundManager.IsBackSoundPlaying())
            {
                soundManager.PlayBacksound("Sounds/music_gaming", true, true);
            }
            
            btn_music.gameObject.SetActive(false);
            btn_music_mute.gameObject.SetActive(false);
            btn_music_mute_adv.gameObject.SetActive(false);
            btn_music_adv.gameObject.SetActive(false);
            current_music.gameObject.SetActive(true);
            current_music_mute.gameObject.SetActive(false);

            GlobalDelegate.OnButtonClick();
        }
    }
}
