/*
 * Holds fixed GUIDs for dashboard chart templates, exposed as static get-only properties that are
 * each set once when the type initializes. Template collections pass them as template ids, as the
 * image health sensor-count and vehicle line charts do. Other templates in those collections write
 * their GUIDs inline instead. Two of the ids identify error cases for a chart template or a filter
 * that cannot be found.
 */
using System;

namespace Telvonex.EventExplorer.Dashboard.Templates.Collections
{
    /// <summary>
    /// Every value is a constant GUID literal. Changing one gives that template a different
    /// identity everywhere it is read.
    /// </summary>
    internal class KnownChartTemplateIds
    {
        public static Guid VideoAnalyticsObjectCountId { get; } = new Guid("F10BB608-D9D7-48BA-9352-BD41A876555E");

        public static Guid VideoAnalyticsObjectCount5MinutesId { get; } = new Guid("A28C08DC-24E1-4B4E-B905-5DE5BB73E360");

        public static Guid VideoAnalyticsDailyActivityId { get; } = new Guid("CFA2401A-7C6B-4EA2-9DBF-847F8896EE62");

        public static Guid VideoAnalyticsActivityHistoryId { get; } = new Guid("72F92B8A-4DCD-4E20-9A0B-F2A9633C174E");

        public static Guid VideoAnalyticsObjectCountMaxHourId { get; } = new Guid("D896F173-5F09-45FD-BAD0-EFB7BBA69D91");

        public static Guid VideoAnalyticsObjectCountByCameraId { get; } = new Guid("4ADFFB0D-B622-49BE-87D4-5FB62003508C");

        public static Guid VideoAnalyticsObjectCountByTypeId { get; } = new Guid("68F50380-3246-4453-814C-3EC75A837CEE");

        public static Guid VideoAnalyticsObjectCountByClothingColorId { get; } = new Guid("D1816459-F8FF-4666-9804-1669D816A2F5");

        public static Guid VideoAnalyticsObjectCountBySpeedId { get; } = new Guid("1D94DA67-D232-47EF-9393-7F6D218C4A45");

        public static Guid VideoAnalyticsObjectDailyMaxSpeedPatternsId { get; } = new Guid("EE4FE403-207D-4AB9-A10F-338F6CF375D9");

        public static Guid VideoAnalyticsObjectAverageSpeedId { get; } = new Guid("01E1828A-1500-43FC-B8F3-1045344F3A7E");

        public static Guid VideoAnalyticsReportCameraCountId { get; } = new Guid("2466ACA6-8B38-4F88-8F64-F09A6111A899");

        public static Guid VideoAnalyticsReportCameraListId { get; } = new Guid("C9633B93-1125-4571-985E-0BDCA8C437DE");

        /// <summary>
        /// Passed as the id of the stacked vehicle-direction chart in VehicleTemplateCollection.
        /// </summary>
        public static Guid VehicleLineChartId { get; } = new Guid("A423F694-3CB3-4939-8A25-E9CA863A15A6");

        public static Guid SdCardPopulationId { get; } = new Guid("554C4739-C17B-4218-A311-2AB4E2491FB6");

        public static Guid SdCardRecommendationId { get; } = new Guid("3060CE18-9519-40A1-8725-6147B0155D05");

        public static Guid EventsPieChartId { get; } = new Guid("7824F485-36B0-4874-8242-8E3D836F3E59");

        public static Guid CameraStatusOfflineCamerasId { get; } = new Guid("61830C5C-6C88-4373-BED1-62FF1AA003FB");

        public static Guid AlarmsBarChartId { get; } = new Guid("E507825C-6342-4D84-A6BB-6165813269B5");

        public static Guid AlarmCountId { get; } = new Guid("DCD6C48B-5835-4A82-A796-FE52271A106A");

        public static Guid AlarmsMyAlarmsBarChartId { get; } = new Guid("E1636D3B-BAE0-4BD6-B1F9-F2F2FB5C5929");

        /// <summary>
        /// Passed as the id of the sensor-count template, the only image health template whose id
        /// is taken from this class.
        /// </summary>
        public static Guid ImageHealthSensorCountChartId { get; } = new Guid("16088FE3-1151-4405-9847-DDE3872359E8");

        /// <summary>
        /// These two ids stand for a lookup that failed, for a chart template and for a filter
        /// template, rather than for a real template.
        /// </summary>
        public static Guid ErrorChartTemplateNotFoundId { get; } = new Guid("A2D753FD-098A-4E88-8E0F-EDA9163D6066");
        public static Guid ErrorFilterTemplateNotFoundId { get; } = new Guid("D4701F43-AE5E-41DE-AEFC-666988392328");
    }
}
