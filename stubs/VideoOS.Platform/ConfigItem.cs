// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;

namespace VideoOS.Platform
{
    /// <summary>
    /// A view group or view that the plug-in may add to. Added items live for the session only.
    /// </summary>
    public class ConfigItem : Item
    {
        internal ConfigItem(FQID fqid, string name)
            : base(fqid, name)
        {
        }

        /// <summary>
        /// A view (kind View, no folder) is a ViewAndLayoutItem; anything else is a group.
        /// </summary>
        public ConfigItem AddChild(string name, Guid kind, FolderType folderType)
        {
            var fqid = new FQID(FQID.ServerId, Guid.NewGuid(), kind);
            var child = kind == Kind.View && folderType == FolderType.No
                ? new ViewAndLayoutItem(fqid, name)
                : new ConfigItem(fqid, name);
            Children.Add(child);
            StandIn.SiteFolder.Site.Add(child);
            return child;
        }

        public void PropertiesModified()
        {
        }
    }
}
