// Stand-in for the Appetizer device plugin (AppetizerPlugin.LocalNotificationCompat): plain, a local notification to schedule.
using System;

namespace AppetizerPlugin
{
    public sealed class LocalNotificationCompat
    {
        public enum CalendarUnit
        {
            NoRepeat = 0,
            week,
        }

        public string id;
        public string title;
        public string text;
        public DateTime fireDate_utc;
        public CalendarUnit repeatInterval = CalendarUnit.NoRepeat;

        public LocalNotificationCompat()
        {
        }

        public LocalNotificationCompat(string id)
        {
            this.id = id;
        }

        public override string ToString()
        {
            return (id ?? "(no id)") + " at " + fireDate_utc.ToString("u") + " [" + repeatInterval + "] " + title + ": " + text;
        }
    }
}
