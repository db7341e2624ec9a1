/*
 * Lists the kinds of analytics event as enum values, numbered from zero in order.
 */
namespace FenveFen
{
	public enum AnalyticsEvents
	{
		LogScreen,
		Custom,
		StartApplication,
		CloseApplication,
		BannerClicked,
		InterstitialClicked,
		OpenPub,
		OpenPromo,
		NeatPlugError,
		HomeAdsError,
		LevelComplete,
	}
}
