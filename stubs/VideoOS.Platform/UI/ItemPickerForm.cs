// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace VideoOS.Platform.UI
{
    /// <summary>
    /// A dialog listing the items of the given trees (and their children) of kind KindFilter.
    /// OK returns the selected one in SelectedItem; with AutoAccept a double-click does too.
    /// </summary>
    public class ItemPickerForm : Form
    {
        private readonly ListBox list = new ListBox { Dock = DockStyle.Fill, DisplayMember = "Name" };

        public ItemPickerForm()
        {
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            Controls.Add(list);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            list.DoubleClick += (sender, e) =>
            {
                if (AutoAccept && list.SelectedItem != null)
                {
                    DialogResult = DialogResult.OK;
                }
            };
        }

        public Guid KindFilter { get; set; }

        public bool AutoAccept { get; set; }

        public Item SelectedItem => list.SelectedItem as Item;

        public void Init(List<Item> items)
        {
            list.Items.Clear();
            list.Items.AddRange(Flatten(items).Where(i => i.FQID.Kind == KindFilter).ToArray<object>());
        }

        private static IEnumerable<Item> Flatten(IEnumerable<Item> items)
        {
            return items.SelectMany(i => new[] { i }.Concat(Flatten(i.GetChildren())));
        }
    }
}
