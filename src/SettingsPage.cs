/*
 * In-game settings panel with close, menu, sound, music and login buttons. Sound and music are
 * shown as button pairs like the login screen's, but are switched through a SoundManager instance
 * fetched from AppFacade. Refresh resyncs both pairs from that manager. Menu closes this page and
 * GameMainPage, then sends "ShowHomePage" with true, which LoginPage handles by reactivating
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;
using Gaia;
using FruitGarden;
using PribeZa.UI;

public class SettingsPage : GamePage {
	private Button close;
	private Button menu;
	private Button btn_sound, btn_music, btn_sound_mute, btn_music_mute, btn_fblogin, btn_fblogout;
	private LuaFramework.SoundManager soundManager;

	private string[] m_MessageList = new string[] {};

	public SettingsPage() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
    {
    }

	public override void Awake(GameObject go)
	{
		base.Awake (go);
		// Fetched before any listener is attached, since every sound handler dereferences it.
		soundManager = AppFacade.Instance.GetManager<LuaFramework.SoundManager> ("SoundManager");

		Controller.Instance.RegisterViewCommand(this, m_MessageList);

		// The button at "Frame/Button-Restart" is stored as close and bound to OnCloseClick, which
		// closes only this page.
		close = transform.Find ("Frame/Button-Restart").GetComponent<Button>();
		menu = transform.Find ("Frame/Buttons/Button-Menu").GetComponent<Button> ();
		btn_sound = transform.Find ("Frame/Buttons/Button-Sound").GetComponent<Button>();

		btn_music = transform.Find ("Frame/Buttons/Button-Music").GetComponent<Button>();
		btn_sound_mute = transform.Find("Frame/Buttons/Button-Sound-mute").GetComponent<Button>();
		btn_music_mute = transform.Find("Frame/Buttons/Button-Music-mute").GetComponent<Button>();

		btn_fblogin = transform.Find ("Frame/Buttons/Button-login").GetComponent<Button> ();
		btn_fblogout = transform.Find ("Frame/Buttons/Button-logout").GetComponent<Button> ();

		btn_fblogin.onClick.AddListener (OnLoginClick);
		btn_fblogout.onClick.AddListener (OnLoginoutClick);

		close.onClick.AddListener(OnCloseClick);
		menu.onClick.AddListener (OnMenuClick);

		btn_sound.onClick.AddListener (OnSoundClick);
		btn_music.onClick.AddListener (OnMusicClick);
		btn_sound_mute.onClick.AddListener (OnSoundMuteClick);
		btn_music_mute.onClick.AddListener (OnMusicMuteClick);
	}

	public void OnCloseClick() {
		TTUIPage.ClosePage(this);
	}

	public void OnMenuClick() {
		// This page closes first, then the main game page, and only then is the home page asked to
		// show.
		TTUIPage.ClosePage(this); 
		TTUIPage.ClosePage<GameMainPage> ();
		AppFacade.Instance.SendMessageCommand ("ShowHomePage", true);
	}

	public void OnSoundClick() {
		// Disabling effects does not call GlobalDelegate.OnButtonClick, while the unmute handler
		// calls it after re-enabling.
		soundManager.SetSoundEffect (false);
		btn_sound.gameObject.SetActive (false);
		btn_sound_mute.gameObject.SetActive (true);
	}

	public void OnMusicClick() {
		soundManager.SetPlayBackSound (false);
		btn_music.gameObject.SetActive (false);
		btn_music_mute.gameObject.SetActive (true);
	}

	public void OnSoundMuteClick() {
		soundManager.SetSoundEffect (true);
		btn_sound.gameObject.SetActive (true);
		btn_sound_mute.gameObject.SetActive (false);

		GlobalDelegate.OnButtonClick ();
	}

	public void OnMusicMuteClick() {
		soundManager.SetPlayBackSound (true);
		btn_music.gameObject.SetActive (true);
		btn_music_mute.gameObject.SetActive (false);

		// Menu music is restarted explicitly once background sound is enabled again.
		soundManager.PlayBacksound("Sounds/music_menu", true, true);

		GlobalDelegate.OnButtonClick ();
	}

	public void OnLoginClick() {
		GlobalDelegate.OnButtonClick ();
	}

	public void OnLoginoutClick() {
		GlobalDelegate.OnButtonClick ();
	}

	public override void Active()
	{
		base.Active ();
	}

	public override void Hide()
	{
		base.Hide ();
	}

	public override void Refresh()
	{
        base.Refresh();
		RefreshFBObject ();
		// Each manager query is made twice, once per button, so the two buttons of a pair always
		// get opposite states from the same flag.
		btn_sound.gameObject.SetActive (soundManager.CanPlaySoundEffect ());
		btn_sound_mute.gameObject.SetActive (!soundManager.CanPlaySoundEffect ());
		btn_music.gameObject.SetActive (soundManager.CanPlayBackSound ());
		btn_music_mute.gameObject.SetActive (!soundManager.CanPlayBackSound ());
	}

	/// <summary>
	/// Shows btn_fblogout when isLogin is true and btn_fblogin otherwise, so exactly one is
	/// visible.
	/// </summary>
	private void RefreshFBObject(bool isLogin){
		btn_fblogout.gameObject.SetActive (isLogin);
		btn_fblogin.gameObject.SetActive (!isLogin);
	}

	private void RefreshFBObject(){
	}
}
