// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad service, not rebuilt. No ad is ready unless a test
// sets Advertisement.StandInReady; then Show calls back Finished (else Failed).
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>Not a Unity API: the test's switch that makes an ad ready.</summary>
        public static bool StandInReady;

        public static bool IsReady() => StandInReady;
        public static bool IsReady(string placementId) => StandInReady;
        public static void Show(ShowOptions showOptions) => Show(null, showOptions);

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult lResult = StandInReady ? ShowResult.Finished : ShowResult.Failed;
            Console.WriteLine("[UnityAds] show " + (placementId ?? "default") + ": " + lResult);
            showOptions?.resultCallback?.Invoke(lResult);
        }
    }
}
