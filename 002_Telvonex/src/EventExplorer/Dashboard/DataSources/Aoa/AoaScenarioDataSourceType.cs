/*
 * Describes the scenario data source kind to the dashboard. Its id is the shared AoaScenario type
 * Guid, and both display names come from one localized resource.
 */
using System;
using Telvonex.OptimizerCommon.Administration.MipSdk;
using VideoOS.Platform;
using Telvonex.EventExplorer.Properties;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Aoa
{
    internal class AoaScenarioDataSourceType : IDataSourceType
    {
        public Guid Id {
            get { return DataSourceTypeIds.AoaScenario; }
        }

        public string NameTitle {
            get { return Resources.DashboardDataSourceTypeAoa; }
        }

        public string NameInline {
            get { return NameTitle; }
        }
    }
}
