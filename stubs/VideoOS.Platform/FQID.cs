// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Xml;

namespace VideoOS.Platform
{
    /// <summary>
    /// Identifies one item: its server, its object id and its kind. Equal when all three are equal.
    /// ToXmlNode().OuterXml can be read back with new FQID(xml).
    /// </summary>
    public class FQID
    {
        internal FQID(ServerId serverId, Guid objectId, Guid kind)
        {
            ServerId = serverId;
            ObjectId = objectId;
            Kind = kind;
        }

        public FQID(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            var root = document.DocumentElement;
            ObjectId = Guid.Parse(root["ObjectId"].InnerText);
            Kind = Guid.Parse(root["Kind"].InnerText);
            var server = root["ServerId"];
            if (server != null)
            {
                ServerId = new ServerId(Guid.Parse(server["Id"].InnerText), server["Hostname"]?.InnerText, server["Type"]?.InnerText);
            }
        }

        public ServerId ServerId { get; }

        public Guid ObjectId { get; }

        public Guid Kind { get; }

        public XmlNode ToXmlNode()
        {
            var document = new XmlDocument();
            var root = document.AppendChild(document.CreateElement("FQID"));
            if (ServerId != null)
            {
                var server = root.AppendChild(document.CreateElement("ServerId"));
                AddText(server, "Id", ServerId.Id.ToString());
                AddText(server, "Hostname", ServerId.ServerHostname);
                AddText(server, "Type", ServerId.ServerType);
            }
            AddText(root, "ObjectId", ObjectId.ToString());
            AddText(root, "Kind", Kind.ToString());
            return root;
        }

        public override bool Equals(object obj)
        {
            return obj is FQID other
                && other.ObjectId == ObjectId
                && other.Kind == Kind
                && Equals(other.ServerId, ServerId);
        }

        public override int GetHashCode()
        {
            return ObjectId.GetHashCode() ^ Kind.GetHashCode();
        }

        private static void AddText(XmlNode parent, string name, string text)
        {
            if (text != null)
            {
                parent.AppendChild(parent.OwnerDocument.CreateElement(name)).InnerText = text;
            }
        }
    }
}
