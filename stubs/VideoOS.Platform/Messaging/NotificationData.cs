// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;

namespace VideoOS.Platform.Messaging
{
    /// <summary>
    /// A notification for the client to show (MessageId.SmartClient.ShowNotificationCommand):
    /// its text, with a button when ButtonText is set (the client calls ButtonClicked on a click)
    /// and the progress (0 to 100) reported so far.
    /// </summary>
    public class NotificationData
    {
        public Guid Id { get; set; }

        public string Text { get; set; }

        public SmartClientMessageDataType MessageType { get; set; }

        public string ButtonText { get; set; }

        public Action ButtonClicked { get; set; }

        public double Progress { get; set; }
    }
}
