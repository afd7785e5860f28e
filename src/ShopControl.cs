/*
 * Runs a shop panel that scales up to full size and then freezes the game by setting time scale to
 * 0. Two close methods stop that pending freeze, restore time, shrink and destroy the panel, and
 * refresh the TotalGems label. CloseShop returns ScreenName to ActionPhase and restores piece
 * tints. CloseShop1 returns ScreenName to Revival.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
public class ShopControl : MonoBehaviour
{

    public Transform ShopTransform;
    private void Awake()
    {
        StartCoroutine(zoomOutShop());
        // The GemShop label shows the stored balance as the panel opens.
        GameObject.Find("GemShop").GetComponent<Text>().text = "" + PlayerPrefs.GetInt("TotalGems");
    }
    public void CloseShop()
    {
        // The pause still pending in zoomOutShop is dropped and the time scale restored first, so
        // the 0.15-second close tween can run on scaled time.
        StopAllCoroutines();
        Time.timeScale = 1f;

        ShopTransform.DOScale(new Vector3(0f, 0f, 0f), 0.15f).OnComplete(() =>
        {
            Destroy(ShopTransform.gameObject);
            // ScreenName changes only once the shrink tween has finished.
            PlayerPrefs.SetString("ScreenName", "ActionPhase");
        });
        // The three MovingItem objects and their children go back to an opaque white tint as the
        // shop closes.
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
        GameObject.Find("TotalGems").GetComponent<Text>().text = "" + PlayerPrefs.GetInt("TotalGems");
    }

    /// <summary>
    /// Closes back to the revive panel, so ScreenName becomes Revival after the tween and the piece
    /// tints are left as they are.
    /// </summary>
    public void CloseShop1()
    {
        StopAllCoroutines();
        Time.timeScale = 1f;
        ShopTransform.DOScale(new Vector3(0f, 0f, 0f), 0.15f).OnComplete(() =>
        {
            Destroy(ShopTransform.gameObject);
            PlayerPrefs.SetString("ScreenName", "Revival");
        });
        GameObject.Find("TotalGems").GetComponent<Text>().text = "" + PlayerPrefs.GetInt("TotalGems");
    }
    IEnumerator zoomOutShop()
    {
        ShopTransform.DOScale(new Vector3(1, 1, 1), 0.2f);
        // This wait runs on scaled time and outlasts the 0.2-second opening tween, so the panel
        // reaches full size before time stops.
        yield return new WaitForSeconds(0.25f);
        Time.timeScale = 0f;//pause
    }
}
