/*
 * Builds the two built-in dashboards, operator and admin, each filled with chart descriptions
 * chosen by template id and, for many charts, a filter id plus a resource title or info tip.
 * GetDefaultDashboards calls the two private builders, and each builder puts its chart list
 * together from the smaller Create…Charts helpers. The isStatic flag chooses between the fixed ids
 * below and fresh ids. Neither dashboard gets a layout. Each DashboardDescription takes the
 * current user as owner through its default constructor, so login settings for the current site
 * must be available.
 */
using Telvonex.EventExplorer.Dashboard.Templates.Collections;
using Telvonex.OptimizerCommon;
using System;
using System.Collections.Generic;

namespace Telvonex.EventExplorer.Dashboard.Templates
{
    internal class DefaultDashboards
    {
        /// <summary>
        /// Fixed ids used when isStatic is true, so dashboards from separate calls and runs carry
        /// the same ids.
        /// </summary>
        static Guid staticOperatorDashboardId = new Guid("ddd1aeeb-fce9-4131-892d-012dc413039d");
        static Guid staticAdminDashboardId = new Guid("4b4e2f1b-0af6-4e8f-b9a8-9c284e9fe2e6");
        /// <summary>
        /// Returns the operator dashboard first, then the admin one. When isStatic is false, the
        /// builders pass Guid.Empty, which equals default(Guid), so the constructor keeps the
        /// Guid.NewGuid() value from its default constructor and every call gives new ids.
        /// </summary>
        public IList<DashboardDescription> GetDefaultDashboards(bool isStatic = false)
        {
            return new List<DashboardDescription>
            {
                this.CreateDefaultOperatorDashboard(isStatic),
                this.CreateDefaultAdminDashboard(isStatic)
            };
        }

        /// <summary>
        /// The admin dashboard has three alarm charts, the offline cameras chart, three image
        /// health charts and the events pie chart, which makes 8. With the SD card flag on, five
        /// device health charts are appended, which makes 13. It is of type AdminView, admin-only
        /// and shared with no one.
        /// </summary>
        private DashboardDescription CreateDefaultAdminDashboard(bool isStatic)
        {
            List<ChartDescription> allCharts = new List<ChartDescription>();
            allCharts.AddRange(this.CreateAlarmCharts());
            allCharts.Add(new ChartDescription(templateId: KnownChartTemplateIds.CameraStatusOfflineCamerasId));
            allCharts.AddRange(this.CreateImageHealthCharts());
            allCharts.Add(new ChartDescription(templateId: KnownChartTemplateIds.EventsPieChartId));
            // The flag is read on each build, so the chart list follows its value at that moment.
            if (FeatureFlags.SdCardHealth)
            {
                allCharts.AddRange(this.CreateDeviceHealthCharts());
            }

            return new DashboardDescription(
                id: isStatic ? staticAdminDashboardId : Guid.Empty,
                name: Properties.Resources.DashboardAdminViewName,
                description: Properties.Resources.DashboardAdminViewDescription,
                type: DashboardType.AdminView,
                charts: allCharts,
                layout: null,
                sharedWith: new List<string>(),
                isAdminOnly: true);
        }

        /// <summary>
        /// The operator dashboard has eleven video analytics charts, then the vehicle line chart,
        /// the my-alarms bar chart and the camera list, 14 in all. sharedWith and isAdminOnly are
        /// left at their defaults, so the constructor sets an empty share list and false.
        /// </summary>
        private DashboardDescription CreateDefaultOperatorDashboard(bool isStatic)
        {
            List<ChartDescription> allCharts = new List<ChartDescription>();
            allCharts.AddRange(this.CreateVideoAnalyticsCharts());
            allCharts.Add(new ChartDescription(templateId: KnownChartTemplateIds.VehicleLineChartId));
            allCharts.Add(new ChartDescription(templateId: KnownChartTemplateIds.AlarmsMyAlarmsBarChartId));
            allCharts.Add(new ChartDescription(templateId: KnownChartTemplateIds.VideoAnalyticsReportCameraListId));
            return new DashboardDescription(
                id: isStatic ? staticOperatorDashboardId : Guid.Empty,
                name: Properties.Resources.DashboardOperatorViewName,
                description: Properties.Resources.DashboardOperatorViewDescription,
                type: DashboardType.OperatorView,
                charts: allCharts,
                layout: null);
        }

        /// <summary>
        /// Eleven video analytics charts, in this order. Some templates appear twice with different
        /// filter ids, and the custom title and info tip tell the people and vehicle variants
        /// apart.
        /// </summary>
        private IList<ChartDescription> CreateVideoAnalyticsCharts()
        {
            List<ChartDescription> charts = new List<ChartDescription>();

            charts.Add(new ChartDescription(templateId: KnownChartTemplateIds.VideoAnalyticsReportCameraCountId));
            charts.Add(new ChartDescription(templateId: KnownChartTemplateIds.VideoAnalyticsObjectCountId, filterId: KnownFilterIds.VideoAnalyticsKnownTypesFilterId));
            // The five-minute count template is used for people here and for vehicles on the next
            // line; only the filter and the texts differ.
            charts.Add(new ChartDescription(templateId: KnownChartTemplateIds.VideoAnalyticsObjectCount5MinutesId, filterId: KnownFilterIds.VideoAnalyticsHumanFilterId, customTitle: Properties.Resources.DashboardChartTitlePeopleCountLast, customInfTip: Properties.Resources.DashboardChartInfoTextPeopleCountLast));
            charts.Add(new ChartDescription(templateId: KnownChartTemplateIds.VideoAnalyticsObjectCount5MinutesId, filterId: KnownFilterIds.VideoAnalyticsVehicleFilterId, customTitle: Properties.Resources.DashboardChartTitleVehicleCountLast, customInfTip: Properties.Resources.DashboardChartInfoTextVehicleCountLast));
            // The peak-hour count template is split into people and vehicles in the same way.
            charts.Add(new ChartDescription(templateId: KnownChartTemplateIds.VideoAnalyticsObjectCountMaxHourId, filterId: KnownFilterIds.VideoAnalyticsHumanFilterId, customTitle: Properties.Resources.DashboardChartTitlePeopleCountPeak, customInfTip: Properties.Resources.DashboardChartInfoTextPeopleCountPeak));
            charts.Add(new ChartDescription(templateId: KnownChartTemplateIds.VideoAnalyticsObjectCountMaxHourId, filterId: KnownFilterIds.VideoAnalyticsVehicleFilterId, customTitle: Properties.Resources.DashboardChartTitleVehicleCountPeak, customInfTip: Properties.Resources.DashboardChartInfoTextVehicleCountPeak));
            charts.Add(new ChartDescription(templateId: KnownChartTemplateIds.VideoAnalyticsDailyActivityId, filterId: KnownFilterIds.VideoAnalyticsKnownTypesFilterId));
            charts.Add(new ChartDescription(templateId: KnownChartTemplateIds.VideoAnalyticsActivityHistoryId, filterId: KnownFilterIds.VideoAnalyticsKnownTypesFilterId));
            charts.Add(new ChartDescription(templateId: KnownChartTemplateIds.VideoAnalyticsObjectCountByTypeId, filterId: KnownFilterIds.VideoAnalyticsKnownTypesFilterId));
            charts.Add(new ChartDescription(templateId: KnownChartTemplateIds.VideoAnalyticsObjectCountByCameraId, filterId: KnownFilterIds.VideoAnalyticsKnownTypesFilterId));
            charts.Add(new ChartDescription(templateId: KnownChartTemplateIds.VideoAnalyticsObjectCountByClothingColorId));

            return charts;
        }

        /// <summary>
        /// Alarm charts: an overall bar chart, then two count charts from one template, one
        /// filtered to new alarms and one to alarms in progress, each with its own title.
        /// </summary>
        private IList<ChartDescription> CreateAlarmCharts()
        {
            List<ChartDescription> charts = new List<ChartDescription>();

            charts.Add(new ChartDescription(templateId: KnownChartTemplateIds.AlarmsBarChartId));
            charts.Add(new ChartDescription(templateId: KnownChartTemplateIds.AlarmCountId, filterId: KnownFilterIds.AlarmsStateNewFilterId, customTitle: Properties.Resources.DashboardChartTitleNewAlarms));
            charts.Add(new ChartDescription(templateId: KnownChartTemplateIds.AlarmCountId, filterId: KnownFilterIds.AlarmsStateInProgressFilterId, customTitle: Properties.Resources.DashboardChartTitleAlarmsInProgress));

            return charts;
        }

        /// <summary>
        /// SD card charts, added only when the feature flag is on: a population chart, then four
        /// replacement recommendation charts from one template, filtered to now, one, two and three
        /// months.
        /// </summary>
        private IList<ChartDescription> CreateDeviceHealthCharts()
        {
            List<ChartDescription> charts = new List<ChartDescription>();

            charts.Add(new ChartDescription(templateId: KnownChartTemplateIds.SdCardPopulationId));
            charts.Add(new ChartDescription(templateId: KnownChartTemplateIds.SdCardRecommendationId, filterId: KnownFilterIds.SdCardRecommendationNowFilterId, customTitle: Properties.Resources.DashboardChartTitleSdCardReplacementNow));
            charts.Add(new ChartDescription(templateId: KnownChartTemplateIds.SdCardRecommendationId, filterId: KnownFilterIds.SdCardRecommendation1MonthFilterId, customTitle: Properties.Resources.DashboardChartTitleSdCardReplacementOneMonth));
            charts.Add(new ChartDescription(templateId: KnownChartTemplateIds.SdCardRecommendationId, filterId: KnownFilterIds.SdCardRecommendation2MonthsFilterId, customTitle: Properties.Resources.DashboardChartTitleSdCardReplacementTwoMonths));
            charts.Add(new ChartDescription(templateId: KnownChartTemplateIds.SdCardRecommendationId, filterId: KnownFilterIds.SdCardRecommendation3MonthsFilterId, customTitle: Properties.Resources.DashboardChartTitleSdCardReplacementThreeMonths));

            return charts;
        }

        /// <summary>
        /// Three sensor count charts from one template that differ only by filter (installed,
        /// running and stopped); none of them sets a custom title.
        /// </summary>
        private IList<ChartDescription> CreateImageHealthCharts()
        {
            List<ChartDescription> charts = new List<ChartDescription>();

            charts.Add(new ChartDescription(templateId: KnownChartTemplateIds.ImageHealthSensorCountChartId, filterId: KnownFilterIds.AihaInstalledFilterId));
            charts.Add(new ChartDescription(templateId: KnownChartTemplateIds.ImageHealthSensorCountChartId, filterId: KnownFilterIds.AihaRunningFilterId));
            charts.Add(new ChartDescription(templateId: KnownChartTemplateIds.ImageHealthSensorCountChartId, filterId: KnownFilterIds.AihaStoppedFilterId));

            return charts;
        }
    }
}
