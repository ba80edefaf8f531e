using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Telvonex.EventExplorer.LpTab
{
    /// <summary>
    /// Shows why the LP tab could not open, with a button that asks for another try.
    /// </summary>
    [Localizable(false)]
    public class LpTabErrorUserControl : UserControl
    {
        private readonly Label errorLabel = new Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };
        private readonly Button refreshButton = new Button { Dock = DockStyle.Bottom, Text = "Retry" };

        public LpTabErrorUserControl()
        {
            refreshButton.Click += (s, e) => RefreshRequested?.Invoke(this, EventArgs.Empty);
            Controls.Add(errorLabel);
            Controls.Add(refreshButton);
        }

        public event EventHandler RefreshRequested;

        public string ErrorInfo
        {
            set { errorLabel.Text = value; }
        }
    }
}
