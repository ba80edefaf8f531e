// Stand-in for the video management host's client SDK: only the members this plug-in calls.
namespace VideoOS.Platform.Data
{
    /// <summary>
    /// One metadata packet: an ONVIF MetadataStream XML document.
    /// </summary>
    public class MetadataPacketContent
    {
        private readonly string xml;

        internal MetadataPacketContent(string xml)
        {
            this.xml = xml;
        }

        public string GetMetadataString()
        {
            return xml;
        }
    }
}
