using System;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.UI.Elements
{
    /// <summary>
    /// One notification in the client, kept by its owner (a search definition, toolbar, control or
    /// service). Show replaces the shown text, Hide removes it; the host shows it through the
    /// notification commands, keyed by this notification's id.
    /// </summary>
    internal class SmartClientNotification : IProgress<double>, IDisposable
    {
        private readonly Guid id = Guid.NewGuid();
        private NotificationData shown;

        public SmartClientNotification(object owner)
        {
        }

        /// <summary>
        /// Raised when the user clicks the button of a notification shown with a button text.
        /// </summary>
        public event EventHandler OnButtonClicked;

        public void Show(string text, SmartClientMessageDataType messageType, string buttonText = null)
        {
            shown = new NotificationData
            {
                Id = id,
                Text = text,
                MessageType = messageType,
                ButtonText = buttonText,
                ButtonClicked = () => OnButtonClicked?.Invoke(this, EventArgs.Empty)
            };
            EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.ShowNotificationCommand, shown));
        }

        /// <summary>
        /// Shows the progress (a fraction, 0 to 1) on the notification that is shown, if any.
        /// </summary>
        public void Report(double value)
        {
            if (shown != null)
            {
                shown.Progress = 100 * value;
                EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.ShowNotificationCommand, shown));
            }
        }

        public void Hide()
        {
            if (shown != null)
            {
                shown = null;
                EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.HideNotificationCommand, id));
            }
        }

        public void Dispose()
        {
            Hide();
        }
    }
}
