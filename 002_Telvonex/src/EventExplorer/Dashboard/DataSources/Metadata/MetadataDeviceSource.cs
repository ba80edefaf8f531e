/*
 * Wraps a platform item as a metadata-device data source keyed by its object id string.
 */
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Metadata
{
    internal class MetadataDeviceSource : DataSource
    {
        public MetadataDeviceSource(Item item)
            : base(DataSourceTypeIds.MetadataDevice, item.FQID.ObjectId.ToString(), item.Name)
        {
        }
    }
}
