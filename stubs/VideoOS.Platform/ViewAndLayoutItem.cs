// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System.Collections.Generic;
using System.Drawing;
using VideoOS.Platform.Client;

namespace VideoOS.Platform
{
    /// <summary>
    /// A view: a layout of rectangles (in a 1000 x 1000 space) and one view item per rectangle.
    /// The view items are the children, of kind ViewItemInstance.
    /// </summary>
    public class ViewAndLayoutItem : ConfigItem
    {
        internal ViewAndLayoutItem(FQID fqid, string name)
            : base(fqid, name)
        {
        }

        public Rectangle[] Layout { get; set; }

        /// <summary>
        /// Puts a view item showing the plug-in at the index, replacing the one there. The view
        /// item's Properties is the dictionary given.
        /// </summary>
        public void InsertViewItemPlugin(int index, ViewItemPlugin viewItemPlugin, Dictionary<string, string> properties)
        {
            var viewItem = new Item(new FQID(FQID.ServerId, System.Guid.NewGuid(), Kind.ViewItemInstance), viewItemPlugin.Name)
            {
                Properties = properties ?? new Dictionary<string, string>(),
                ViewItemPlugin = viewItemPlugin
            };
            if (index < Children.Count)
            {
                Children[index] = viewItem;
            }
            else
            {
                Children.Add(viewItem);
            }
        }

        public void Save()
        {
        }
    }
}
