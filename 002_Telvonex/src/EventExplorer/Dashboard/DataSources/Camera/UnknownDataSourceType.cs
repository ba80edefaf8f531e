/*
 * Fallback data source type with the empty Guid as its id, using the same localized text in both
 * title and inline forms.
 */
using System;
using Telvonex.EventExplorer.Properties;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Camera
{
    internal class UnknownDataSourceType : IDataSourceType
    {
        public Guid Id => DataSourceTypeIds.Unknown;

        public string NameTitle => Resources.DashboardDataSourceTypeUnknown;

        public string NameInline => Resources.DashboardDataSourceTypeUnknown;
    }
}
