/*
 * Constant build and store settings, with the platform taken from Game.
 */
namespace Mimenia.SDK.Config
{
	/// <summary>
	/// Build and store settings.
	/// </summary>
	public static class BundleManager
	{
		public const PlatformTypes platform = Game.platform;
		public const string publicMarketKey = "";
		public const bool isAmazon = false;

		public static string AppLink()
		{
			// Store page link built from the current bundle identifier.
			return "https://play.google.com/store/apps/details?id=" + CurrentBundle.identifier;
		}
	}
}
