/*
 * Shows a rewarded video when one is ready and, once it is watched to the end, adds 5 to the
 * stored gem total and shows the new total in the GemShop label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class testAds : MonoBehaviour {

    public void ShowRewardedAd()
    {
        // If no rewarded video is ready, pressing the button does nothing.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            ShowOptions options = new ShowOptions
            {
                resultCallback = HandleShowResult
            };

            Advertisement.Show("rewardedVideo", options);
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                StopAllCoroutines();
                // Only a video watched to the end pays out; skipped and failed results just log.
                increaseDiamonds(5);
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    void increaseDiamonds(int numOfDiamonds)
    {
        // The reward adds to the stored balance: 12 stored gems plus 5 gives 17, which is saved
        // and then shown in the GemShop label.
        numOfDiamonds += PlayerPrefs.GetInt("TotalGems");
        PlayerPrefs.SetInt("TotalGems", numOfDiamonds);
        GameObject.Find("GemShop").GetComponent<Text>().text = "" + numOfDiamonds;
        PlayerPrefs.SetInt("SaveToPost", 1);
    }
}
