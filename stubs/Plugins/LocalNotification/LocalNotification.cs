// Stand-in for the Android local notifications plug-in: schedules are kept in a list and logged.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
	public enum NotificationExecuteMode
	{
		Inexact,
		Exact,
		ExactAndAllowWhileIdle
	}

	public class Scheduled
	{
		public int id;
		public long delay;
		public string title;
		public string message;
	}

	public static readonly List<Scheduled> Notifications = new List<Scheduled>();

	/// <summary>
	/// bgColor, sound, vibrate, lights, bigIcon and executeMode are ignored; Android gets nothing.
	/// </summary>
	public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon, NotificationExecuteMode executeMode)
	{
		Notifications.RemoveAll(n => n.id == id);
		Notifications.Add(new Scheduled { id = id, delay = delay, title = title, message = message });
		Debug.Log("LocalNotification #" + id + " in " + delay + " s: " + title + ": " + message);
	}
}
