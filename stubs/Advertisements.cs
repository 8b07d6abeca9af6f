// Stand-in for Unity Ads (UnityEngine.Advertisements). The ad service is not rebuilt: the rewarded
// ad shows nothing, notes that it was asked for, and reports it finished.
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
        public static void Show(string placementId, ShowOptions options)
        {
            Engine.played.Add("ad " + placementId);
            options.resultCallback(ShowResult.Finished);
        }
    }
}
