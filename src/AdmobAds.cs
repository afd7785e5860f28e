using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// The game's AdMob gateway: one instance kept across scenes, with the menu's bottom banner and the
/// game-over interstitial.
/// </summary>
public class AdmobAds : MonoBehaviour {
	public static AdmobAds instance = null;

	public string bannerId;
	public string interstitialId;

	private BannerView bannerView;
	private InterstitialAd interstitial;

	void Awake () {
		// The first instance is kept and carried across scenes; any later copy removes its own object.
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy (gameObject);
			return;
		}
		DontDestroyOnLoad (gameObject);
		bannerView = new BannerView (bannerId, AdSize.Banner, AdPosition.Bottom);
		bannerView.LoadAd (new AdRequest.Builder ().Build ());
		RequestInterstitial ();
	}

	public void showBannerBottom () {
		bannerView.Show ();
	}

	public void hideBanner () {
		bannerView.Hide ();
	}

	/// <summary>
	/// true shows the interstitial loaded earlier; either way a new one is loaded for the next call.
	/// </summary>
	public void showInterstitial (bool show) {
		if (show && interstitial.IsLoaded ()) {
			interstitial.Show ();
		}
		RequestInterstitial ();
	}

	private void RequestInterstitial () {
		interstitial = new InterstitialAd (interstitialId);
		interstitial.LoadAd (new AdRequest.Builder ().Build ());
	}
}
