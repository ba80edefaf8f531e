/*
 * Names the camera data source type, using the localized title for headings and its lowercase form
 * inline.
 */
using System;
using Telvonex.EventExplorer.Properties;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Camera
{
    internal class CameraDataSourceType : IDataSourceType
    {
        public Guid Id => DataSourceTypeIds.Camera;

        public string NameTitle => Resources.DashboardDataSourceTypeCameras;

        public string NameInline => this.NameTitle.ToLowerInvariant();
    }
}
