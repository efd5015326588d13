/*
 * Schedules local notifications when the app is paused and cancels all of them on start and on
 * resume, so notifications are pending only while the app is in the background. Each configured
 * event supplies a fire time, either as an offset from now or as a fixed date, and a message taken
 * from a localization key or from a test string. The static title is localized once in Start and
 * is shared by every scheduling and present call. The static enable flag, set through
 * EnableNotifications, blocks scheduling only; cancelling always runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NotificationsHandler : MonoBehaviour
{
	public static string m_AndroidTitle;
	public static string m_AndroidTitleKey = "ParlourLabel";

	public string m_PetLeavingLocKey = string.Empty;

	public List<C_NotificationEvent> m_NotificationEvents = new List<C_NotificationEvent>();

	/// <summary>
	/// Static, so one setting covers every handler instance; it defaults to true until
	/// EnableNotifications changes it.
	/// </summary>
	static bool m_IsEnabled = true;

	public enum eNotificationTimeType
	{
		SetDate,
		AddToCurrentDate
	}

	// Use this for initialization
	void Start ()
	{
		// ScheduleNotification and PresentNotificationNow both read this title, so it needs to be
		// set before either one runs.
		m_AndroidTitle = Localization.Localize(m_AndroidTitleKey);

		Debug.Log("-->Started app, so cancelling local notifications (they'll be set again when closing the app)");

		CancelAllLocalNotifications();
	}

	[System.Serializable]
	public class C_NotificationEvent
	{
		public eNotificationTimeType m_TimeType;

		public int m_Year;
		public int m_Month;
		public int m_Day;
		public int m_Hour;
		public int m_Minute;
		public int m_Second;
		public string m_LocalizedMessageKey;
		public string m_TestMessage;
	}

	public static void EnableNotifications(bool inEnable)
	{
		m_IsEnabled = inEnable;
		Debug.Log("Set notifications to: " + inEnable);
	}

	// Pause notifications if the app goes out and set notifications if the app closes.
	public void OnApplicationPause(bool bDidPause)
	{
		// True means the app is going to the background; false means it has come back.
		if (bDidPause)
		{
			//The app will be closed, so add the notifcation events.
			if (!m_IsEnabled)
			{
				Debug.Log("-->Notifications are not active so not setting any.");
				return;
			}

			Debug.Log("-->Closing app, so setting up notifications");
			for (int notificationIndex = 0; notificationIndex < m_NotificationEvents.Count; notificationIndex++)
			{
				C_NotificationEvent notificationItem = m_NotificationEvents[notificationIndex];

				string messageString = string.Empty;
				DateTime date = DateTime.Now;
				// Offsets are added one unit at a time. For example, Day 1 and Hour 2 at 10:00
				// give 12:00 on the next day, and negative values move the time back.
				if (notificationItem.m_TimeType == eNotificationTimeType.AddToCurrentDate)
				{
					date = date.AddYears(notificationItem.m_Year);
					date = date.AddMonths(notificationItem.m_Month);
					date = date.AddDays(notificationItem.m_Day);
					date = date.AddHours(notificationItem.m_Hour);
					date = date.AddMinutes(notificationItem.m_Minute);
					date = date.AddSeconds(notificationItem.m_Second);
				}
				else if (notificationItem.m_TimeType == eNotificationTimeType.SetDate)
				{
					// The fields are used as absolute values here, so Month or Day left at zero
					// makes the DateTime constructor throw.
					date = new DateTime(notificationItem.m_Year, notificationItem.m_Month, notificationItem.m_Day, notificationItem.m_Hour, notificationItem.m_Minute, notificationItem.m_Second);
				}

				//Get the message string.
				if (!string.IsNullOrEmpty(notificationItem.m_LocalizedMessageKey))
				{
					messageString = Localization.Localize(notificationItem.m_LocalizedMessageKey);
				}
				else if (!string.IsNullOrEmpty(notificationItem.m_TestMessage))
				{
					messageString = notificationItem.m_TestMessage;
				}

				if (!string.IsNullOrEmpty(messageString))
				{
					ScheduleNotification(messageString, date);
				}
			}
		}
		else
		{
			//The app was opened again, so cancel notifications.
			Debug.Log("-->Unpausing app, so cancelling local notifications");
			// Cancelling on resume clears everything that was scheduled at pause, so notifications
			// only fire while the app is away.
			CancelAllLocalNotifications();
		}
	}

	// Update is called once per frame
	void Update () 
	{
	}

	public static void PresentNotificationNow(string inMessage)
	{
		LocalNotifications.PresentNow(m_AndroidTitle, inMessage);
	}

	public static void ScheduleNotification(string inMessage, System.DateTime inDate)
	{
		LocalNotifications.Schedule(m_AndroidTitle, inMessage, inDate);
	}

	public static void CancelAllLocalNotifications()
	{
		LocalNotifications.CancelAll();
	}
}
