using System;
using System.Drawing;
using System.Windows.Forms;

namespace Telvonex.OptimizerCommon.UI.Controls
{
    /// <summary>
    /// A start and end date-time picker with Apply and Cancel, to be hosted in a drop-down menu.
    /// </summary>
    internal class ToolStripDateTimePicker : ToolStripControlHost
    {
        public ToolStripDateTimePicker() : base(new RangePicker())
        {
        }

        public RangePicker Picker => (RangePicker)Control;

        internal class RangePicker : UserControl
        {
            private const string Format = "yyyy-MM-dd HH:mm:ss";
            private readonly DateTimePicker start = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = Format, Width = 170 };
            private readonly DateTimePicker end = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = Format, Width = 170 };

            public RangePicker()
            {
                start.Value = DateTime.Now.AddHours(-1);
                end.Value = DateTime.Now;
                var apply = new Button { Text = "Apply", AutoSize = true };
                var cancel = new Button { Text = "Cancel", AutoSize = true };
                apply.Click += (s, e) => OnApply?.Invoke(this, EventArgs.Empty);
                cancel.Click += (s, e) => OnCancel?.Invoke(this, EventArgs.Empty);
                var buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
                buttons.Controls.Add(cancel);
                buttons.Controls.Add(apply);
                var layout = new TableLayoutPanel { ColumnCount = 1, AutoSize = true, Dock = DockStyle.Fill };
                layout.Controls.Add(start);
                layout.Controls.Add(end);
                layout.Controls.Add(buttons);
                Controls.Add(layout);
                Size = new Size(190, 110);
            }

            public event EventHandler OnApply;

            public event EventHandler OnCancel;

            public DateTime StartDate => start.Value;

            public DateTime EndDate => end.Value;
        }
    }
}
