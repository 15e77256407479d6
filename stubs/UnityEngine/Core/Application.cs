// Stand-in of the Unity engine: Application, SystemInfo and Screen of an Android device.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		Android = 11
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static string s_PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "persistent");
		internal static bool s_QuitRequested;

		public static event LogCallback logMessageReceived;

		public static bool isPlaying => true;
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(s_PersistentDataPath);
				return s_PersistentDataPath;
			}
		}

		/// <summary>
		/// Only logs and sets s_QuitRequested, where a Unity player closes.
		/// </summary>
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			s_QuitRequested = true;
		}

		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

		/// <summary>
		/// Only logs, where Unity loads the scene at that build index.
		/// </summary>
		public static void LoadLevel(int index) => Debug.Log("Application.LoadLevel: " + index);

		internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier => "standin-" + Environment.MachineName.ToLowerInvariant();
		public static string deviceModel => "Stand-in Android device";
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed size, unlike Unity, which reports the device's screen.
		/// </summary>
		public static int width => 1920;
		public static int height => 1080;
	}
}
