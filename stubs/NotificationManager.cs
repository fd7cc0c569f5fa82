// Stand-in for the Android local-notification plug-in (NotificationManager): nothing is shown,
// pending notifications are kept and printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class NotificationManager
{
    public class PendingNotification
    {
        public int id;
        public double delaySeconds;
        public string title, message;
    }

    static readonly List<PendingNotification> pending = new List<PendingNotification>();
    static int nextId = 1;

    public static IReadOnlyList<PendingNotification> Pending { get { return pending.AsReadOnly(); } }

    /// <summary>
    /// smallIconColor is ignored in this stub, while the plug-in tints the notification's small
    /// icon with it.
    /// </summary>
    public static int Send(TimeSpan delay, string title, string message, Color smallIconColor)
    {
        PendingNotification n = new PendingNotification { id = nextId++, delaySeconds = delay.TotalSeconds, title = title, message = message };
        pending.Add(n);
        Engine.Print("[local notification] in " + n.delaySeconds.ToString(CultureInfo.InvariantCulture) + "s: " + message);
        return n.id;
    }

    public static void CancelAll()
    {
        if (pending.Count == 0) return;
        pending.Clear();
        Engine.Print("[local notification] all cancelled");
    }
}
