/*
 * A small fixed dialog shows the message in a padded label that fills the form, with an OK button
 * docked at the bottom. The OK button is also the AcceptButton, so Enter closes the dialog with
 * DialogResult.OK.
 */
using System.Windows.Forms;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.UI.Elements
{
    /// <summary>
    /// A message for the user: a dialog with an OK button (ShowDialog), or a notification in the
    /// client (ShowAsNotification).
    /// </summary>
    internal class InfoDisplay : Form
    {
        private readonly string message;

        public InfoDisplay(string message)
        {
            this.message = message;
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            this.Controls.Add(new Label { Text = message, Dock = DockStyle.Fill, Padding = new Padding(12) });
            this.Controls.Add(okButton);
            this.AcceptButton = okButton;
            this.Text = Definitions.TelvonexProductName;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
        }

        public void ShowAsNotification(object owner)
        {
            // This path never uses the form itself: the stored text goes to a new client
            // notification as an Info message.
            new SmartClientNotification(owner).Show(this.message, SmartClientMessageDataType.Info);
        }
    }
}
