using System.Windows.Forms;

namespace Telvonex.OptimizerCommon.UI.Elements
{
    /// <summary>
    /// Stacks notification bars, one per row; it is shown while it holds any.
    /// </summary>
    internal class NotificationBarContainer : TableLayoutPanel
    {
        public void ShowNotificationBar(NotificationBar notificationBar)
        {
            Controls.Add(notificationBar);
            Visible = true;
        }

        public void HideNotificationBar(NotificationBar notificationBar)
        {
            Controls.Remove(notificationBar);
            Visible = Controls.Count > 0;
        }
    }
}
