using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.StandIn;

// Tests share the host stand-in, whose site is global: they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Telvonex.Tests
{
    /// <summary>
    /// A site folder in the temp folder with one camera and its metadata device, whose recording
    /// holds the given packets; the host stand-in is pointed at it.
    /// </summary>
    internal class TestSite
    {
        public static readonly Guid CameraId = Guid.NewGuid();
        public static readonly Guid MetadataId = Guid.NewGuid();

        public const string Topic = "tnsaxis:CameraApplicationPlatform/LPR";

        public TestSite(params (DateTime time, string xml)[] packets)
        {
            Folder = NewFolder(
                $"{{ \"cameras\": [ {{ \"id\": \"{CameraId}\", \"name\": \"Gate\" }} ], " +
                $"\"metadata\": [ {{ \"id\": \"{MetadataId}\", \"name\": \"Gate metadata\", \"camera\": \"{CameraId}\" }} ] }}");
            File.WriteAllText(Path.Combine(Folder, "metadata", MetadataId + ".xml"),
                "<Recording>" + string.Concat(packets.Select(p => $"<Packet time=\"{p.time:yyyy-MM-ddTHH:mm:ssZ}\">{p.xml}</Packet>")) + "</Recording>");
            SiteFolder.Load(Folder, Path.Combine(Folder, "state"));
        }

        public string Folder { get; }

        /// <summary>
        /// A new folder in the temp folder holding the given site.json and an empty metadata folder.
        /// </summary>
        public static string NewFolder(string siteJson)
        {
            var folder = Path.Combine(Path.GetTempPath(), "telvonex-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "metadata"));
            File.WriteAllText(Path.Combine(folder, "site.json"), siteJson);
            return folder;
        }

        public Item Metadata => Configuration.Instance.GetItem(MetadataId, Kind.Metadata);

        /// <summary>
        /// A metadata packet holding one event message with the given data items.
        /// </summary>
        public static string Event(string topic, DateTime time, IDictionary<string, string> data, string operation = "Changed")
        {
            var items = string.Concat(data.Select(d => $"<tt:SimpleItem Name=\"{d.Key}\" Value=\"{d.Value}\"/>"));
            return "<tt:MetadataStream xmlns:tt=\"http://www.onvif.org/ver10/schema\" xmlns:wsnt=\"http://docs.oasis-open.org/wsn/b-2\">" +
                   $"<tt:Event><wsnt:NotificationMessage><wsnt:Topic>{topic}</wsnt:Topic><wsnt:Message>" +
                   $"<tt:Message UtcTime=\"{time:yyyy-MM-ddTHH:mm:ssZ}\" PropertyOperation=\"{operation}\">" +
                   $"<tt:Source><tt:SimpleItem Name=\"channel\" Value=\"1\"/></tt:Source><tt:Data>{items}</tt:Data>" +
                   "</tt:Message></wsnt:Message></wsnt:NotificationMessage></tt:Event></tt:MetadataStream>";
        }

        public static (DateTime, string) Plate(DateTime time, string plate, string carId = null)
        {
            var data = new Dictionary<string, string> { { "text", plate } };
            if (carId != null)
            {
                data["carID"] = carId;
            }
            return (time, Event(Topic, time, data));
        }
    }
}
