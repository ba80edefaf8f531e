using System;
using System.Drawing;
using System.Windows.Forms;

namespace Telvonex.OptimizerCommon.UI.Elements
{
    /// <summary>
    /// A one-line notice: icon, text and a close button that raises OnClose.
    /// </summary>
    internal class NotificationBar : UserControl, ISupportTheme
    {
        private readonly PictureBox icon = new PictureBox { Dock = DockStyle.Left, Width = 24, SizeMode = PictureBoxSizeMode.CenterImage };
        private readonly Label info = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };

        public NotificationBar(Image closeIcon)
        {
            var close = new Button { Dock = DockStyle.Right, Width = 24, Image = closeIcon, FlatStyle = FlatStyle.Flat };
            close.FlatAppearance.BorderSize = 0;
            close.Click += (s, e) => OnClose?.Invoke(this, EventArgs.Empty);
            Controls.Add(info);
            Controls.Add(icon);
            Controls.Add(close);
            Height = 28;
        }

        public event EventHandler OnClose;

        public string Info
        {
            get => info.Text;
            set => info.Text = value;
        }

        public Image Icon
        {
            get => icon.Image;
            set => icon.Image = value;
        }

        public void ApplyTheme(Theme theme)
        {
            BackColor = theme.BackColor;
            ForeColor = theme.ForeColor;
        }
    }
}
