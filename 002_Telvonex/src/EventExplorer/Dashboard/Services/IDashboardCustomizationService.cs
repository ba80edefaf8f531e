/*
 * Declares add-or-replace, get and remove operations for dashboard descriptions and chart
 * descriptions, each looked up by its own Guid; a chart is added under the Guid of its dashboard.
 */
using System;
using Telvonex.EventExplorer.Dashboard.Templates;

namespace Telvonex.EventExplorer.Dashboard.Services
{
    /// <summary>
    /// Provides methods for storing dashboards in xml
    /// </summary>
    internal interface IDashboardCustomizationService
    {
        void AddOrReplaceDashboard(DashboardDescription dashboardDescription);

        DashboardDescription GetDashboardDescription(Guid dashboardId);

        void RemoveDashboard(Guid dashboardId);
        
        void AddOrReplaceChart(Guid dashboardId, ChartDescription chartDescription);
        
        ChartDescription GetChartDescription(Guid chartDescriptionId);

        void RemoveChart(Guid chartDescriptionId);
    }
}
