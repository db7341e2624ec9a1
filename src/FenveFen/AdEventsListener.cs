/*
 * Records, for each ad kind, which ad networks last reported an ad as loaded, and rebroadcasts
 * every such report to the rest of the game. Awake keeps a single instance alive across scene
 * loads and hooks its four handlers onto AdsInterop's availability events. A plugin report reaches
 * one of those handlers, which queues AdEvent on the main thread through
 * UnityMainThreadDispatcher. AdEvent stores the status in the dictionary for that ad kind and then
 * invokes OnAdEvent. GetSrcReady and GetAdReady read the same dictionaries, so their answers
 * reflect every report that has already been dispatched.
 */
using System.Collections.Generic;
using UnityEngine;
using AdmobAdLib;

namespace FenveFen
{
    //single purpose of class is to listen to ad events and fire event
    //so that other script can listen
    public class AdEventsListener : MonoBehaviour
    {
        /// <summary>
        /// Selects which of the four status dictionaries GetAdReady hands back; it is also passed
        /// to OnAdEvent subscribers so they can tell ad kinds apart.
        /// </summary>
        public enum EventSource { Banner, Interstitial, Rewarded, Native}
        /// <summary>
        /// A plain static delegate rather than an event, so subscribers must use += because a plain
        /// assignment would replace every other handler. It is invoked only after the status is
        /// stored, so a handler that calls GetSrcReady already sees the new value.
        /// </summary>
        public static System.Action<string, EventSource, bool> OnAdEvent;

        /// <summary>
        /// Set by the first Awake and used as the single shared listener; later copies destroy
        /// themselves instead of replacing it.
        /// </summary>
        public static AdEventsListener Instance;

        //key = net name, value buffered loaded status
        Dictionary<string, bool> banner_ready       = new Dictionary<string, bool>();
        /// <summary>
        /// These dictionaries are written only by AdEvent on the main thread, and entries are never
        /// removed, so a network keeps its last reported status.
        /// </summary>
        Dictionary<string, bool> interstitial_ready = new Dictionary<string, bool>();
        Dictionary<string, bool> native_ready       = new Dictionary<string, bool>();
        Dictionary<string, bool> rewarded_ready     = new Dictionary<string, bool>();

        /// <summary>
        /// The first instance claims Instance, survives scene changes and subscribes. Any later
        /// copy destroys its own GameObject without subscribing, which prevents each report from
        /// being stored and announced twice.
        /// </summary>
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);

                Subscribe();
            }
            else
            {
                Debug.LogWarning("Not allowed multiple instances of AdEventsListener");
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Adds one handler per ad kind; each handler differs only in the EventSource it passes to
        /// AdEvent.
        /// </summary>
        void Subscribe()
        {
            AdsInterop.OnBannerEvent        += AdsInterop_OnBannerEvent;
            AdsInterop.OnInterstitialEvent  += AdsInterop_OnInterEvent;
            AdsInterop.OnNativeEvent        += AdsInterop_OnNativeEvent;
            AdsInterop.OnRewardedEvent      += AdsInterop_OnRewardedEvent;
        }

        /// <summary>
        /// Removes exactly the four handlers that Subscribe adds.
        /// </summary>
        void Unsubscribe()
        {
            AdsInterop.OnBannerEvent        -= AdsInterop_OnBannerEvent;
            AdsInterop.OnInterstitialEvent  -= AdsInterop_OnInterEvent;
            AdsInterop.OnNativeEvent        -= AdsInterop_OnNativeEvent;
            AdsInterop.OnRewardedEvent      -= AdsInterop_OnRewardedEvent;
        }

        //Unity events from ad_plugins, which may report from their own thread: the status is kept
        //and announced on the main thread
        void AdsInterop_OnRewardedEvent(string net, bool available)
        {
            // The lambda captures net and available, so the queued call uses the values from this
            // particular report even though it runs later.
            UnityMainThreadDispatcher.Instance.Enqueue(() => AdEvent(net, EventSource.Rewarded, available));
        }

        void AdsInterop_OnNativeEvent(string net, bool available)
        {
            UnityMainThreadDispatcher.Instance.Enqueue(() => AdEvent(net, EventSource.Native, available));
        }

        void AdsInterop_OnInterEvent(string net, bool available)
        {
            UnityMainThreadDispatcher.Instance.Enqueue(() => AdEvent(net, EventSource.Interstitial, available));
        }

        void AdsInterop_OnBannerEvent(string net, bool available)
        {
            UnityMainThreadDispatcher.Instance.Enqueue(() => AdEvent(net, EventSource.Banner, available));
        }

        /// <summary>
        /// Runs on the main thread. For example, a banner report ("netA", true) followed by
        /// ("netA", false) leaves banner_ready["netA"] set to false, and both reports are
        /// announced.
        /// </summary>
        void AdEvent(string net, EventSource src, bool available)
        {
            //mark ad status
            Dictionary<string, bool> ad_ready = GetAdReady(src);
            // Add throws on a key that is already present, so a network that has reported before
            // is overwritten through the indexer instead.
            if(!ad_ready.ContainsKey(net))
            {
                ad_ready.Add(net, available);
            }
            else
            {
                ad_ready[net] = available;
            }

            //notify
            if(OnAdEvent != null)
                OnAdEvent(net, src, available);
        }

        /// <summary>
        /// return true if one of the nets for src is available
        /// </summary>
        /// <returns></returns>
        public bool GetSrcReady(EventSource src)
        {
            // Stays false when the dictionary is empty, meaning no network has reported yet.
            bool ready = false;

            Dictionary<string, bool> ad_ready = GetAdReady(src);
            // Stops at the first network marked true; for example, {netA: false, netB: true}
            // returns true when it reaches netB.
            foreach(var kvp in ad_ready)
            {
                if(kvp.Value)
                {
                    ready = true;
                    break;
                }
            }

            return ready;
        }

        /// <summary>
        /// Returns the live stored dictionary rather than a copy, so any change a caller makes to
        /// it alters the recorded status.
        /// </summary>
        public Dictionary<string, bool> GetAdReady(EventSource src)
        {
            // This fresh empty dictionary is returned only for a src value outside the four named
            // cases, such as an integer cast to EventSource.
            Dictionary<string, bool> ad_ready = new Dictionary<string, bool>();
            switch (src)
            {
                case EventSource.Banner : ad_ready = banner_ready; break;
                case EventSource.Interstitial: ad_ready = interstitial_ready; break;
                case EventSource.Native     : ad_ready = native_ready; break;
                case EventSource.Rewarded  : ad_ready = rewarded_ready; break;
            }

            return ad_ready;
        }
    }
}
