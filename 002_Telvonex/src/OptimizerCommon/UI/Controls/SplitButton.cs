using System;
using System.Drawing;
using System.Windows.Forms;

namespace Telvonex.OptimizerCommon.UI.Controls
{
    /// <summary>
    /// A button with a drop-down menu (ContextMenuStrip) and an arrow at its right edge. With
    /// ForceToolStrip a left press on the button opens the menu, and no Click is raised; without
    /// a menu the button clicks as usual. ForceIcon draws the arrow even without a menu.
    /// </summary>
    internal class SplitButton : Button
    {
        public SplitButton()
        {
            ContextMenuStrip = new ContextMenuStrip();
        }

        public bool ForceToolStrip { get; set; }

        public bool ForceIcon { get; set; }

        public void AddMenuOption(string text, EventHandler onClick, object tag)
        {
            ContextMenuStrip.Items.Add(new ToolStripMenuItem(text, null, onClick) { Tag = tag });
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
            if (mevent.Button == MouseButtons.Left && ContextMenuStrip != null && ForceToolStrip)
            {
                ContextMenuStrip.Show(this, new Point(0, Height), ToolStripDropDownDirection.BelowRight);
                return;
            }

            base.OnMouseDown(mevent);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            if (ContextMenuStrip != null || ForceIcon)
            {
                int x = Width - Math.Max(Padding.Right, 12) / 2 - 4;
                int y = Height / 2 - 2;
                using (var brush = new SolidBrush(ForeColor))
                {
                    pevent.Graphics.FillPolygon(brush, new[] { new Point(x, y), new Point(x + 8, y), new Point(x + 4, y + 4) });
                }
            }
        }
    }
}
