namespace Telvonex.EventExplorer.Devices
{
    /// <summary>
    /// A metadata device of the site.
    /// </summary>
    internal class Device
    {
        public Device(string metaDataId)
        {
            MetaDataId = metaDataId;
        }

        public string MetaDataId { get; }
    }
}
