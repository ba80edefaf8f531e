/*
 * Names the metadata device data source type, using the localized title for headings and its
 * lowercase form inline.
 */
using System;
using Telvonex.EventExplorer.Properties;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Metadata
{
    internal class MetadataDeviceSourceType : IDataSourceType
    {
        public Guid Id => DataSourceTypeIds.MetadataDevice;

        public string NameTitle => Resources.DashboardDataSourceTypeMetadata;

        public string NameInline => this.NameTitle.ToLowerInvariant();
    }
}
