// Stand-in for the device notifications plugin: nothing is shown; each call writes a log line.
using UnityEngine;

public static class NotificationsSystem
{
	/// <summary>The last scheduled notification, null when none is pending (tests read it).</summary>
	public static string LastTitle;
	public static string LastMessage;
	public static long LastSeconds;

	public static void NotificationInit()
	{
		Debug.Log("[Notifications] init");
	}

	/// <summary>Cancels the pending notification with this message.</summary>
	public static void CancelNotifications(string message)
	{
		Debug.Log("[Notifications] cancel: " + message);
		if (LastMessage == message)
		{
			LastTitle = null;
			LastMessage = null;
			LastSeconds = 0;
		}
	}

	public static void ScheduleNotification(string title, string message, long secondsFromNow)
	{
		Debug.Log("[Notifications] scheduled in " + secondsFromNow + " s: " + title + " / " + message);
		LastTitle = title;
		LastMessage = message;
		LastSeconds = secondsFromNow;
	}
}
