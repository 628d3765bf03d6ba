// Stand-in for the device's local-notification service: keeps the scheduled notifications (id, title, text, time) until cancelled.
using System;
using System.Collections.Generic;

namespace Device
{
    public static class LocalNotifications
    {
        // Host: what is scheduled now, in scheduling order.
        public static readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

        // Scheduling an id again replaces its earlier notification.
        public static void Schedule(string id, string title, string text, DateTime time)
        {
            Cancel(id);
            Scheduled.Add(new ScheduledNotification(id, title, text, time));
        }

        public static void Cancel(string id)
        {
            Scheduled.RemoveAll(n => n.Id == id);
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
        }
    }

    public class ScheduledNotification
    {
        public readonly string Id;
        public readonly string Title;
        public readonly string Text;
        public readonly DateTime Time;

        public ScheduledNotification(string id, string title, string text, DateTime time)
        {
            Id = id;
            Title = title;
            Text = text;
            Time = time;
        }
    }
}
