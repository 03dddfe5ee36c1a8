// Stand-in for the UTNotifications plug-in's manager: keeps the scheduled local notifications in a list that tests read.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
    public delegate void OnSendRegistrationIdHandler(string providerName, string registrationId);
    public delegate void OnNotificationClickedHandler(ReceivedNotification notification);

    public class ReceivedNotification
    {
    }

    public class ScheduledNotification
    {
        public DateTime TriggerDateTime;
        public string Title;
        public string Text;
        public int Id;
        public IDictionary<string, string> UserData;
        public string NotificationProfile;
        public int BadgeNumber;
    }

    public class Manager
    {
        private static Manager instance;
        public static Manager Instance { get { return instance ?? (instance = new Manager()); } }

        private readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();
        public IReadOnlyList<ScheduledNotification> Scheduled { get { return scheduled; } }

        /// <summary>
        /// This stub never raises either event, so no registration id or click arrives.
        /// </summary>
        public event OnSendRegistrationIdHandler OnSendRegistrationId;
        public event OnNotificationClickedHandler OnNotificationClicked;

        /// <summary>
        /// Always true, and its arguments are ignored, so startId and incrementalId change no id.
        /// </summary>
        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
        {
            return true;
        }

        public void ScheduleNotification(DateTime triggerDateTime, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1)
        {
            CancelNotification(id);
            scheduled.Add(new ScheduledNotification
            {
                TriggerDateTime = triggerDateTime, Title = title, Text = text, Id = id,
                UserData = userData, NotificationProfile = notificationProfile, BadgeNumber = badgeNumber
            });
        }

        public void CancelNotification(int id)
        {
            scheduled.RemoveAll(n => n.Id == id);
        }

        public void CancelAllNotifications()
        {
            scheduled.Clear();
        }
    }
}
