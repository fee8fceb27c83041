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
            return StandInReady && !(showing && AdsRunner.Alive);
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
                AdsRunner.Later(() => Deliver(callback, ShowResult.Failed));
                return;
            }
            showing = true;
            StandInShown.Add(placementId ?? DefaultPlacement);
            ShowResult result = StandInResult;
            AdsRunner.Later(() =>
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

    /// <summary>Hidden persistent behaviour that runs queued ad results on a later frame.</summary>
    internal sealed class AdsRunner : MonoBehaviour
    {
        private static AdsRunner runner;
        private static readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

        public static bool Alive
        {
            get { return runner != null; }
        }

        public static void Later(Action action)
        {
            if (runner == null)
            {
                queue.Clear();
                GameObject go = new GameObject("UnityAds (stand-in)");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<AdsRunner>();
            }
            queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
        }

        private void Update()
        {
            List<KeyValuePair<int, Action>> due = queue.FindAll(p => p.Key < Time.frameCount);
            queue.RemoveAll(p => p.Key < Time.frameCount);
            foreach (KeyValuePair<int, Action> p in due)
            {
                try
                {
                    p.Value();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
