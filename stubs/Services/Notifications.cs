// Stand-in for the local notifications plugin (the phone's notification service, not available here): prints and keeps what would be shown.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Notifications
{
    public struct Scheduled
    {
        public DateTime when;
        public string title;
        public string message;
    }

    public static readonly List<Scheduled> scheduled = new List<Scheduled>();

    public static void Schedule(DateTime when, string title, string message, bool silent)
    {
        scheduled.Add(new Scheduled { when = when, title = title, message = message });
        Debug.Log("Notification at " + when.ToString("yyyy-MM-dd HH:mm:ss") + (silent ? " (silent)" : "") + ": " + title + " - " + message);
    }

    public static void ClearAll()
    {
        scheduled.Clear();
        Debug.Log("Notifications: all cleared");
    }
}
