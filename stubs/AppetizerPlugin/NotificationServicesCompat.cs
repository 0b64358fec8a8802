// Stand-in for the Appetizer device plugin (AppetizerPlugin.NotificationServicesCompat): plain, scheduled notifications are kept in a list that can be read back; nothing is shown.
using System.Collections.Generic;
using UnityEngine;

namespace AppetizerPlugin
{
    public static class NotificationServicesCompat
    {
        static readonly List<LocalNotificationCompat> scheduled_ = new List<LocalNotificationCompat>();

        /// <summary>
        /// The notifications scheduled and not cancelled, in the order they were scheduled.
        /// </summary>
        public static IList<LocalNotificationCompat> ScheduledNotifications
        {
            get { return scheduled_.AsReadOnly(); }
        }

        public static void Register()
        {
            Debug.Log("[Notifications] registered");
        }

        public static void ScheduleNotification(LocalNotificationCompat notification)
        {
            scheduled_.Add(notification);
            Debug.Log("[Notifications] scheduled " + notification);
        }

        /// <summary>
        /// Cancels every scheduled notification.
        /// </summary>
        public static void CancelAllNotifications()
        {
            scheduled_.Clear();
        }

        /// <summary>
        /// Clears notifications already delivered to the device; none is ever delivered here, so
        /// the scheduled ones stay.
        /// </summary>
        public static void ClearAllNotifications()
        {
        }
    }
}
