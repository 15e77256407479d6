/*
 * Supplies the banner content address, rebuilt from ServerConfig.uServer on every read, and its
 * folder name.
 */
namespace Mimenia.SDK.BannerRouter
{
	public static class BannerRouterConfig
	{
		public static string serverURL => ServerConfig.uServer + "content/";
		public static readonly string folderName = "twist";
	}
}
