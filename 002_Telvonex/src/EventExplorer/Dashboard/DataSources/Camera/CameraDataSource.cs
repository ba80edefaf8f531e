/*
 * Wraps a platform camera item as a Camera-typed data source, using its object id string and its
 * name.
 */
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Camera
{
    internal class CameraDataSource : DataSource
    {
        public CameraDataSource(Item item)
            : base(DataSourceTypeIds.Camera, item.FQID.ObjectId.ToString(), item.Name)
        {
        }
    }
}
