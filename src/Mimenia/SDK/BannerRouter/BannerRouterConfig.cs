namespace Mimenia.SDK.BannerRouter
{
	public static class BannerRouterConfig
	{
		public static readonly string serverURL = "http://content.example/content/";
		public static readonly string folderName = "twist";
	}
}
