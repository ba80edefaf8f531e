// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Collections.Generic;
using VideoOS.Platform.Client;

namespace VideoOS.Platform
{
    /// <summary>
    /// One node of the configuration: a server, device, view group, view, view item or window.
    /// Devices are linked by GetRelated (a camera and its metadata, microphone, ... devices);
    /// servers, view groups, views and windows hold children.
    /// </summary>
    public class Item
    {
        public Item()
        {
            FQID = new FQID(null, Guid.Empty, Guid.Empty);
            Enabled = true;
            Properties = new Dictionary<string, string>();
        }

        internal Item(FQID fqid, string name)
            : this()
        {
            FQID = fqid;
            Name = name;
        }

        public FQID FQID { get; internal set; }

        public string Name { get; set; }

        /// <summary>
        /// The display name.
        /// </summary>
        public override string ToString() => Name;

        public bool Enabled { get; internal set; }

        public Dictionary<string, string> Properties { get; internal set; }

        internal List<Item> Related { get; } = new List<Item>();

        internal List<Item> Children { get; } = new List<Item>();

        // The plug-in shown by a view item that a workspace or view was given through
        // ViewAndLayoutItem.InsertViewItemPlugin.
        internal ViewItemPlugin ViewItemPlugin { get; set; }

        public List<Item> GetRelated()
        {
            return new List<Item>(Related);
        }

        public List<Item> GetChildren()
        {
            return new List<Item>(Children);
        }
    }
}
