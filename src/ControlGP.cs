/*
 * Runs the in-game pause and shop controls and sends a first launch to the tutorial. Awake checks
 * a stored flag. On the first run it resets the rating flags, saves the chosen mode and loads the
 * loading scene in tutorial mode. OpenIGM and OpenShop each create their panel and dim three
 * tagged groups of moving sprites, but only OpenIGM freezes time. The music and sound toggles keep
 * PlayerPrefs ints, where 1 means on, matched to the sprites of the buttons named BtnMusic and
 * BtnSound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class ControlGP : MonoBehaviour {

    public Sprite musicOn;
    public Sprite musicOff;
    public Sprite soundOn;
    public Sprite soundOff;

    public GameObject IGMpanel;
    public GameObject Shoppanel;

    public Transform parentTransform;

    public AudioClip sfxFeedback;
    void Awake () {
        // GetInt returns 0 when the key is absent, so only a first launch enters this branch.
        // Setting the flag to 1 stops later runs from repeating it.
        int value = PlayerPrefs.GetInt("AlreadyPlayGame1");
        if (value == 0)
        {
            PlayerPrefs.SetInt("AlreadyPlayGame1", 1) ;
            PlayerPrefs.SetInt("isRate", 0);

            PlayerPrefs.SetInt("isIgnoreRate", 0);

            // The previous mode is copied to GameMode1 before GameMode is overwritten with
            // Tutorial, so the earlier choice is still stored.
            PlayerPrefs.SetString("GameMode1", PlayerPrefs.GetString("GameMode"));
            PlayerPrefs.SetString("GameMode", "Tutorial");
            SceneManager.LoadScene("LoadingClassic");
        }
    }

	public void OpenIGM () {

        
        // The instance goes under parentTransform and zooms in on unscaled time, so the freeze
        // below does not hold it.
        Instantiate(IGMpanel,parentTransform).transform.DOScale(new Vector3(1, 1, 1), 0.2f).SetUpdate(true);

        PlayerPrefs.SetString("ScreenName", "IGM");

        // The button sprites are set after Instantiate, so a BtnMusic or BtnSound that comes with
        // the new panel can be found by name. Any stored value other than 1 shows the off sprite.
        if (PlayerPrefs.GetInt("IsPlayBgMusic") == 1) {
            GameObject.Find("BtnMusic").GetComponent<UnityEngine.UI.Image>().sprite = musicOn;
        }
        else
        {
            GameObject.Find("BtnMusic").GetComponent<UnityEngine.UI.Image>().sprite = musicOff;
        }

        if (PlayerPrefs.GetInt("IsPlaySoundSfx") == 1)
        {
            GameObject.Find("BtnSound").GetComponent<UnityEngine.UI.Image>().sprite = soundOn;
        }
        else
        {
            GameObject.Find("BtnSound").GetComponent<UnityEngine.UI.Image>().sprite = soundOff;
        }

        // Each of the three tags must be on an active object. All child sprites under it are
        // tinted half grey with half alpha.
        foreach (SpriteRenderer allRends in GameObject.FindGameObjectWithTag("MovingItem1").GetComponentsInChildren<SpriteRenderer>())
        {
            allRends.material.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        }

        foreach (SpriteRenderer allRends in GameObject.FindGameObjectWithTag("MovingItem2").GetComponentsInChildren<SpriteRenderer>())
        {
            allRends.material.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        }

        foreach (SpriteRenderer allRends in GameObject.FindGameObjectWithTag("MovingItem3").GetComponentsInChildren<SpriteRenderer>())
        {
            allRends.material.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        }

        // Freezes scaled time; the zoom above ignores time scale, so it still runs.
        Time.timeScale = 0;
    }

    public void ControlBgMusic() {
        // Flips the stored music setting: a value of 1 stops the music and stores 0, and anything
        // else starts it and stores 1.
        if (PlayerPrefs.GetInt("IsPlayBgMusic") == 1)
        {
            SoundManager.instance.StopMusic();
            GameObject.Find("BtnMusic").GetComponent<UnityEngine.UI.Image>().sprite = musicOff;
            PlayerPrefs.SetInt("IsPlayBgMusic", 0);
        }
        else {
            SoundManager.instance.PlayMusic();
            GameObject.Find("BtnMusic").GetComponent<UnityEngine.UI.Image>().sprite = musicOn;
            PlayerPrefs.SetInt("IsPlayBgMusic", 1);
        }
    }

    public void ControlSoundSfx()
    {

        if (PlayerPrefs.GetInt("IsPlaySoundSfx") == 1)
        {
            GameObject.Find("BtnSound").GetComponent<UnityEngine.UI.Image>().sprite = soundOff;
            PlayerPrefs.SetInt("IsPlaySoundSfx", 0);
        }
        else
        {
            // The feedback clip plays only when sound is being turned on, and it plays before the
            // flag is stored.
            SoundManager.instance.Play1Song (sfxFeedback);
            GameObject.Find("BtnSound").GetComponent<UnityEngine.UI.Image>().sprite = soundOn;
            PlayerPrefs.SetInt("IsPlaySoundSfx", 1);
        }
    }

    public void OpenShop()
    {

        
        // Unlike OpenIGM, the shop goes under the object named Canvas with no zoom tween, and time
        // keeps running.
        Instantiate(Shoppanel, GameObject.Find("Canvas").transform);

        PlayerPrefs.SetString("ScreenName", "Shop");

        foreach (SpriteRenderer allRends in GameObject.FindGameObjectWithTag("MovingItem1").GetComponentsInChildren<SpriteRenderer>())
        {
            allRends.material.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        }

        foreach (SpriteRenderer allRends in GameObject.FindGameObjectWithTag("MovingItem2").GetComponentsInChildren<SpriteRenderer>())
        {
            allRends.material.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        }

        foreach (SpriteRenderer allRends in GameObject.FindGameObjectWithTag("MovingItem3").GetComponentsInChildren<SpriteRenderer>())
        {
            allRends.material.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        }
    }

}
