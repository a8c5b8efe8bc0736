/*
 * Runs the home screen. A loading bar follows PreloadProgress messages until PreloadComplete swaps
 * it for the menu buttons. Sound effects and music each have a pair of buttons, an on button and a
 * mute button, and only one of each pair is active; clicking either one flips the SoundManager
 * setting and swaps the pair. Refresh re-syncs the pairs from SoundManager whenever the view is
 * enabled. Play, more-games and rank buttons hand off to the level pages or the SDK manager.
 */
using FruitGarden;
using UnityEngine;
using UnityEngine.UI;

namespace PribeZa.UI
{
    public class HomePage : View
    {
        public HomePage()
        {
        }
        private GameObject m_Buttons;
        private GameObject m_LoadingBar;
        private Slider slider;
        private bool haveSound;
        private bool haveMusic;
        /// <summary>
        /// Becomes true on PreloadComplete; until then, Refresh leaves the more-games button as it
        /// is.
        /// </summary>
        private bool beInit = false;
        private bool clickedMore = false;
        private UnityEngine.UI.Button btn_more, btn_sound, btn_music, btn_rank, btn_sound_mute, btn_music_mute;

        string[] m_MessageList = new string[]
        {
             "PreloadProgress",
             "PreloadComplete",
            "ShowHomePage"
        };
        private void Awake()
        {
            m_Buttons = transform.Find("Buttons").gameObject;
            m_LoadingBar = transform.Find("LoadingBar").gameObject;
            // The buttons stay hidden until preloading finishes; only the loading bar is visible
            // at first.
            m_Buttons.SetActive(false);
            m_LoadingBar.SetActive(true);
            haveSound = SoundManager.CanPlaySoundEffect();
            haveMusic = SoundManager.CanPlayBackSound();

            slider = m_LoadingBar.transform.Find("slider").GetComponent<Slider>();
            slider.value = 0;

            UnityEngine.UI.Button btn_play = m_Buttons.transform.Find("Button-Play").GetComponent<UnityEngine.UI.Button>();
            btn_play.onClick.AddListener(OnPlayClick);
            btn_more = m_Buttons.transform.Find("Button-More").GetComponent<UnityEngine.UI.Button>();
            btn_more.onClick.AddListener(OnMoreClick);
            btn_sound = m_Buttons.transform.Find("Button-Sound").GetComponent<UnityEngine.UI.Button>();
            btn_sound.onClick.AddListener(OnSoundClick);
            btn_music = m_Buttons.transform.Find("Button-Music").GetComponent<UnityEngine.UI.Button>();
            btn_music.onClick.AddListener(OnMusicClick);

            btn_sound_mute = m_Buttons.transform.Find("Button-Sound-mute").GetComponent<UnityEngine.UI.Button>();
            btn_sound_mute.onClick.AddListener(OnSoundMuteClick);
            btn_music_mute = m_Buttons.transform.Find("Button-Music-mute").GetComponent<UnityEngine.UI.Button>();
            btn_music_mute.onClick.AddListener(OnMusicMuteClick);

            btn_rank = m_Buttons.transform.Find("Button-Rank").GetComponent<UnityEngine.UI.Button>();
            btn_rank.onClick.AddListener(OnRankClick);
            // Subscribes the view to the three names in m_MessageList.
            Controller.Instance.RegisterViewCommand(this, m_MessageList);
        }

        public override void OnMessage(IMessage message)
        {
            switch (message.Name)
            {
                case "PreloadProgress":
                    // The body must be a boxed float; it goes straight into the slider.
                    float value = (float)message.Body;
                    slider.value = value;
                    break;
                case "PreloadComplete":
                    beInit = true;
                    m_Buttons.SetActive(true);
                    m_LoadingBar.SetActive(false);
                    // The editor always shows the more-games button, so the layout can be checked
                    // there without the SDK.
                    if (ADState.hasMore() || Application.isEditor)
                    {
                        btn_more.gameObject.SetActive(true);
                    }
                    else
                    {
                        btn_more.gameObject.SetActive(false);
                    }
                    if (SoundManager.CanPlaySoundEffect())
                    {
                        btn_sound.gameObject.SetActive(true);
                        btn_sound_mute.gameObject.SetActive(false);
                    }
                    else
                    {
                        btn_sound.gameObject.SetActive(false);
                        btn_sound_mute.gameObject.SetActive(true);
                    }

                    if (SoundManager.CanPlayBackSound())
                    {
                        btn_music.gameObject.SetActive(true);
                        btn_music_mute.gameObject.SetActive(false);
                    }
                    else
                    {
                        btn_music.gameObject.SetActive(false);
                        btn_music_mute.gameObject.SetActive(true);
                    }

                    break;
                case "ShowHomePage":
                    // The body is a boxed bool that shows or hides the whole home view.
                    bool show = (bool)message.Body;
                    gameObject.SetActive(show);
                    break;
            }
        }
        private void OnEnable()
        {
            // Runs on every enable, so returning to the home view resets the game state and the
            // sound and music button pairs.
            LevelManager.Instance.GameState = GameState.HOME_PAGE;
            Refresh();
        }
        private void OnPlayClick()
        {
            GlobalDelegate.OnButtonClick();
            // On a first play the level picker is skipped and level 1 starts directly through the
            // StartGame message.
            if (!InitScript.CheckFirstPlay())
            {
                TTUIPage.ShowPage<GameLevelPage>();
                gameObject.SetActive(false);
            }
            else
            {
                AppFacade.Instance.SendMessageCommand("StartGame", 1);
                gameObject.SetActive(false);
            }
        }
        private void OnMoreClick()
        {
            MsgInfo msg = new MsgInfo((int)SDK_TASK.POP_GAME, null);
            SDKMgr.CallSDK(msg);
            clickedMore = true;
            // Hides the button's Image child after the first click.
            btn_more.transform.Find("Image").gameObject.SetActive(false);
            GlobalDelegate.OnButtonClick();
        }
        private void OnSoundClick()
        {
            SoundManager.SetSoundEffect(false);
            btn_sound.gameObject.SetActive(false);
            btn_sound_mute.gameObject.SetActive(true);
        }
        private void OnMusicClick()
        {
            SoundManager.SetPlayBackSound(false);
            btn_music.gameObject.SetActive(false);
            btn_music_mute.gameObject.SetActive(true);
        }
        private void OnSoundMuteClick()
        {
            SoundManager.SetSoundEffect(true);
            btn_sound.gameObject.SetActive(true);
            btn_sound_mute.gameObject.SetActive(false);
            GlobalDelegate.OnButtonClick();
        }
        private void OnMusicMuteClick()
        {
            SoundManager.SetPlayBackSound(true);
            btn_music.gameObject.SetActive(true);
            btn_music_mute.gameObject.SetActive(false);
            // Turning music back on restarts the menu track at once.
            SoundManager.PlayBacksound("Sounds/music_menu", true, true);
            GlobalDelegate.OnButtonClick();
        }
        private void OnRankClick()
        {
            GlobalDelegate.OnButtonClick();
            SDKData x = new SDKData();
            x.ID = (int)SDK_TASK.SUBMIT_SCORE;
            // Submits one less than the current level; for example, current level 12 submits a
            // score of 11. The rank board is shown only after the score call.
            x.intValue = InitScript.GetCurrentLevel() - 1;
            MsgInfo info = new MsgInfo(x.ID, x);
            SDKMgr.CallSDK(info);

            SDKMgr.CallSDK((int)SDK_TASK.ShowGameRank);
        }
        public void Refresh()
        {
            // Only ever shows the more-games button, never hides it, and only after preloading has
            // finished.
            if (beInit && ADState.hasMore())
            {
                btn_more.gameObject.SetActive(true);
            }
            // These locals hide the fields of the same names, so Refresh always reads the live
            // SoundManager settings.
            bool haveSound = SoundManager.CanPlaySoundEffect();
            btn_sound.gameObject.SetActive(haveSound);
            btn_sound_mute.gameObject.SetActive(!haveSound);
            bool haveMusic = SoundManager.CanPlayBackSound();
            btn_music.gameObject.SetActive(haveMusic);
            btn_music_mute.gameObject.SetActive(!haveMusic);
        }
    }
}
