/*
 * Drives a revive panel that offers three ways out: pay gems, watch a rewarded video, or skip to
 * the game-over scene. Paying gems and a finished video take the same path. Time scale goes back
 * to 1 and the panel shrinks and is destroyed. Every non-empty slot from X70 to X99 is cleared
 * with a short sprite effect and counted into LoadDataClassic's checkX and checkY. Music and piece
 * tints are restored, and ScreenName returns to ActionPhase. The GameMode pref chooses the
 * mode-specific extras in both paths and the high-score key used by SkipCountDown.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class ReviveControl : MonoBehaviour
{
    /// <summary>
    /// Root of the panel; a successful revive shrinks it to zero over one second and then destroys
    /// its GameObject.
    /// </summary>
    public Transform RiviveTransform;
    /// <summary>
    /// Wait shows these two sprites in turn on each slot being cleared, before the slot falls back
    /// to LoadDataClassic.element_default.
    /// </summary>
    public Sprite effect_sprite1, effect_sprite2;
    /// <summary>
    /// Prefab instantiated under the object named Canvas when the gem balance is too low to revive.
    /// </summary>
    public GameObject Shoppanel;
    private void Awake()
    {
       // The readiness check runs inside this call, before the coroutine's first yield, so the
       // button is already shown or hidden when the panel first draws.
       StartCoroutine(CheckViewAdsButton());
    }

    IEnumerator CheckViewAdsButton()
    {
        // The video button is hidden when no rewarded video is ready, or once ViewedAds is 1, so
        // each later opening of this panel keeps it hidden.
        if (!Advertisement.IsReady("rewardedVideo"))
        {
            GameObject.Find("ViewAdsBtn").gameObject.SetActive(false);
        }
        else if (PlayerPrefs.GetInt("ViewedAds") == 1)
        {
            GameObject.Find("ViewAdsBtn").gameObject.SetActive(false);
        }
        yield return new WaitForSeconds(0.01f);
    }
    public void RiviveMethod()
    {
        // Time scale must be 1 before the shrink tween and the Wait coroutines start, since both
        // advance on scaled time and would stall at 0.
        Time.timeScale = 1f;
        PlayerPrefs.SetInt("IsPressRivive", 1);
        switch (PlayerPrefs.GetString("GameMode"))
        {
            case "Classic":
                // The cost is 5 gems per unit of riviveTimes; with riviveTimes 2 the cost is 10,
                // so a balance of 12 passes and leaves 2, while 9 opens the shop instead.
                if (PlayerPrefs.GetInt("TotalGems") >= (5 * LoadDataClassic.riviveTimes))
                {
                    RiviveTransform.DOScale(new Vector3(0f, 0f, 0f), 1f).OnComplete(() =>
                    {
                        Destroy(RiviveTransform.gameObject);
                    });
                    // The cost is computed again from the same riviveTimes, so it matches the
                    // amount checked above.
                    PlayerPrefs.SetInt("TotalGems", (PlayerPrefs.GetInt("TotalGems") - (5 * LoadDataClassic.riviveTimes)));
                    //Xoá item cũ
                    for (int i = 70; i < 100; i++)
                    {
                        // Slot names run X70 to X99, i.e. every slot whose tens digit is 7, 8 or
                        // 9; slots already tagged EmptySlot are left alone.
                        string x = "X" + i;
                        if (!GameObject.Find(x).transform.tag.Equals("EmptySlot"))
                        {
                            // The digits of the name give the indexes: for X83, j = 83 % 10 = 3
                            // and y = 83 / 10 = 8, so checkX[8] and checkY[3] each go up by one.
                            int j = int.Parse(x.Substring(1)) % 10;
                            int y = int.Parse(x.Substring(1)) / 10;

                            LoadDataClassic.checkX[y]++;
                            LoadDataClassic.checkY[j]++;
                            // Wait swaps in effect_sprite1 immediately, within this call, then
                            // finishes the effect over the next 0.7 seconds of scaled time.
                            StartCoroutine(Wait(x));

                            // The tag changes now, while the sprite effect is still running, so
                            // any tag check sees the slot as empty at once.
                            GameObject.Find(x).transform.tag = "EmptySlot";
                        }
                    }
                    // The label is read back from the pref just written, so it shows the balance
                    // after the deduction.
                    GameObject.Find("TotalGems").GetComponent<Text>().text = "" + PlayerPrefs.GetInt("TotalGems");
                    PlayerPrefs.SetInt("SaveToPost", 1);
                    // StopMusic goes back to 0, but the loop only restarts when the IsPlayBgMusic
                    // pref is 1.
                    PlayerPrefs.SetInt("StopMusic", 0);
                    if (PlayerPrefs.GetInt("IsPlayBgMusic") == 1)
                    {
                        SoundManager.instance.musicLoop.Play();
                    }
                    // Each of the three MovingItem objects, together with its children, is reset
                    // to an opaque white tint, so its sprites draw in their own colours.
                    foreach (SpriteRenderer r in GameObject.FindGameObjectWithTag("MovingItem1").GetComponentsInChildren<SpriteRenderer>())
                    {
                        r.material.color = new Color(1f, 1f, 1f, 1f);
                    }
                    foreach (SpriteRenderer r in GameObject.FindGameObjectWithTag("MovingItem2").GetComponentsInChildren<SpriteRenderer>())
                    {
                        r.material.color = new Color(1f, 1f, 1f, 1f);
                    }
                    foreach (SpriteRenderer r in GameObject.FindGameObjectWithTag("MovingItem3").GetComponentsInChildren<SpriteRenderer>())
                    {
                        r.material.color = new Color(1f, 1f, 1f, 1f);
                    }
                    PlayerPrefs.SetString("ScreenName", "ActionPhase");
                }
                else
                {
                    // Nothing is charged or cleared on this path; the shop is parented to Canvas,
                    // tweened to full scale over 0.2 seconds, and ScreenName records that it came
                    // from the revive panel.
                    Object.Instantiate(Shoppanel, GameObject.Find("Canvas").transform).transform.DOScale(new Vector3(1, 1, 1), 0.2f);
                    PlayerPrefs.SetString("ScreenName", "ShopRevival");
                }
                break;
            case "Survival":
                // Survival follows the Classic path with the same cost and slot clearing, and it
                // also resets every object tagged Bomb.
                if (PlayerPrefs.GetInt("TotalGems") >= (5 * LoadDataClassic.riviveTimes))
                {
                    RiviveTransform.DOScale(new Vector3(0f, 0f, 0f), 1f).OnComplete(() =>
                    {
                        Destroy(RiviveTransform.gameObject);
                    });
                    PlayerPrefs.SetInt("TotalGems", (PlayerPrefs.GetInt("TotalGems") - (5 * LoadDataClassic.riviveTimes)));
                    //Xoá item cũ
                    for (int i = 70; i < 100; i++)
                    {
                        string x = "X" + i;
                        if (!GameObject.Find(x).transform.tag.Equals("EmptySlot"))
                        {
                            int j = int.Parse(x.Substring(1)) % 10;
                            int y = int.Parse(x.Substring(1)) / 10;

                            LoadDataClassic.checkX[y]++;
                            LoadDataClassic.checkY[j]++;
                            StartCoroutine(Wait(x));

                            GameObject.Find(x).transform.tag = "EmptySlot";
                        }
                    }
                    foreach (GameObject bomb in GameObject.FindGameObjectsWithTag("Bomb"))
                    {
                        // Retagging to FullSlot removes these objects from later Bomb searches, so
                        // the same bombs are not found again.
                        bomb.GetComponent<Image>().sprite = LoadDataClassic.listSpritePublic[2];
                        bomb.tag = "FullSlot";
                    }
                    foreach (GameObject bomb in GameObject.FindGameObjectsWithTag("TextSurvival"))
                    {
                        // Each text tagged TextSurvival is emptied.
                        bomb.GetComponent<Text>().text = "";
                    }
                    GameObject.Find("TotalGems").GetComponent<Text>().text = "" + PlayerPrefs.GetInt("TotalGems");
                    PlayerPrefs.SetInt("SaveToPost", 1);
                    PlayerPrefs.SetInt("StopMusic", 0);
                    if (PlayerPrefs.GetInt("IsPlayBgMusic") == 1)
                    {
                        SoundManager.instance.musicLoop.Play();
                    }
                    foreach (SpriteRenderer r in GameObject.FindGameObjectWithTag("MovingItem1").GetComponentsInChildren<SpriteRenderer>())
                    {
                        r.material.color = new Color(1f, 1f, 1f, 1f);
                    }
                    foreach (SpriteRenderer r in GameObject.FindGameObjectWithTag("MovingItem2").GetComponentsInChildren<SpriteRenderer>())
                    {
                        r.material.color = new Color(1f, 1f, 1f, 1f);
                    }
                    foreach (SpriteRenderer r in GameObject.FindGameObjectWithTag("MovingItem3").GetComponentsInChildren<SpriteRenderer>())
                    {
                        r.material.color = new Color(1f, 1f, 1f, 1f);
                    }
                    PlayerPrefs.SetString("ScreenName", "ActionPhase");
                }
                else
                {
                    Object.Instantiate(Shoppanel, GameObject.Find("Canvas").transform).transform.DOScale(new Vector3(1, 1, 1), 0.2f);
                    PlayerPrefs.SetString("ScreenName", "ShopRevival");
                }
                break;
            case "TimeAttack":
                // TimeAttack clears the same slots and also sets the TextCountDown label back to
                // 30.
                if (PlayerPrefs.GetInt("TotalGems") >= (5 * LoadDataClassic.riviveTimes))
                {
                    RiviveTransform.DOScale(new Vector3(0f, 0f, 0f), 1f).OnComplete(() =>
                    {
                        Destroy(RiviveTransform.gameObject);
                    });
                    PlayerPrefs.SetInt("TotalGems", (PlayerPrefs.GetInt("TotalGems") - (5 * LoadDataClassic.riviveTimes)));
                    //Xoá item cũ
                    for (int i = 70; i < 100; i++)
                    {
                        string x = "X" + i;
                        if (!GameObject.Find(x).transform.tag.Equals("EmptySlot"))
                        {
                            int j = int.Parse(x.Substring(1)) % 10;
                            int y = int.Parse(x.Substring(1)) / 10;

                            LoadDataClassic.checkX[y]++;
                            LoadDataClassic.checkY[j]++;
                            StartCoroutine(Wait(x));

                            GameObject.Find(x).transform.tag = "EmptySlot";
                        }
                    }
                    PlayerPrefs.SetInt("StopMusic", 0);
                    if (PlayerPrefs.GetInt("IsPlayBgMusic") == 1)
                    {
                        SoundManager.instance.musicLoop.Play();
                    }
                    foreach (SpriteRenderer r in GameObject.FindGameObjectWithTag("MovingItem1").GetComponentsInChildren<SpriteRenderer>())
                    {
                        r.material.color = new Color(1f, 1f, 1f, 1f);
                    }
                    foreach (SpriteRenderer r in GameObject.FindGameObjectWithTag("MovingItem2").GetComponentsInChildren<SpriteRenderer>())
                    {
                        r.material.color = new Color(1f, 1f, 1f, 1f);
                    }
                    foreach (SpriteRenderer r in GameObject.FindGameObjectWithTag("MovingItem3").GetComponentsInChildren<SpriteRenderer>())
                    {
                        r.material.color = new Color(1f, 1f, 1f, 1f);
                    }
                    //Khôi phục thời gian 
                    GameObject.Find("TextCountDown").GetComponent<Text>().text = "30";
                    // In this mode the gem label, SaveToPost and ScreenName are written after the
                    // timer reset, still inside the affordable branch.
                    GameObject.Find("TotalGems").GetComponent<Text>().text = "" + PlayerPrefs.GetInt("TotalGems");
                    PlayerPrefs.SetInt("SaveToPost", 1);
                    PlayerPrefs.SetString("ScreenName", "ActionPhase");
                }
                else
                {
                    Object.Instantiate(Shoppanel, GameObject.Find("Canvas").transform).transform.DOScale(new Vector3(1, 1, 1), 0.2f);
                    PlayerPrefs.SetString("ScreenName", "ShopRevival");
                }
                break;
        }
    }

    /// <summary>
    /// Ends the run without reviving. It restores time, sets the SkipCountDown flag, saves a new
    /// per-mode high score, bumps an end-of-run counter, and loads the GameOver scene.
    /// </summary>
    public void SkipCountDown()
    {
        Time.timeScale = 1f;
        PlayerPrefs.SetInt("SkipCountDown", 1);
        switch (PlayerPrefs.GetString("GameMode"))
        {
            case "Classic":
                // ClassicScore is compared in all three modes and only a strictly higher score is
                // saved: 120 against a stored 100 writes 120 and raises IsPostFB and the mode's
                // update flag, while 100 against 100 changes nothing.
                if (LoadDataClassic.ClassicScore > PlayerPrefs.GetInt("HighScoreClassic"))
                {
                    PlayerPrefs.SetInt("HighScoreClassic", LoadDataClassic.ClassicScore);
                    PlayerPrefs.SetInt("IsPostFB", 1);
                    PlayerPrefs.SetInt("updateClassic", 1);
                }
                // The stored high score is read after the update above, so a new record is the
                // value passed on.
                LogEndgameEvent("classic_end", PlayerPrefs.GetInt("HighScoreClassic"));
                break;
            case "Survival":
                if (LoadDataClassic.ClassicScore > PlayerPrefs.GetInt("HighScoreSurvival"))
                {
                    PlayerPrefs.SetInt("HighScoreSurvival", LoadDataClassic.ClassicScore);
                    PlayerPrefs.SetInt("IsPostFB", 1);
                    PlayerPrefs.SetInt("updateBomb", 1);
                }
                LogEndgameEvent("bomb_end", PlayerPrefs.GetInt("HighScoreSurvival"));
                break;
            case "TimeAttack":
                // In TimeAttack, IsPostFB is set to 1 whether or not the record is beaten.
                PlayerPrefs.SetInt("IsPostFB", 1);
                if (LoadDataClassic.ClassicScore > PlayerPrefs.GetInt("HighScoreTimeAttack"))
                {
                    PlayerPrefs.SetInt("HighScoreTimeAttack", LoadDataClassic.ClassicScore);
                    PlayerPrefs.SetInt("IsPostFB", 1);
                    PlayerPrefs.SetInt("updateRush", 1);
                }
                LogEndgameEvent("rush_end", PlayerPrefs.GetInt("HighScoreTimeAttack"));
                break;
        }
        PlayerPrefs.SetString("ScreenName", "GameOver");
        // ScreenName is written before the scene load, so it already reads GameOver when the new
        // scene starts.
        SceneManager.LoadScene("GameOver");
    }

    /// <summary>
    /// Starts the rewarded video unless the Countdown label already reads "0". PressAds stays 1
    /// while the video is running and goes back to 0 in this method or in HandleShowResult.
    /// </summary>
    public void ContinueWithAds()
    {
        PlayerPrefs.SetInt("PressAds", 1);
        // Once the countdown text is "0", no video is shown and PressAds is cleared straight away.
        if (GameObject.Find("Countdown").GetComponent<Text>().text.Equals("0"))
        {
            PlayerPrefs.SetInt("PressAds", 0);
        }
        else
        {
            ShowOptions options = new ShowOptions
            {
                resultCallback = HandleShowResult
            };
            // The outcome arrives later through HandleShowResult, which does the revive only for a
            // finished video.
            Advertisement.Show("rewardedVideo", options);
        }
    }
    /// <summary>
    /// Plays the clearing effect on one slot found by name: effect_sprite1 for 0.5 seconds,
    /// effect_sprite2 for 0.2 seconds, then the default element sprite, 0.7 seconds in all on
    /// scaled time.
    /// </summary>
    IEnumerator Wait(string nameObj)
    {
        GameObject.Find(nameObj).GetComponent<Image>().sprite = effect_sprite1;
        yield return new WaitForSeconds(0.5f);
        GameObject.Find(nameObj).GetComponent<Image>().sprite = effect_sprite2;
        yield return new WaitForSeconds(0.2f);
        GameObject.Find(nameObj).GetComponent<Image>().sprite = LoadDataClassic.element_default;
    }

    /// <summary>
    /// Handles the rewarded-video outcome from ContinueWithAds. A finished video revives for free;
    /// a skipped or failed one only logs, leaving PressAds at 1 and the panel open.
    /// </summary>
    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                // As in RiviveMethod, time runs again before the scaled tween and the Wait
                // coroutines start.
                Time.timeScale = 1f;
                RiviveTransform.DOScale(new Vector3(0f, 0f, 0f), 1f).OnComplete(() =>
                {
                    Destroy(RiviveTransform.gameObject);
                });
                // The slot clearing matches RiviveMethod: X70 to X99, the same checkX and checkY
                // counting, and the same Wait effect.
                for (int i = 70; i < 100; i++)
                {
                    string x = "X" + i;
                    if (!GameObject.Find(x).transform.tag.Equals("EmptySlot"))
                    {
                        int j = int.Parse(x.Substring(1)) % 10;
                        int y = int.Parse(x.Substring(1)) / 10;

                        LoadDataClassic.checkX[y]++;
                        LoadDataClassic.checkY[j]++;
                        StartCoroutine(Wait(x));

                        GameObject.Find(x).transform.tag = "EmptySlot";
                    }
                }
                PlayerPrefs.SetInt("StopMusic", 0);
                if (PlayerPrefs.GetInt("IsPlayBgMusic") == 1)
                {
                    SoundManager.instance.musicLoop.Play();
                }
                foreach (SpriteRenderer r in GameObject.FindGameObjectWithTag("MovingItem1").GetComponentsInChildren<SpriteRenderer>())
                {
                    r.material.color = new Color(1f, 1f, 1f, 1f);
                }
                foreach (SpriteRenderer r in GameObject.FindGameObjectWithTag("MovingItem2").GetComponentsInChildren<SpriteRenderer>())
                {
                    r.material.color = new Color(1f, 1f, 1f, 1f);
                }
                foreach (SpriteRenderer r in GameObject.FindGameObjectWithTag("MovingItem3").GetComponentsInChildren<SpriteRenderer>())
                {
                    r.material.color = new Color(1f, 1f, 1f, 1f);
                }
                // The mode extras come after the shared steps; Classic has none, so it falls
                // through this switch untouched.
                switch (PlayerPrefs.GetString("GameMode"))
                {
                    case "TimeAttack":
                        //Khôi phục thời gian 
                        GameObject.Find("TextCountDown").GetComponent<Text>().text = "30";
                        break;
                    case "Survival":
                        foreach (GameObject bomb in GameObject.FindGameObjectsWithTag("Bomb"))
                        {
                            bomb.GetComponent<Image>().sprite = LoadDataClassic.listSpritePublic[1];
                            bomb.tag = "FullSlot";
                        }
                        foreach (GameObject bomb in GameObject.FindGameObjectsWithTag("TextSurvival"))
                        {
                            bomb.GetComponent<Text>().text = "";
                        }
                        break;
                }
                // ViewedAds at 1 makes CheckViewAdsButton hide the video button each time this
                // panel opens later.
                PlayerPrefs.SetInt("ViewedAds", 1);
                PlayerPrefs.SetInt("PressAds", 0);

                PlayerPrefs.SetString("ScreenName", "ActionPhase");
                break;
            // Neither outcome changes time scale or game state, so the game stays as it was when
            // the video was requested.
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }


    /// <summary>
    /// Keeps a running count of end-of-run events in a pref named after the event.
    /// </summary>
    private void LogEndgameEvent(string eventName, int highscore)
    {
        // A missing pref reads as 0, so the first "classic_end" call stores 1 and the third stores
        // 3.
        PlayerPrefs.SetInt(eventName, PlayerPrefs.GetInt(eventName) + 1);


        string numberedEvent = eventName + "_" + PlayerPrefs.GetInt(eventName);
        var levelState = new Dictionary<string, object>();
        levelState["highscore"] = highscore;
    }
}
