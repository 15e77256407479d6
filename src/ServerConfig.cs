using System;

/// <summary>
/// Address of the profile server (environment variable GAME_SERVER_URL, by default this machine) and request settings.
/// </summary>
public static class ServerConfig
{
	public static string uServer => Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8085/";
	public const string uProfile = "profile";
	public const float REPEAT_TIMEOUT = 5f;
	public const float LOADING_TIMEOUT = 30f;
	public const string Sole = "CityBuilderServer";
}
