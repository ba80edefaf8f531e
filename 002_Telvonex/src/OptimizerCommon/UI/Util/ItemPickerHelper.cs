using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.UI;

namespace Telvonex.OptimizerCommon.UI.Util
{
    /// <summary>
    /// Lets the user pick configuration items of the given kinds with the host's item picker, one
    /// picker per kind; a cancelled picker adds nothing.
    /// </summary>
    internal class ItemPickerHelper
    {
        public List<Guid> FilterKinds { get; set; } = new List<Guid>();

        public bool AutoAcceptOnSingleSelection { get; set; }

        public string Title { get; set; }

        public string Header { get; set; }

        public IEnumerable<Item> GetItems()
        {
            var items = new List<Item>();
            foreach (Guid kind in FilterKinds)
            {
                using (var itemPicker = new ItemPickerForm { KindFilter = kind, AutoAccept = AutoAcceptOnSingleSelection, Text = Title })
                {
                    itemPicker.Init(Configuration.Instance.GetItems());
                    if (itemPicker.ShowDialog() == DialogResult.OK && itemPicker.SelectedItem != null)
                    {
                        items.Add(itemPicker.SelectedItem);
                    }
                }
            }
            return items;
        }
    }
}
