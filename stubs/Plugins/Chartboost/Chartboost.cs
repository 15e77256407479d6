// Stand-in for the Chartboost Unity SDK: initialised, but no interstitial or More Apps page is ever available.
namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation();
	}

	public static class CBExternal
	{
		public static bool Initialized
		{
			get { return true; }
		}

		public static bool onBackPressed()
		{
			return false;
		}
	}

	public static class Chartboost
	{
		public static void cacheInterstitial(CBLocation location)
		{
		}

		public static bool hasInterstitial(CBLocation location)
		{
			return false;
		}

		public static void showInterstitial(CBLocation location)
		{
		}

		public static void cacheMoreApps(CBLocation location)
		{
		}

		public static bool hasMoreApps(CBLocation location)
		{
			return false;
		}

		public static void showMoreApps(CBLocation location)
		{
		}
	}
}
