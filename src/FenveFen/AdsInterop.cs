/*
 * Static hub that connects game code with whatever ad implementation subscribes to its events.
 * Game code calls the init, show, hide, refresh, enable and disable methods, and each one raises a
 * matching event that the ad implementation handles. The ad implementation reports back in two
 * ways. Shown, closed and completed callbacks are queued onto the main thread through
 * UnityMainThreadDispatcher. Per-network availability reports, by contrast, are raised straight
 * away on the caller's thread. Every raise first checks for null, so calling a method with no
 * subscriber does nothing. AdSize and AdPosition describe where a banner or native ad goes and how
 * big it is.
 */
using UnityEngine;

using AdmobAdLib;

namespace FenveFen
{
    public static class AdsInterop
    {
        /// <summary>
        /// The three bools arrive in the order InitialiseAds receives them: ads_enabled,
        /// children_tagged, for_families.
        /// </summary>
        public static event System.Action<bool, bool, bool> OnInitialiseAds;

        /// <summary>
        /// The bool carries show_home_ads from ShowInterstitialAd; the same applies to the
        /// rewarded, banner and native show events below.
        /// </summary>
        public static event System.Action<bool> OnShowInterstitialAd;

        public static event System.Action<bool> OnShowRewarded;

        public static event System.Action<bool> OnShowBannerAd;

        public static event System.Action<bool> OnShowNativeAd;

        public static event System.Action OnHideBannerAd;

        public static event System.Action OnHideNativeAd;

        /// <summary>
        /// Carries the new placement and size for a banner; OnRefreshNativeAd below does the same
        /// for native ads.
        /// </summary>
        public static event System.Action<AdPosition, AdSize> OnRefreshBannerAd;

        public static event System.Action<AdPosition, AdSize> OnRefreshNativeAd;

        public static event System.Action OnDisableAds;

        public static event System.Action OnEnableAds;

        //callbacks for ad state
        public static event System.Action OnInterstitialShown;

        public static event System.Action OnInterstitialClosed;

        public static event System.Action OnRewardedShown;

        public static event System.Action OnRewardedCompleted;

        public static event System.Action OnRewardedClosed;

        /// <summary>
        /// The string is the network name and the bool says whether an ad is available;
        /// AdEventsListener subscribes to all four of these events.
        /// </summary>
        public static event System.Action<string, bool> OnBannerEvent;
        public static event System.Action<string, bool> OnInterstitialEvent;
        public static event System.Action<string, bool> OnRewardedEvent;
        public static event System.Action<string, bool> OnNativeEvent;

        /// <summary>
        /// Width and height are public mutable fields, and the presets are shared static instances,
        /// so writing w or h on a preset changes it for every user.
        /// </summary>
        public class AdSize
        {
            public int w;
            public int h;

            public AdSize(int w, int h) { this.w = w; this.h = h; }

            public static AdSize Smart_banner = new AdSize(1, 1);
            public static AdSize Standard_banner_320x50 = new AdSize(320, 50);
            public static AdSize Large_banner_320x100 = new AdSize(320, 100);
            public static AdSize IAB_medium_rectangle_300x250 = new AdSize(300, 250);
            public static AdSize IAB_fullsize_banner_468x60 = new AdSize(468, 60);
            public static AdSize IAB_leaderboard_728x90 = new AdSize(728, 90);
            public static AdSize IAB_SkyScraper_160x600 = new AdSize(160, 600);
            public static AdSize Native_banner_minimal_320x80 = new AdSize(320, 80);

            /// <summary>
            /// Equals and GetHashCode keep reference behaviour, while == and != compare w and h. So
            /// new AdSize(320, 50) == Standard_banner_320x50 is true, but Equals on the same pair
            /// is false and the two count as different dictionary keys.
            /// </summary>
            public override bool Equals(object obj)
            {
                return base.Equals(obj);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// Standard_banner_320x50 prints as "(320 : 50)".
            /// </summary>
            public override string ToString()
            {
                return "(" + this.w + " : " + this.h + ")";
            }

            /// <summary>
            /// Two nulls are equal, exactly one null is unequal, and otherwise the sizes match only
            /// when both w and h match.
            /// </summary>
            public static bool operator ==(AdSize s1, AdSize s2)
            {
                bool is_equal = false;

                if (object.ReferenceEquals(s1, null) && object.ReferenceEquals(s2, null))
                {
                    is_equal = true;
                }
                else if (!object.ReferenceEquals(s1, null) && !object.ReferenceEquals(s2, null))
                {
                    is_equal = (s1.w == s2.w && s1.h == s2.h);
                }

                return is_equal;
            }

            public static bool operator !=(AdSize s1, AdSize s2)
            {
                // Starts true so that the case with exactly one null side stays not-equal.
                bool not_equal = true;

                if (object.ReferenceEquals(s1, null) && object.ReferenceEquals(s2, null))
                {
                    not_equal = false;
                }
                else if (!object.ReferenceEquals(s1, null) && !object.ReferenceEquals(s2, null))
                {
                    not_equal = (s1.w != s2.w || s1.h != s2.h);
                }

                return not_equal;
            }
        }

        public enum AdPosition
        {
            Top_Centered,
            Top_Left,
            Top_Right,
            Bottom_Centered,
            Bottom_Left,
            Bottom_Right,
            Middle_Centered,
            Middle_Left,
            Middle_Right,
            Undefined
        }

        //init
        public static void InitialiseAds(bool ads_enabled, bool children_tagged, bool for_families)
        {
            if(OnInitialiseAds != null)
                OnInitialiseAds(ads_enabled, children_tagged, for_families);
        }

        //show
        public static void ShowBannerAd(bool show_home_ads = false)
        {
            if (OnShowBannerAd != null)
                OnShowBannerAd(show_home_ads);
        }

        public static void HideBannerAd()
        {
            if (OnHideBannerAd != null)
                OnHideBannerAd();
        }

        public static void RefreshBannerAd(AdPosition ad_pos, AdSize ad_size)
        {
            if (OnRefreshBannerAd != null)
                OnRefreshBannerAd(ad_pos, ad_size);
        }

        public static void ShowNativeAd(bool show_home_ads = false)
        {
            if (OnShowNativeAd != null)
                OnShowNativeAd(show_home_ads);
        }

        public static void HideNativeAd()
        {
            if (OnHideNativeAd != null)
                OnHideNativeAd();
        }

        public static void RefreshNativeAd(AdPosition ad_pos, AdSize ad_size)
        {
            if (OnRefreshNativeAd != null)
                OnRefreshNativeAd(ad_pos, ad_size);
        }

        public static void ShowInterstitialAd(bool show_home_ads = false)
        {
            if (OnShowInterstitialAd != null)
                OnShowInterstitialAd(show_home_ads);
        }

        public static void ShowRewarded(bool show_home_ads = false)
        {
            if (OnShowRewarded != null)
                OnShowRewarded(show_home_ads);
        }

        //disable/enable all ads
        public static void DisableAds()
        {
            if (OnDisableAds != null)
                OnDisableAds();
        }

        public static void EnableAds()
        {
            if (OnEnableAds != null)
                OnEnableAds();
        }

        //ad state
        public static void InterstitialShown()
        {
            // Queued rather than raised directly, so the plugin may call this from any thread
            // while subscribers run on the main thread. The other state methods below follow the
            // same pattern.
            UnityMainThreadDispatcher.Instance.Enqueue(() => Task_InterstitialShown());
        }

        /// <summary>
        /// The null check happens when the queued task runs, so a handler subscribed after
        /// InterstitialShown was called but before dispatch still receives it.
        /// </summary>
        static void Task_InterstitialShown()
        {
            if (OnInterstitialShown != null)
                OnInterstitialShown();
        }

        public static void InterstitialClosed()
        {
            UnityMainThreadDispatcher.Instance.Enqueue(() => Task_InterstitialClosed());
        }

        static void Task_InterstitialClosed()
        {
            if (OnInterstitialClosed != null)
                OnInterstitialClosed();
        }

        public static void RewardedShown()
        {
            UnityMainThreadDispatcher.Instance.Enqueue(() => Task_RewardedShown());
        }

        static void Task_RewardedShown()
        {
            if (OnRewardedShown != null)
                OnRewardedShown();
        }

        public static void RewardedCompleted()
        {
            UnityMainThreadDispatcher.Instance.Enqueue(() => Task_RewardedCompleted());
        }

        static void Task_RewardedCompleted()
        {
            if (OnRewardedCompleted != null)
                OnRewardedCompleted();
        }

        public static void RewardedClosed()
        {
            UnityMainThreadDispatcher.Instance.Enqueue(() => Task_RewardedClosed());
        }

        static void Task_RewardedClosed()
        {
            if (OnRewardedClosed != null)
                OnRewardedClosed();
        }

        //report if net is available
        public static void BannerEvent(string net, bool available)
        {
            // Raised directly on the calling thread, unlike the state callbacks above, so handlers
            // run on whatever thread the plugin reports from; AdEventsListener queues its work on
            // the main thread.
            if (OnBannerEvent != null)
                OnBannerEvent(net, available);
        }

        /// <summary>
        /// Like BannerEvent, this is raised on the caller's thread without queuing; the rewarded
        /// and interstitial versions below behave the same way.
        /// </summary>
        public static void NativeEvent(string net, bool available)
        {
			if (OnNativeEvent != null)
				OnNativeEvent(net, available);
        }

        public static void RewardedEvent(string net, bool available)
        {
            if (OnRewardedEvent != null)
                OnRewardedEvent(net, available);
        }

        public static void InterstitialEvent(string net, bool available)
        {
            if (OnInterstitialEvent != null)
                OnInterstitialEvent(net, available);
        }
    }
}
