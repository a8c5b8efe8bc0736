/*
 * Drives the start screen: while preloading it shows only a slider fed by "PreloadProgress"
 * messages, and once "PreloadComplete" arrives it swaps to the button panel and sets the more,
 * sound and music buttons from current state. Sound and music each appear as a pair, the normal
 * button and its mute counterpart, and every toggle and Refresh shows exactly one of each pair.
 * Awake registers the three message names with the Controller so they reach OnMessage. Play either
 * opens GameMainPage or sends "StartGame", then hides this page; a "ShowHomePage" message can show
 * it again.
 */
using UnityEngine;
using UnityEngine.UI;
using PribeZa.UI;
using Gaia;
using PribeZa.JZB;
using FruitGarden;

namespace PribeZa.UI {
public class LoginPage : View
{
    /// <summary>
    /// Button panel, kept inactive until preload completes so nothing is clickable during loading.
    /// </summary>
    private GameObject m_Buttons;
    private GameObject m_LoadingBar;
    private Slider slider;

    private bool haveSound;
    private bool haveMusic;

    /// <summary>
    /// Set once "PreloadComplete" is handled; Refresh only touches the more button after this is
    /// true.
    /// </summary>
    private bool beInit = false;

    private bool clickedMore = false;

    private Button btn_more;
    private Button btn_sound;
    private Button btn_music;
    private Button btn_rank;

    private Button btn_sound_mute;
    private Button btn_music_mute;

    /// <summary>
    /// These names must match the case labels in OnMessage; a name missing here is never delivered.
    /// </summary>
    string[] m_MessageList = new string[] { "PreloadProgress", "PreloadComplete", "ShowHomePage" };

    public LoginPage()
    {
    }

    void Awake()
    {
        // Both children must exist under this transform, or Find returns null and gameObject
        // throws.
        m_Buttons = transform.Find("Buttons").gameObject;
        m_LoadingBar = transform.Find("LoadingBar").gameObject;
        m_Buttons.SetActive(false);
        m_LoadingBar.SetActive(true);

        haveSound = SoundManager.CanPlaySoundEffect();
        haveMusic = SoundManager.CanPlayBackSound();

        slider = m_LoadingBar.transform.Find("slider").GetComponent<Slider>();
        // Progress values are written straight into this slider, so senders must use its min/max
        // range; Unity clamps anything outside it.
        slider.value = 0;

        m_Buttons.transform.Find("Button-Play").GetComponent<Button>().onClick.AddListener(OnPlayClick);

        btn_more = m_Buttons.transform.Find("Button-More").GetComponent<Button>();
        btn_more.onClick.AddListener(OnMoreClick);

        btn_sound = m_Buttons.transform.Find("Button-Sound").GetComponent<Button>();
        btn_sound.onClick.AddListener(OnSoundClick);

        btn_music = m_Buttons.transform.Find("Button-Music").GetComponent<Button>();
        btn_music.onClick.AddListener(OnMusicClick);

        btn_sound_mute = m_Buttons.transform.Find("Button-Sound-mute").GetComponent<Button>();
        btn_sound_mute.onClick.AddListener(OnSoundMuteClick);

        btn_music_mute = m_Buttons.transform.Find("Button-Music-mute").GetComponent<Button>();
        btn_music_mute.onClick.AddListener(OnMusicMuteClick);

        btn_rank = m_Buttons.transform.Find("Button-Rank").GetComponent<Button>();
        btn_rank.onClick.AddListener(OnRankClick);
        // Registered after every field is found, since OnMessage reads the slider and the buttons.
        Controller.Instance.RegisterViewCommand(this,m_MessageList);
    }

    public override void OnMessage(IMessage message)
    {
        string name=message.Name;
        switch (name)
        {
            case "PreloadProgress":
                // The body must be a boxed float; a boxed int or double throws
                // InvalidCastException when unboxed.
                float progress = (float)message.Body;
                slider.value = progress;

                break;

            case "PreloadComplete":
                beInit = true;
                m_Buttons.SetActive(true);
                m_LoadingBar.SetActive(false);

                // In the editor the more button is shown whatever ADState.hasMore returns.
                if (ADState.hasMore() || Application.isEditor)
                {
                    btn_more.gameObject.SetActive(true);
                }
                else
                {
                    btn_more.gameObject.SetActive(false);
                }

                // The sound state is read again here, so changes made since Awake are reflected.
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
				// The body must be a boxed bool; true reactivates the page, which triggers
				// OnEnable and its Refresh.
				bool res = (bool)message.Body;
				this.gameObject.SetActive (res);
				break;
        }
    }

    void OnEnable()
    {
        // Runs on every activation, so returning from a game resets the state to HOME_PAGE and
        // resyncs the button pairs.
        LevelManager.Instance.GameState = GameState.HOME_PAGE;
        Refresh();
    }

    private void OnPlayClick()
    {
        GlobalDelegate.OnButtonClick();

        // CheckFirstPlay false opens GameMainPage; true sends "StartGame" with body 1 instead.
        if (!InitScript.CheckFirstPlay())
        {
            TTUIPage.ShowPage<GameMainPage>();
            this.gameObject.SetActive(false);
        }
        else
        {
            AppFacade.Instance.SendMessageCommand("StartGame", 1);
            this.gameObject.SetActive(false);
        }
    }

    private void OnMoreClick()
    {
		// The SDK call carries a null body; afterwards the more button's child "Image" is hidden,
		// and nothing shown here turns it back on.
		SDKMgr.CallSDK (new MsgInfo ((int)FruitGarden.SDK_TASK.POP_GAME, null));
        clickedMore = true;
        btn_more.transform.Find("Image").gameObject.SetActive(false);

        GlobalDelegate.OnButtonClick();
    }

    private void OnSoundClick()
    {
        // The effect flag is turned off first; no GlobalDelegate.OnButtonClick follows, unlike the
        // unmute handler.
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
        // After re-enabling background sound, menu music is started explicitly with both flags
        // true.
        SoundManager.PlayBacksound("Sounds/music_menu", true, true);
        GlobalDelegate.OnButtonClick();
    }

    private void OnRankClick()
    {
        GlobalDelegate.OnButtonClick();

		// Submits the current level minus one before showing the ranking, e.g. current level 5
		// submits 4.
		MsgInfo msgTop = new MsgInfo ((int)SDK_TASK.SUBMIT_SCORE, new SDKData{ ID = (int)SDK_TASK.SUBMIT_SCORE, intValue = InitScript.GetCurrentLevel() - 1 });
		SDKMgr.CallSDK (msgTop);
		SDKMgr.CallSDK ((int)SDK_TASK.ShowGameRank);
    }

    /// <summary>
    /// The more button is only ever switched on here, never off, and only after init; unlike
    /// PreloadComplete, the editor case is not considered.
    /// </summary>
    public void Refresh()
    {
        if (beInit)
        {
            if (ADState.hasMore())
            {
                btn_more.gameObject.SetActive(true);
            }
        }

        bool res = SoundManager.CanPlaySoundEffect();
        btn_sound.gameObject.SetActive(res);
        btn_sound_mute.gameObject.SetActive(!res);

        bool resMusic = SoundManager.CanPlayBackSound();
        btn_music.gameObject.SetActive(resMusic);
        btn_music_mute.gameObject.SetActive(!resMusic);
    }
}
}
