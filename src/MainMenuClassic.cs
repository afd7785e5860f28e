/*
 * Drives the main menu: on load it fits the canvas to the screen width, records menu state in
 * PlayerPrefs and shows a badge counting unclaimed achievements, which Update keeps current.
 * Button handlers toggle music and sound through the shared SoundManager and scale the settings
 * panel in and out. Every mode choice goes through OpenClassic, which writes GameMode before
 * loading the LoadingClassic scene. A banner ad is requested 1.5 seconds after Start and hidden
 * when the menu is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

using System.Text;
using System.Collections.Generic;


public class MainMenuClassic : MonoBehaviour {

	public Sprite musicOn;
	public Sprite musicOff;
	public Sprite soundOn;
	public Sprite soundOff;

	public Transform SettingTransform;

	public GameObject FBLoginNotification;
	public GameObject ConnPopup;
	public GameObject RequiredUpdate;
	public GameObject OptionalUpdate;

	public GameObject NotifyIcon;

	private bool firstSet;
	void Awake () {

		// The reference width stays 720 and only the height follows the screen's aspect ratio.
		newScale (GameObject.Find ("Canvas").gameObject, Screen.width, Screen.height);

		PlayerPrefs.SetString ("GameVer", "13");

		// initial gameMode when go back to menu
		PlayerPrefs.SetString ("GameMode", "MainMenu");
		PlayerPrefs.SetString ("ScreenName", "MainMenu");


		// When AlreadyPlayGame1 is unset or 0, the stored userId is cleared to an empty string.
		if (PlayerPrefs.GetInt ("AlreadyPlayGame1") == 0 && !firstSet) {
			// first time play this game , remove number
			PlayerPrefs.SetString ("userId", "");
			firstSet = true;
		}

		// Unclaimed achievements are earned minus claimed, summed over four modes; for example
		// Bomb 5 earned and 3 claimed plus Classic 2 earned and 2 claimed gives 2, so the badge
		// shows "2".
		int num = (PlayerPrefs.GetInt ("BombNumAchie") - PlayerPrefs.GetInt ("BombGotten")) 
			+ (PlayerPrefs.GetInt ("ClassicNumAchie") - PlayerPrefs.GetInt ("ClassicGotten")) 
			+ (PlayerPrefs.GetInt ("RushNumAchie") - PlayerPrefs.GetInt ("RushGotten"))
			+ (PlayerPrefs.GetInt ("FriendNumAchie") - PlayerPrefs.GetInt ("FriendGotten"));
		if (num > 0) {
			NotifyIcon.SetActive (true);
			GameObject.Find ("NumAchieText").GetComponent<Text> ().text = "" + num;
		} else {
			NotifyIcon.SetActive (false);
		}

	}

	void Start(){
		Invoke ("_showAds", 1.5f);
	}

	private void _showAds(){
		if (AdmobAds.instance != null)
			AdmobAds.instance.showBannerBottom ();
	}

	void OnDisable(){
		if (AdmobAds.instance != null)
			AdmobAds.instance.hideBanner ();
	}
	void Update () {
		// Recounts only while the badge is visible; once hidden it stays hidden until the next
		// Awake.
		if (NotifyIcon.activeSelf) {
			int num = (PlayerPrefs.GetInt ("BombNumAchie") - PlayerPrefs.GetInt ("BombGotten")) 
				+ (PlayerPrefs.GetInt ("ClassicNumAchie") - PlayerPrefs.GetInt ("ClassicGotten")) 
				+ (PlayerPrefs.GetInt ("RushNumAchie") - PlayerPrefs.GetInt ("RushGotten"))
				+ (PlayerPrefs.GetInt ("FriendNumAchie") - PlayerPrefs.GetInt ("FriendGotten"));
			if (num <= 0) {
				NotifyIcon.SetActive (false);
			} else {
				GameObject.Find ("NumAchieText").GetComponent<Text> ().text = "" + num;
			}
		}

	}
	public void OpenClassic(string gameMode){
		// Every case ends by loading LoadingClassic; the argument only decides what is written to
		// GameMode and what is logged first.
		switch(gameMode){
		case "MainMenu":
			// Reads the mode being left before GameMode is reset below, so the matching per-mode
			// event is logged; timeScale is then set back to 1.
			switch (PlayerPrefs.GetString ("GameMode")) {
			case "Classic":
				LogLeavegameEvent ("classic_end", PlayerPrefs.GetInt ("HighScoreClassic"));
				break;
			case "Survival":
				LogLeavegameEvent ("bomb_end", PlayerPrefs.GetInt ("HighScoreSurvival"));
				break;
			case "TimeAttack":
				LogLeavegameEvent ("rush_end", PlayerPrefs.GetInt ("HighScoreTimeAttack"));
				break;
			}
			PlayerPrefs.SetString ("GameMode", "MainMenu");
			Time.timeScale = 1;
			break;
		case "MainMenu1":
			// Same as "MainMenu" but goes through LogLeavegameEvent1, which does not advance the
			// per-event counter.
			switch (PlayerPrefs.GetString ("GameMode")) {
			case "Classic":
				LogLeavegameEvent1 ("classic_end", PlayerPrefs.GetInt ("HighScoreClassic"));
				break;
			case "Survival":
				LogLeavegameEvent1 ("bomb_end", PlayerPrefs.GetInt ("HighScoreSurvival"));
				break;
			case "TimeAttack":
				LogLeavegameEvent1 ("rush_end", PlayerPrefs.GetInt ("HighScoreTimeAttack"));
				break;
			}
			PlayerPrefs.SetString ("GameMode", "MainMenu");
			Time.timeScale = 1;
			break;
		case "Gameplay":
			PlayerPrefs.SetString ("GameMode", "Classic");
			break;
		case "GameplaySurvival":
			PlayerPrefs.SetString ("GameMode", "Survival");
			break;
		case "GameplayTimeAttack":
			PlayerPrefs.SetString ("GameMode", "TimeAttack");
			break;
		case "Tutorial":
			PlayerPrefs.SetString ("GameMode", "Tutorial");
			break;
		default:
			Time.timeScale = 1;
			break;
		}

		SceneManager.LoadScene("LoadingClassic");
	}
	public void ChangeMusicState(){
		// Needs SoundManager.instance and a "Music-Btn" object in the scene; any stored value
		// other than 1 counts as off, so the next press turns music on.
		if (PlayerPrefs.GetInt ("IsPlayBgMusic") == 1) {
			SoundManager.instance.musicLoop.Stop ();
			GameObject.Find ("Music-Btn").GetComponent<Image> ().sprite = musicOff;
			PlayerPrefs.SetInt ("IsPlayBgMusic", 0);
		} else {
			SoundManager.instance.musicLoop.Play ();
			GameObject.Find ("Music-Btn").GetComponent<Image> ().sprite = musicOn;
			PlayerPrefs.SetInt ("IsPlayBgMusic", 1);
		}

	}
	public void ChangeSoundState(){
		if (PlayerPrefs.GetInt ("IsPlaySoundSfx") == 1) {
			GameObject.Find ("Sound-Btn").GetComponent<Image> ().sprite = soundOff;
			PlayerPrefs.SetInt ("IsPlaySoundSfx", 0);
		} else {
			SoundManager.instance.soundEff.Play ();
			GameObject.Find ("Sound-Btn").GetComponent<Image> ().sprite = soundOn;
			PlayerPrefs.SetInt ("IsPlaySoundSfx", 1);
		}

	}


	private void newScale(GameObject theGameObject, float  newSizeX, float newSizeY){
		// Example: a 1080x1920 screen gives a ratio of 1.5 and a height of 1280, so the reference
		// resolution becomes 720x1280.
		float ratio = newSizeX / 720f;
		float newH = newSizeY / ratio;
		theGameObject.GetComponent<CanvasScaler> ().referenceResolution = new Vector2 (720f, newH);
	}

	public void OpenSetting(){
		// Tweens the panel to full size over 0.2 seconds; ScreenName records which screen is open.
		SettingTransform.DOScale (new Vector3(1f,1f,1f), 0.2f);
		PlayerPrefs.SetString ("ScreenName", "Setting");
	}

	public void CLoseSetting(){
		SettingTransform.DOScale (new Vector3(0f, 0f, 0f), 0.2f);
		PlayerPrefs.SetString ("ScreenName", "MainMenu");
	}


	private void LogLeavegameEvent(string eventName, int highscore) {
		// Bumps a stored counter keyed by the event name, then builds numbered names from it; for
		// "classic_end" the Substring drops "end", and the second call yields "classic_leave_2".
		PlayerPrefs.SetInt (eventName, PlayerPrefs.GetInt (eventName) + 1);


		string numberedEvent = eventName + "_" + PlayerPrefs.GetInt(eventName);
		Dictionary<string, object> eventValue = new Dictionary<string, object>();
		eventValue["highscore"] = highscore;
		string leaveEvent = eventName.Substring(0, eventName.Length - 3);
		leaveEvent = leaveEvent + "leave_" + PlayerPrefs.GetInt(eventName);

	}

	private void LogLeavegameEvent1(string eventName, int highscore) {
		// Builds the same leave name as LogLeavegameEvent from the current counter without
		// incrementing it.
		Dictionary<string, object> eventValue = new Dictionary<string, object>();
		eventValue["highscore"] = highscore;
		string leaveEvent = eventName.Substring(0, eventName.Length - 3);
		leaveEvent = leaveEvent + "leave_" + PlayerPrefs.GetInt(eventName);
	}
}
