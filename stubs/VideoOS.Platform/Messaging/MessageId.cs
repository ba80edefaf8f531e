// Stand-in for the video management host's client SDK: only the members this plug-in calls.
namespace VideoOS.Platform.Messaging
{
    public static class MessageId
    {
        /// <summary>
        /// Messages sent through EnvironmentManager. The client raises ThemeChangedIndication (no
        /// data) and WorkSpaceStateChangedIndication (a WorkSpaceState); the plug-in sends
        /// ShowNotificationCommand (a NotificationData, sent again when it changes) and
        /// HideNotificationCommand (the notification's Guid id).
        /// </summary>
        public static class SmartClient
        {
            public const string ThemeChangedIndication = "SmartClient.ThemeChangedIndication";
            public const string WorkSpaceStateChangedIndication = "SmartClient.WorkSpaceStateChangedIndication";
            public const string ShowNotificationCommand = "SmartClient.ShowNotificationCommand";
            public const string HideNotificationCommand = "SmartClient.HideNotificationCommand";
        }
    }
}
