// Stand-in for the device's local notifications (reminders the system shows while the app is away): nothing reaches a device; it keeps and prints what it was asked.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class LocalNotifications
{
    public struct Notification
    {
        public string Title;
        public string Message;
        public DateTime Date;
    }

    /// <summary>The reminders asked for and not cancelled, in the order asked.</summary>
    public static readonly List<Notification> Scheduled = new List<Notification>();

    public static void Schedule(string title, string message, DateTime date)
    {
        Scheduled.Add(new Notification { Title = title, Message = message, Date = date });
        Debug.Log("LocalNotifications: scheduled \"" + title + ": " + message + "\" for " + date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
    }

    public static void PresentNow(string title, string message)
    {
        Debug.Log("LocalNotifications: shown \"" + title + ": " + message + "\"");
    }

    public static void CancelAll()
    {
        Debug.Log("LocalNotifications: cancelled " + Scheduled.Count);
        Scheduled.Clear();
    }
}
