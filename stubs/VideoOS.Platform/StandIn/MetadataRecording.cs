// Stand-in for the video management host's client SDK: stand-in only, the recorded metadata it serves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using VideoOS.Platform.Data;

namespace VideoOS.Platform.StandIn
{
    /// <summary>
    /// Reads a metadata device's recording, metadata/&lt;device id&gt;.xml in the site folder:
    /// <code>
    /// &lt;Recording&gt;
    ///   &lt;Packet time="2026-01-05T08:00:00Z"&gt;&lt;tt:MetadataStream xmlns:tt="..."&gt;...&lt;/tt:MetadataStream&gt;&lt;/Packet&gt;
    /// &lt;/Recording&gt;
    /// </code>
    /// A packet's content is the XML of the elements inside it, with the namespace prefixes
    /// declared around it. Packets may also follow &lt;/Recording&gt;, so a writer can append
    /// them. A missing or empty file has no packets; reading stops at a packet not yet complete.
    /// Packets are returned in file order.
    /// </summary>
    internal static class MetadataRecording
    {
        public static List<MetadataPlaybackData> Read(Guid deviceId)
        {
            var packets = new List<MetadataPlaybackData>();
            var file = Path.Combine(SiteFolder.Path, "metadata", deviceId + ".xml");
            if (!File.Exists(file))
            {
                return packets;
            }
            string text;
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var streamReader = new StreamReader(stream))
            {
                text = streamReader.ReadToEnd();
            }
            if (text.TrimStart().StartsWith("<?xml"))
            {
                text = text.Substring(text.IndexOf("?>") + 2);
            }
            var settings = new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment };
            try
            {
                using (var reader = XmlReader.Create(new StringReader(text), settings))
                {
                    reader.Read();
                    while (!reader.EOF)
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "Packet")
                        {
                            var scope = ((IXmlNamespaceResolver)reader).GetNamespacesInScope(XmlNamespaceScope.ExcludeXml);
                            var packet = (XElement)XNode.ReadFrom(reader);
                            packets.Add(ToData(packet, scope));
                        }
                        else
                        {
                            reader.Read();
                        }
                    }
                }
            }
            catch (XmlException)
            {
                // The last packet is still being written; the ones before it are served.
            }
            return packets;
        }

        private static MetadataPlaybackData ToData(XElement packet, IDictionary<string, string> scope)
        {
            var time = Site.Time((string)packet.Attribute("time"));
            foreach (var element in packet.Elements())
            {
                foreach (var ns in scope.Where(n => n.Key != string.Empty))
                {
                    if (element.Attribute(XNamespace.Xmlns + ns.Key) == null)
                    {
                        element.SetAttributeValue(XNamespace.Xmlns + ns.Key, ns.Value);
                    }
                }
            }
            var xml = string.Concat(packet.Elements().Select(e => e.ToString(SaveOptions.DisableFormatting)));
            return new MetadataPlaybackData(time, new MetadataPacketContent(xml));
        }
    }
}
