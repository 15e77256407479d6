using System;
using UnityEngine;

namespace Mimenia.SDK.Tools
{
	/// <summary>
	/// Game time in seconds (Unix time, advancing with the game clock) and time formatting.
	/// </summary>
	public static class Clocks
	{
		private static readonly long start = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - (long)Time.time;

		private static long totalTime;
		private static float totalTimeSetAt;

		public static long time
		{
			get { return start + (long)Time.time; }
		}

		/// <summary>
		/// Seconds played in all sessions.
		/// </summary>
		public static long totalTimeInGame
		{
			get { return totalTime + (long)(Time.time - totalTimeSetAt); }
			set
			{
				totalTime = value;
				totalTimeSetAt = Time.time;
			}
		}

		/// <summary>
		/// "hh:mm:ss".
		/// </summary>
		public static string SecToTime(long _seconds)
		{
			if (_seconds < 0)
				_seconds = 0;
			return string.Format("{0:00}:{1:00}:{2:00}", _seconds / 3600, _seconds / 60 % 60, _seconds % 60);
		}

		/// <summary>
		/// The six digits of "hh:mm:ss" (hours above 99 show as 99).
		/// </summary>
		public static int[] SecToArray(int _seconds)
		{
			if (_seconds < 0)
				_seconds = 0;
			int hours = Math.Min(_seconds / 3600, 99), minutes = _seconds / 60 % 60, seconds = _seconds % 60;
			return new[] { hours / 10, hours % 10, minutes / 10, minutes % 10, seconds / 10, seconds % 10 };
		}
	}
}
