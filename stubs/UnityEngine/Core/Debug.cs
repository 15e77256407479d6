// Stand-in of the Unity engine: Debug, logging to the console.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		private static bool s_Logging;

		/// <summary>
		/// Only exceptions get a stack trace here; Unity by default gives each message its script
		/// stack trace.
		/// </summary>
		public static void Log(object message) => Write(LogType.Log, message, "");
		public static void LogWarning(object message) => Write(LogType.Warning, message, "");
		public static void LogError(object message) => Write(LogType.Error, message, "");
		public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args), "");
		public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");

		private static void Write(LogType type, object message, string stackTrace)
		{
			string text = message != null ? message.ToString() : "Null";
			string prefix = type == LogType.Log ? "" : "[" + type + "] ";
			Console.Out.WriteLine(prefix + text);
			if (type == LogType.Exception && stackTrace.Length > 0)
				Console.Out.WriteLine(stackTrace);
			if (s_Logging)
				return;
			s_Logging = true;
			try
			{
				Application.RaiseLog(text, stackTrace, type);
			}
			finally
			{
				s_Logging = false;
			}
		}
	}
}
