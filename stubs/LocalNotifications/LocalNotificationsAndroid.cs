// Stand-in for the local notifications plugin's LocalNotificationsAndroid and
// LocalNotificationAndroid (the device's notification service is not rebuilt here). Notifications
// are kept in memory: scheduled ones are listed in the log, received ones are those a test puts in
// received.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LocalNotificationAndroid
{
	public string alertTitle;
	public string alertBody;
	public string tickerText;
	public DateTime fireDate;
	public Hashtable userInfo;
}

public static class LocalNotificationsAndroid
{
	public static List<LocalNotificationAndroid> scheduled = new List<LocalNotificationAndroid>();
	public static List<LocalNotificationAndroid> received = new List<LocalNotificationAndroid>();

	public static void ScheduleLocalNotification(LocalNotificationAndroid notification)
	{
		scheduled.Add(notification);
		Debug.Log("LocalNotifications: scheduled \"" + notification.alertBody + "\" at " + notification.fireDate);
	}

	public static LocalNotificationAndroid[] GetAllRecievedLocalNotifications()
	{
		return received.ToArray();
	}

	public static void CancelAllLocalNotifications()
	{
		scheduled.Clear();
	}

	public static void ClearLocalNotifications()
	{
		received.Clear();
	}
}
