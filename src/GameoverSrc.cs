/*
 * Builds the game-over screen when the scene wakes. Awake fits the canvas to the screen width and
 * asks the ad component for an interstitial when one exists. It then shows the stored high score
 * for the current GameMode and starts a coroutine that counts up to LoadDataClassic.ClassicScore.
 * ShowNextAchie removes parts of the next-achievement panel while that mode's achievement count is
 * below 16. Update checks the IsPostFB preference every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System;

public class GameoverSrc : MonoBehaviour {

    public AudioClip showScore;
    public Transform parentTransform;

    public GameObject ConnPopup;
    public GameObject AchieAll;
    public GameObject LoginFailed;
    public GameObject TextNextAchie;
    public GameObject PanelNextAchie;
    public GameObject FBNotLoginAchie;
    bool haveAchie = false;

    bool updateNoConn = true;
    bool updateConn = true;
    bool updateConnNologin = true;

    void Awake () {
        
        newScale(GameObject.Find("Canvas").gameObject, Screen.width, Screen.height);
        

        // The interstitial is requested only when an ad instance is present.
        if (AdmobAds.instance != null)
        {
            AdmobAds.instance.showInterstitial(true);
        }

        // A mode other than the three listed leaves the HighScore text as it was.
        switch (PlayerPrefs.GetString("GameMode"))
        {
            case "Classic":
                GameObject.Find("HighScore").GetComponent<UnityEngine.UI.Text>().text = "" + PlayerPrefs.GetInt("HighScoreClassic");
                break;
            case "Survival":
                GameObject.Find("HighScore").GetComponent<UnityEngine.UI.Text>().text = "" + PlayerPrefs.GetInt("HighScoreSurvival");
                break;
            case "TimeAttack":
                GameObject.Find("HighScore").GetComponent<UnityEngine.UI.Text>().text = "" + PlayerPrefs.GetInt("HighScoreTimeAttack");
                break;
            default:
                break;
        }
        StartCoroutine(CountUpScore(LoadDataClassic.ClassicScore));

        ShowNextAchie();
        
    }

    void ShowNextAchie() {
        switch (PlayerPrefs.GetString("GameMode"))
        {
            case "Survival":
                {
                    // Counts default to 0 when unset, so a player with no stored achievements also
                    // takes this branch. It removes the Image on the panel's first child and that
                    // child's second child.
                    int achie = PlayerPrefs.GetInt("BombNumAchie");
                    if (achie < 16)
                    {
                        Destroy(PanelNextAchie.transform.GetChild(0).GetComponent<Image>());
                        Destroy(PanelNextAchie.transform.GetChild(0).GetChild(1).gameObject);
                    }

                }
                break;
            case "Classic":
                {
                    int achie = PlayerPrefs.GetInt("ClassicNumAchie");
                    if (achie < 16)
                    {
                        Destroy(PanelNextAchie.transform.GetChild(0).GetComponent<Image>());
                        Destroy(PanelNextAchie.transform.GetChild(0).GetChild(1).gameObject);
                    }

                }
                break;
            case "TimeAttack":
                {
                    int achie = PlayerPrefs.GetInt("RushNumAchie");
                    if (achie < 16)
                    {
                        Destroy(PanelNextAchie.transform.GetChild(0).GetComponent<Image>());
                        Destroy(PanelNextAchie.transform.GetChild(0).GetChild(1).gameObject);
                    }

                }
                break;
            default:
                break;
        }

       
    }

    // Update is called once per frame
    public void Update () {

        

        // Checked every frame. While IsPostFB stays 1, ScreenName is written as AchieInGO on each
        // frame.
        if (PlayerPrefs.GetInt("IsPostFB").Equals(1)) {

            PlayerPrefs.SetString("ScreenName", "AchieInGO");

            if (PlayerPrefs.GetInt("BombNumAchie") == 0 && PlayerPrefs.GetInt("HighScoreSurvival") > 0)
            {
                
                

            }
            else if (PlayerPrefs.GetInt("ClassicNumAchie") == 0 && PlayerPrefs.GetInt("HighScoreClassic") > 0)
            {
                
                

            }
            else if (PlayerPrefs.GetInt("RushNumAchie") == 0 && PlayerPrefs.GetInt("HighScoreTimeAttack") > 0)
            {
                
            }

        }

    }

   

    public void closeAllAchie() {
        // Only shrinks the panel to zero scale over 0.2 seconds; the panel is not destroyed or
        // deactivated.
        AchieAll.transform.DOScale(new Vector3(0, 0, 0), 0.2f);
    }

    IEnumerator CountUpScore (int score)
    {
        SoundManager.instance.Play1Song(showScore);

        // Shows the score in steps of 10, one step per wait, and switches to the exact score once
        // fewer than 10 remain. For 25 it shows 0, 10 and 20, then 25 after the third wait. A
        // negative score skips the loop and leaves the text unchanged.
        for (int i = 0; i <= score; i += 10)
        {

            GameObject.Find("CurrentScore").GetComponent<UnityEngine.UI.Text>().text = "" + i;

            yield return new WaitForSeconds(0.0001f);
            if (score - i < 10)
            {
                GameObject.Find("CurrentScore").GetComponent<UnityEngine.UI.Text>().text = "" + score;
            }
        }
    }

    /// <summary>
    /// Keeps the reference width at 720 and scales the reference height by the same ratio as the
    /// screen. For example, a 1080x1920 screen gives rate_X 1.5 and a reference resolution of
    /// 720x1280.
    /// </summary>
    void newScale(GameObject theGameObject, float newSizeX, float newSizeY)
    {
        
        float default_value_x = 720.0f;

        float rate_X = newSizeX / default_value_x;
        float new_Y = newSizeY / rate_X;

        theGameObject.GetComponent<UnityEngine.UI.CanvasScaler>().referenceResolution = new Vector2(default_value_x, new_Y);
    }
}
