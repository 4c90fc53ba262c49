// Stand-in for Unity Ads: a blank placeholder video is always ready and plays to its end.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) => true;

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("Unity Ads: blank video " + placementId + " played");
            options.resultCallback(ShowResult.Finished);
        }
    }
}
