// Stand-in for the ad network (UnityEngine.Advertisements): prints the ad that it shows and reports it
// closed at once, watched to the end.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static void Show(string placementId, ShowOptions options) {
            Console.WriteLine("[ad] " + placementId);
            options.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
