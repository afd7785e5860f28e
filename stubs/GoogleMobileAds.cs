// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): no ad is fetched or drawn. It keeps
// whether the banner shows and how many interstitials were shown.
namespace GoogleMobileAds.Api {
    public enum AdPosition { Top, Bottom }

    public class AdSize {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest {
        public class Builder {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class BannerView {
        public static bool showing;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }
        public void LoadAd(AdRequest request) { }
        public void Show() => showing = true;
        public void Hide() => showing = false;
    }

    public class InterstitialAd {
        public static int shownCount;
        bool loaded;

        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) => loaded = true;
        public bool IsLoaded() => loaded;

        public void Show() {
            if (!loaded) return;
            loaded = false;
            shownCount++;
        }
    }
}
