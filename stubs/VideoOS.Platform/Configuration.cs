// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using VideoOS.Platform.StandIn;

namespace VideoOS.Platform
{
    /// <summary>
    /// The site's configuration, and the plug-in's options configuration, which is kept as one
    /// XML file per id (and per user, when private) under options/ in the state folder.
    /// </summary>
    public class Configuration
    {
        private Configuration()
        {
        }

        public static Configuration Instance { get; } = new Configuration();

        /// <summary>
        /// Null when no item of that id and kind exists.
        /// </summary>
        public Item GetItem(Guid id, Guid kind)
        {
            return SiteFolder.Site.GetItem(id, kind);
        }

        public Item GetItem(FQID fqid)
        {
            return SiteFolder.Site.GetItem(fqid.ObjectId, fqid.Kind);
        }

        /// <summary>
        /// The servers; each server's children are the devices on it.
        /// </summary>
        public List<Item> GetItems()
        {
            return new List<Item>(SiteFolder.Site.Servers);
        }

        public List<Item> GetItemsByKind(Guid kind)
        {
            return SiteFolder.Site.GetItemsByKind(kind);
        }

        public void SaveOptionsConfiguration(Guid id, bool userPrivate, XmlNode configuration)
        {
            var file = OptionsFile(id, userPrivate);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, configuration.OuterXml);
        }

        /// <summary>
        /// The root element last saved for the id, or null when nothing is stored.
        /// </summary>
        public XmlNode GetOptionsConfiguration(Guid id, bool userPrivate)
        {
            var file = OptionsFile(id, userPrivate);
            if (!File.Exists(file))
            {
                return null;
            }
            var document = new XmlDocument();
            document.LoadXml(File.ReadAllText(file));
            return document.DocumentElement;
        }

        private static string OptionsFile(Guid id, bool userPrivate)
        {
            var name = userPrivate ? id + "." + SiteFolder.Site.LoginSettings[0].UserName + ".xml" : id + ".xml";
            return Path.Combine(SiteFolder.StatePath, "options", name);
        }
    }
}
