// Stand-in for Unity Ads (UnityEngine.Advertisements): no video plays. The ad is ready and a shown ad
// reports Finished, unless a test sets ready or result itself.
using System;

namespace UnityEngine.Advertisements {
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement {
        public static bool ready = true;
        public static ShowResult result = ShowResult.Finished;

        public static bool IsReady(string placementId) => ready;

        public static void Show(string placementId, ShowOptions showOptions) => showOptions.resultCallback?.Invoke(result);
    }
}
