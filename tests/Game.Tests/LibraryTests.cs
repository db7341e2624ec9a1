/*
 * Checks shared library code: the ad interop events and their delivery across threads, the
 * persistent ad-event listener, the mapping of analytics events to both services' printed lines,
 * weighted random picks, the JSON writer and the cooldown timer. Printed engine lines and recorded
 * handler calls are the main evidence; ad reports raised on another thread must arrive on the next
 * frame on the test's own thread. The extern alias lets a separately referenced LitJson package
 * read the writer's text back and supply the exception type matched.
 */
extern alias LitJsonPackage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alrelix;
using FenveFen;
using Xunit;
using Ads = FenveFen.AdsInterop;

namespace Game.Tests
{
	public class LibraryTests : GameTest
	{
		[Fact]
		public void AdPluginReceivesTheGamesCallsWithArguments ()
		{
			var calls = new List<string> ();
			// Each handler records its call as a string, so the whole sequence and its argument
			// values are compared in one assertion.
			Action<bool, bool, bool> init = (a, c, f) => calls.Add ($"init {a} {c} {f}");
			Action<bool> banner = h => calls.Add ("banner " + h), native = h => calls.Add ("native " + h),
				inter = h => calls.Add ("inter " + h), rewarded = h => calls.Add ("rewarded " + h);
			Action hideBanner = () => calls.Add ("hide banner"), hideNative = () => calls.Add ("hide native"),
				disable = () => calls.Add ("disable"), enable = () => calls.Add ("enable");
			Action<Ads.AdPosition, Ads.AdSize> refreshBanner = (p, s) => calls.Add ("refresh banner " + p + " " + s),
				refreshNative = (p, s) => calls.Add ("refresh native " + p + " " + s);
			Ads.OnInitialiseAds += init; Ads.OnShowBannerAd += banner; Ads.OnShowNativeAd += native;
			Ads.OnShowInterstitialAd += inter; Ads.OnShowRewarded += rewarded; Ads.OnHideBannerAd += hideBanner;
			Ads.OnHideNativeAd += hideNative; Ads.OnDisableAds += disable; Ads.OnEnableAds += enable;
			Ads.OnRefreshBannerAd += refreshBanner; Ads.OnRefreshNativeAd += refreshNative;

			Ads.InitialiseAds (true, true, false);
			// ShowBannerAd and ShowRewarded with no argument arrive as False, and sizes print as
			// (width : height).
			Ads.ShowBannerAd ();
			Ads.RefreshBannerAd (Ads.AdPosition.Bottom_Centered, Ads.AdSize.Standard_banner_320x50);
			Ads.HideBannerAd ();
			Ads.ShowNativeAd (true);
			Ads.RefreshNativeAd (Ads.AdPosition.Top_Left, new Ads.AdSize (320, 80));
			Ads.HideNativeAd ();
			Ads.ShowInterstitialAd (true);
			Ads.ShowRewarded ();
			Ads.DisableAds ();
			Ads.EnableAds ();

			// After unsubscribing, the last ShowBannerAd must reach no handler, which is why the
			// expected list ends at enable.
			Ads.OnInitialiseAds -= init; Ads.OnShowBannerAd -= banner; Ads.OnShowNativeAd -= native;
			Ads.OnShowInterstitialAd -= inter; Ads.OnShowRewarded -= rewarded; Ads.OnHideBannerAd -= hideBanner;
			Ads.OnHideNativeAd -= hideNative; Ads.OnDisableAds -= disable; Ads.OnEnableAds -= enable;
			Ads.OnRefreshBannerAd -= refreshBanner; Ads.OnRefreshNativeAd -= refreshNative;
			Ads.ShowBannerAd ();
			Assert.Equal (new[] { "init True True False", "banner False", "refresh banner Bottom_Centered (320 : 50)",
				"hide banner", "native True", "refresh native Top_Left (320 : 80)", "hide native", "inter True",
				"rewarded False", "disable", "enable" }, calls);
		}

		[Fact]
		public void AdSizesCompareByValue ()
		{
			Ads.AdSize size = new Ads.AdSize (320, 50), none = null;
			// Equality is by width and height; Smart_banner equals a 1×1 size, and null equals
			// only null without throwing.
			Assert.True (size == Ads.AdSize.Standard_banner_320x50);
			Assert.False (size != Ads.AdSize.Standard_banner_320x50);
			Assert.True (size != Ads.AdSize.Large_banner_320x100);
			Assert.True (new Ads.AdSize (1, 1) == Ads.AdSize.Smart_banner);
			Assert.True (none == null);
			Assert.False (none != null);
			Assert.False (size == none);
			Assert.True (none != size);
		}

		[Fact]
		public void AdStateCallbacksRunOnTheMainThreadNextFrame ()
		{
			Start ("Menu");
			int main = Environment.CurrentManagedThreadId;
			var calls = new List<string> ();
			// A handler running off the test's thread appends " off main", so the plain expected
			// names prove main-thread delivery.
			Func<string, Action> note = what => () => calls.Add (what + (Environment.CurrentManagedThreadId == main ? "" : " off main"));
			Action[] h = { note ("inter shown"), note ("inter closed"), note ("rewarded shown"), note ("rewarded completed"), note ("rewarded closed") };
			// The plug-in reports from its own thread; handlers subscribed before the frame still hear it.
			Task.Run (() => {
				Ads.InterstitialShown (); Ads.InterstitialClosed ();
				Ads.RewardedShown (); Ads.RewardedCompleted (); Ads.RewardedClosed ();
			}).Wait ();
			Ads.OnInterstitialShown += h[0]; Ads.OnInterstitialClosed += h[1];
			Ads.OnRewardedShown += h[2]; Ads.OnRewardedCompleted += h[3]; Ads.OnRewardedClosed += h[4];
			// Nothing has run yet although the events were raised earlier; one frame delivers all
			// five in raise order.
			Assert.Empty (calls);
			Engine.Frame ();
			Ads.OnInterstitialShown -= h[0]; Ads.OnInterstitialClosed -= h[1];
			Ads.OnRewardedShown -= h[2]; Ads.OnRewardedCompleted -= h[3]; Ads.OnRewardedClosed -= h[4];
			Assert.Equal (new[] { "inter shown", "inter closed", "rewarded shown", "rewarded completed", "rewarded closed" }, calls);
		}

		[Fact]
		public void PersistentListenerKeepsEachNetworksLatestReport ()
		{
			Start ("Menu");
			var listener = AdEventsListener.Instance;
			int main = Environment.CurrentManagedThreadId;
			var heard = new List<string> ();
			Action<string, AdEventsListener.EventSource, bool> hear = (n, s, a) => heard.Add (n + " " + s + " " + a + (Environment.CurrentManagedThreadId == main ? "" : " off main"));
			AdEventsListener.OnAdEvent += hear;
			Assert.False (listener.GetSrcReady (AdEventsListener.EventSource.Banner));
			// The plug-in reports from its own thread; the listener takes the reports in on the next frame.
			Task.Run (() => {
				Ads.BannerEvent ("admob", false);
				Ads.BannerEvent ("unity", true);
				Ads.InterstitialEvent ("admob", true);
				Ads.RewardedEvent ("admob", false);
				Ads.NativeEvent ("unity", true);
			}).Wait ();
			Assert.Empty (heard);
			Engine.Frame ();
			AdEventsListener.OnAdEvent -= hear;
			// A source counts as ready when any network's latest report is: banner has admob false
			// and unity true, rewarded only admob false.
			Assert.True (listener.GetSrcReady (AdEventsListener.EventSource.Banner));
			Assert.True (listener.GetSrcReady (AdEventsListener.EventSource.Interstitial));
			Assert.False (listener.GetSrcReady (AdEventsListener.EventSource.Rewarded));
			Assert.True (listener.GetSrcReady (AdEventsListener.EventSource.Native));
			Assert.Contains ("unity Banner True", heard);
			Assert.Contains ("admob Rewarded False", heard);

			// Reloading Menu keeps the listener; a second one added afterwards prints a warning
			// and goes away, leaving the first as Instance.
			SceneManager.LoadScene ("Menu");
			Engine.Frame ();
			new GameObject ("Second").AddComponent<AdEventsListener> ();
			Engine.Frame ();
			Assert.True (Printed ("[warning] Not allowed multiple instances of AdEventsListener"));
			Assert.Null (UnityEngine.Object.FindObjectsOfType<AdEventsListener> ().SingleOrDefault (l => l != listener));
			Assert.Same (listener, AdEventsListener.Instance);
			// unity's new false replaces its earlier true, so banner is no longer ready while
			// still holding one entry per network, two.
			Ads.BannerEvent ("unity", false);
			Engine.Frame ();
			Assert.False (listener.GetSrcReady (AdEventsListener.EventSource.Banner));
			Assert.Equal (2, listener.GetAdReady (AdEventsListener.EventSource.Banner).Count);
		}

		[Fact]
		public void LevelEndReachesBothServicesWithTypedParameters ()
		{
			Start ("Menu");
			// Debug is on only around this call, so the per-parameter type lines are printed.
			ProjectSettingsManager.settings.analytics_manager_debug = true;
			AnalyticsManager.LogEvent (AnalyticsEvents.LevelComplete, "Type:Arcade;Level:3;Victory:True;Stars:2.5");
			ProjectSettingsManager.settings.analytics_manager_debug = false;
			Assert.True (Printed ("[ga] event LevelComplete / Type:Arcade;Level:3;Victory:True;Stars:2.5 /  / 0"));
			Assert.True (Printed ("[analytics] LevelComplete {Type=Arcade,Level=3,Victory=True,Stars=2.5}"));
			Assert.True (Printed ("[log] AnalyticsManager :: LevelComplete param Type is string"));
			// Numeric values are typed float, the whole number 3 included; Type stays a string.
			Assert.True (Printed ("[log] AnalyticsManager :: LevelComplete param Level is float"));
			Assert.True (Printed ("[log] AnalyticsManager :: LevelComplete param Stars is float"));
		}

		[Fact]
		public void EachEventIsMappedForBothServices ()
		{
			Start ("Menu");
			// Promo events embed the platform name, so it is looked up rather than written out.
			string os = PromoPlugin.ServiceUtils.GetPlatformName (-1);
			var cases = new (AnalyticsEvents e, string message, string ga, string unity)[] {
				(AnalyticsEvents.LogScreen, "Map", "[ga] screen Map", "[analytics] LogScreen {screen=Map}"),
				(AnalyticsEvents.Custom, "hi", "[ga] event Custom / hi /  / 0", "[analytics] Custom {message=hi}"),
				(AnalyticsEvents.Custom, "", null, "[analytics] Custom {message=}"),
				(AnalyticsEvents.StartApplication, "", "[ga] event StartApplication / StartApplication /  / 0", "[analytics] StartApplication {}"),
				(AnalyticsEvents.BannerClicked, "", "[ga] event AdMob Clicks / Banner clicked /  / 0", "[analytics] BannerClicked {}"),
				(AnalyticsEvents.InterstitialClicked, "", "[ga] event AdMob Clicks / Interstitial clicked /  / 0", "[analytics] InterstitialClicked {}"),
				(AnalyticsEvents.OpenPub, "x", $"[ga] event Promo / OpenURL {os}: MoreGames /  / 0", $"[analytics] Promo {{MoreGames {os}=x}}"),
				(AnalyticsEvents.OpenPromo, "site", $"[ga] event Promo / OpenURL {os}: site /  / 0", $"[analytics] Promo {{OpenURL {os}=site}}"),
				(AnalyticsEvents.NeatPlugError, "e1", "[ga] event Ads / NeatPlugError: e1 /  / 0", "[analytics] Ads {NeatPlugError=e1}"),
				(AnalyticsEvents.HomeAdsError, "e2", "[ga] event Ads / HomeAdsError: e2 /  / 0", "[analytics] Ads {HomeAdsError=e2}"),
				(AnalyticsEvents.LevelComplete, "", null, "[analytics] LevelComplete {}"),
				// Empty keys or values and empty segments are dropped; only the first colon splits.
				(AnalyticsEvents.LevelComplete, "t:1:2;:5;k:;;n:-0.5;", "[ga] event LevelComplete / t:1:2;:5;k:;;n:-0.5; /  / 0", "[analytics] LevelComplete {t=1:2,n=-0.5}"),
			};
			foreach (var c in cases) {
				Engine.Lines.Clear ();
				AnalyticsManager.LogEvent (c.e, c.message);
				// A null ga entry means no [ga] line may be printed, so only the unity line is
				// expected.
				Assert.Equal (new[] { c.ga, c.unity }.Where (l => l != null), Engine.Lines);
			}
		}

		[Fact]
		public void WeightedPicksFollowTheWeights ()
		{
			Engine.Reset ();
			float[] weights = { 1, 2, 3, 4 };
			float[] lookups = WeightedRandom.CalcLookups (weights);
			// Lookups are running sums over the total: 1, 3, 6, 10 over 10 give 0.1, 0.3, 0.6, 1.
			Assert.Equal (new[] { 0.1, 0.3, 0.6, 1 }, lookups.Select (l => Math.Round (l, 5)));
			int[] drawn = new int[4], precalculated = new int[4];
			for (int i = 0; i < 20000; i++) {
				drawn[WeightedRandom.RandomW (weights)]++;
				precalculated[WeightedRandom.PrecalculatedRandomW (lookups)]++;
			}
			for (int i = 0; i < 4; i++) {
				// Each index's share of 20000 draws must be within 0.01 of weight/10, e.g. index 3
				// between 0.39 and 0.41, for both the direct and the precalculated pick.
				Assert.InRange (drawn[i] / 20000f, weights[i] / 10 - 0.01f, weights[i] / 10 + 0.01f);
				Assert.InRange (precalculated[i] / 20000f, weights[i] / 10 - 0.01f, weights[i] / 10 + 0.01f);
			}
		}

		[Fact]
		public void WeightedEdgeTables ()
		{
			Engine.Reset ();
			// An empty table gives -1; a single weight gives index 0.
			Assert.Equal (-1, WeightedRandom.RandomW (new float[0]));
			Assert.Equal (-1, WeightedRandom.PrecalculatedRandomW (new float[0]));
			Assert.Equal (0, WeightedRandom.RandomW (new float[] { 5 }));
			// Zero weights are never picked; the two equal weights split 2000 draws near half
			// each, 900 to 1100.
			var picks = Enumerable.Range (0, 2000).Select (_ => WeightedRandom.RandomW (new float[] { 0, 2, 0, 0, 2 })).ToList ();
			Assert.Equal (new[] { 1, 4 }, picks.Distinct ().OrderBy (i => i));
			Assert.InRange (picks.Count (i => i == 1), 900, 1100);
		}

		[Fact]
		public void JsonWriterWritesValidJsonAndFloatsThatReadBack ()
		{
			var w = new LitJson.JsonWriter ();
			w.WriteObjectStart ();
			w.WritePropertyName ("name");
			w.Write ("a\"b\\c\n\t\u00e9/");
			w.WritePropertyName ("list");
			w.WriteArrayStart ();
			w.Write (1); w.Write (2.5); w.Write (true); w.Write ((string)null); w.Write (7L);
			w.WriteArrayEnd ();
			w.WritePropertyName ("o");
			w.WriteObjectStart ();
			w.WriteObjectEnd ();
			w.WriteObjectEnd ();
			string text = w.ToString ();
			// Quote, backslash, newline and tab are escaped, é as the escape u00E9 in upper-case
			// hex, and / left as is; a null string writes null and a long writes plainly.
			Assert.Equal ("{\"name\":\"a\\\"b\\\\c\\n\\t\\u00E9/\",\"list\":[1,2.5,true,null,7],\"o\":{}}", text);
			Assert.Equal ("a\"b\\c\n\t\u00e9/", (string)LitJsonPackage::LitJson.JsonMapper.ToObject (text)["name"]);

			// Extremes, float.MaxValue and the smallest subnormal float.Epsilon included, must
			// survive writing, reading as double and casting back to float exactly.
			float[] floats = { 1E-38f, 1.5E+20f, -3.25E-7f, 0.1f, float.MaxValue, float.Epsilon };
			w = new LitJson.JsonWriter ();
			w.WriteArrayStart ();
			foreach (float f in floats)
				w.Write (f);
			w.WriteArrayEnd ();
			var back = LitJsonPackage::LitJson.JsonMapper.ToObject (w.ToString ());
			Assert.Equal (floats, Enumerable.Range (0, floats.Length).Select (i => (float)(double)back[i]));
		}

		[Fact]
		public void JsonWriterPrettyPrintsWithItsIndent ()
		{
			var w = new LitJson.JsonWriter ();
			w.PrettyPrint = true;
			w.IndentValue = 2;
			w.WriteObjectStart ();
			w.WritePropertyName ("a");
			w.Write (1);
			w.WritePropertyName ("b");
			w.WriteArrayStart ();
			w.Write (true);
			w.Write ("x");
			w.WriteArrayEnd ();
			w.WriteObjectEnd ();
			// Pretty output starts with a newline, indents IndentValue spaces per level and, for
			// these one-letter names, puts three spaces after each colon.
			Assert.Equal ("\n{\n  \"a\":   1,\n  \"b\":   [\n    true,\n    \"x\"\n  ]\n}", w.ToString ());
		}

		[Fact]
		public void JsonWriterThrowsOnStructureErrorsWhenValidating ()
		{
			var faults = new (Action<LitJson.JsonWriter> write, string message)[] {
				(w => w.Write (1), "Can't add a value here"),
				(w => { w.WriteObjectStart (); w.Write (1); }, "Can't add a value here"),
				(w => { w.WriteObjectStart (); w.WriteArrayStart (); }, "Expected a property"),
				(w => { w.WriteArrayStart (); w.WritePropertyName ("a"); }, "Can't add a property here"),
				(w => { w.WriteObjectStart (); w.WritePropertyName ("a"); w.WriteObjectEnd (); }, "Can't close an object here"),
				(w => { w.WriteObjectStart (); w.WriteArrayEnd (); }, "Can't close an array here"),
				(w => { w.WriteArrayStart (); w.WriteArrayEnd (); w.WriteArrayStart (); }, "A complete JSON symbol has already been written"),
			};
			// Each fault runs on a fresh validating writer and must throw the package's
			// JsonException with exactly this message.
			foreach (var f in faults)
				Assert.Equal (f.message, Assert.Throws<LitJsonPackage::LitJson.JsonException> (() => f.write (new LitJson.JsonWriter ())).Message);

			var loose = new LitJson.JsonWriter ();
			// With Validate off a value inside an object goes through unchecked; Reset clears text
			// and nesting so the writer can be reused under validation.
			loose.Validate = false;
			loose.WriteObjectStart (); loose.Write (1); loose.WriteObjectEnd ();
			Assert.Equal ("{1}", loose.ToString ());
			loose.Reset ();
			loose.Validate = true;
			loose.WriteArrayStart (); loose.WriteArrayEnd ();
			Assert.Equal ("[]", loose.ToString ());
		}

		[Fact]
		public void CooltimerCallsBackOnceThenRemovesItself ()
		{
			Engine.Reset ();
			var door = new GameObject ("Door");
			int fired = 0;
			// Set attaches a timer component to the transform: 0.44 s is too early, 0.54 s fires
			// once and removes the component, and another second fires nothing.
			Cooltimer.Set (door.transform, 0.5f, () => fired++);
			Run (0.44f);
			Assert.Equal (0, fired);
			Run (0.1f);
			Assert.Equal (1, fired);
			Assert.Null (door.GetComponent<Cooltimer> ());
			Run (1);
			Assert.Equal (1, fired);
		}

		[Fact]
		public void CooltimerSetAgainRestartsWithTheNewCallback ()
		{
			Engine.Reset ();
			var door = new GameObject ("Door");
			var fired = new List<string> ();
			var timer = Cooltimer.Set (door.transform, 0.5f, () => fired.Add ("first"));
			Run (0.3f);
			// Setting again after 0.3 s returns the same component and restarts the 0.5 s with the
			// new callback: nothing by 0.7 s, only second by 0.9 s.
			Assert.Same (timer, Cooltimer.Set (door.transform, 0.5f, () => fired.Add ("second")));
			Run (0.4f);
			Assert.Empty (fired);
			Run (0.2f);
			Assert.Equal (new[] { "second" }, fired);
		}
	}
}
