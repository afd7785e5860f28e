/*
 * A persistent singleton that owns the sound-effect and music AudioSources. Awake sets any missing
 * audio preferences to on, starts the music if it is enabled, and sets the BtnMusic and BtnSound
 * sprites to match. The Control methods flip a preference, the playback and the sprite together.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour {
	public static SoundManager instance = null;
	public AudioSource soundEff;
	public AudioSource musicLoop;

	public Sprite musicOn;
	public Sprite musicOff;
	public Sprite soundOn;
	public Sprite soundOff;


	// Use this for initialization
	void Awake () {
		if (!PlayerPrefs.HasKey("IsPlayBgMusic")) {
			PlayerPrefs.SetInt("IsPlayBgMusic", 1);
		}
		if (!PlayerPrefs.HasKey("IsPlaySoundSfx")) {
			PlayerPrefs.SetInt("IsPlaySoundSfx",1);
		}
		if (!PlayerPrefs.HasKey("StopMusic")) {
			PlayerPrefs.SetInt ("StopMusic", 0);
		}
		// The first instance becomes the shared one reached through instance; a later copy
		// destroys its own GameObject.
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy (gameObject);	
		}

		if (PlayerPrefs.GetInt ("IsPlayBgMusic") == 1) {
			musicLoop.Play ();
			// Needs objects named BtnMusic and BtnSound in the scene where this object first
			// wakes.
			GameObject.Find("BtnMusic").GetComponent<Image>().sprite = musicOn;
		}
		else
		{
			GameObject.Find("BtnMusic").GetComponent<Image>().sprite = musicOff;
		}

		if (PlayerPrefs.GetInt ("IsPlaySoundSfx") == 1) {
			GameObject.Find("BtnSound").GetComponent<Image>().sprite = soundOn;
		}
		else
		{
			GameObject.Find("BtnSound").GetComponent<Image>().sprite = soundOff;
		}

		DontDestroyOnLoad (gameObject);
		
	}

	public void PlaySingle(AudioClip clip) {
		// PlayOneShot lets clips overlap and leaves soundEff.clip unchanged.
		soundEff.PlayOneShot (clip);


	}

	public void Play1Song(AudioClip clip){
		
		// Replaces soundEff's clip, so later Play calls, such as the one in ControlSoundSfx, use
		// this clip.
		soundEff.clip = clip;
		soundEff.Play ();
	}

	public void ControlBgMusic() {
		if (PlayerPrefs.GetInt ("IsPlayBgMusic") == 1) {
			musicLoop.Stop();
			GameObject.Find("BtnMusic").GetComponent<Image>().sprite = musicOff;
			PlayerPrefs.SetInt("IsPlayBgMusic", 0);
		} else {
			musicLoop.Play();
			GameObject.Find("BtnMusic").GetComponent<Image>().sprite = musicOn;
			PlayerPrefs.SetInt("IsPlayBgMusic", 1);
		}
	}
	public void ControlSoundSfx() {
		if (PlayerPrefs.GetInt ("IsPlaySoundSfx") == 1) {
			GameObject.Find("BtnSound").GetComponent<Image>().sprite = soundOff;
			PlayerPrefs.SetInt("IsPlaySoundSfx", 0);
		} else {
			soundEff.Play ();
			GameObject.Find("BtnSound").GetComponent<Image>().sprite = soundOn;
			PlayerPrefs.SetInt("IsPlaySoundSfx",1);

		}
	}

	public void StopMusic() {
		musicLoop.Stop ();
	}

	public void PlayMusic() {
		musicLoop.Play ();
	}

}
