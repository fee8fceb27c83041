// Stand-in for Unity Ads (legacy Advertisement API): not the package itself; only the members this project calls.
using System;
using System.Collections.Generic;
using UnityEngine;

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
        /// <summary>Called once the ad has closed, with how it ended.</summary>
        public Action<ShowResult> resultCallback { get; set; }
    }

    /// <summary>
    /// Host-settable: StandInReady (an ad can be shown, default true), StandInResult (how a shown ad
    /// ends, default Finished). Host-readable: StandInShown (placement ids of the ads shown, in order;
    /// the default placement is "video"). One ad shows at a time; its result arrives on a later frame.
    /// </summary>
    public static class Advertisement
    {
        public static bool StandInReady = true;
        public static ShowResult StandInResult = ShowResult.Finished;
        public static readonly List<string> StandInShown = new List<string>();

        private const string DefaultPlacement = "video";
        private static bool showing;

        public static bool IsReady()
        {
            return IsReady(null);
        }

        public static bool IsReady(string placementId)
        {
            return StandInReady && !(showing && LaterRunner.Alive("UnityAds"));
        }

        public static void Show(ShowOptions showOptions)
        {
            Show(null, showOptions);
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Action<ShowResult> callback = showOptions != null ? showOptions.resultCallback : null;
            if (!IsReady(placementId))
            {
                Debug.LogWarning("Advertisement: placement " + (placementId ?? DefaultPlacement) + " is not ready");
                LaterRunner.Later("UnityAds", () => Deliver(callback, ShowResult.Failed));
                return;
            }
            showing = true;
            StandInShown.Add(placementId ?? DefaultPlacement);
            ShowResult result = StandInResult;
            LaterRunner.Later("UnityAds", () =>
            {
                showing = false;
                Deliver(callback, result);
            });
        }

        private static void Deliver(Action<ShowResult> callback, ShowResult result)
        {
            if (callback != null)
            {
                callback(result);
            }
        }
    }
}
