/*
 * Maps a data source type id to a new type descriptor for cameras, metadata devices or scenarios.
 * Every other id, including the empty Guid, gets the unknown type instead of an exception.
 */
using System;

namespace Telvonex.EventExplorer.Dashboard.DataSources
{
    internal class DataSourceTypeFactory : IDataSourceTypeFactory
    {
        public IDataSourceType GetType(Guid dataSourceTypeId)
        {
            if (dataSourceTypeId == DataSourceTypeIds.Camera)
            {
                return new Camera.CameraDataSourceType();
            }
            else if (dataSourceTypeId == DataSourceTypeIds.MetadataDevice)
            {
                return new Metadata.MetadataDeviceSourceType();
            }
            else if (dataSourceTypeId == DataSourceTypeIds.AoaScenario)
            {
                return new Aoa.AoaScenarioDataSourceType();
            }

            return new Camera.UnknownDataSourceType();
        }
    }
}
