/*
 * Holds fixed GUIDs that identify the filter options offered on dashboard charts, grouped by video
 * analytics types, SD card recommendation periods, alarm states and image health ACAP status. Each
 * is a static get-only property set once when the type initializes. The image health template
 * collection uses the three ACAP status ids for its installed, stopped and running options.
 */
using System;

namespace Telvonex.EventExplorer.Dashboard.Templates.Collections
{
    /// <summary>
    /// Every value is a GUID literal. Editing one gives that filter option a new identity.
    /// </summary>
    internal class KnownFilterIds
    {
        public static Guid VideoAnalyticsKnownTypesFilterId { get; } = new Guid("0B07B8AD-12DA-403B-903A-E805BF0F704C");

        public static Guid VideoAnalyticsHumanFilterId { get; } = new Guid("EBBDBD86-F3EA-4F6E-BF52-651CDDF23710");

        public static Guid VideoAnalyticsVehicleFilterId { get; } = new Guid("34853C0F-0708-4BF2-9C67-08CF7DA1D5B9");

        public static Guid VideoAnalyticsAllVehicleTypesFilterId { get; } = new Guid("5826864B-9689-46CA-9CA2-D70E40CECADB");

        public static Guid VideoAnalyticsSpecificVehicleTypesFilterId { get; } = new Guid("C9E83399-2E7D-4FD3-8018-4F708410795A");

        public static Guid VideoAnalyticsCarFilterId { get; } = new Guid("971E5659-80FE-4C44-84BA-3F1FDEB7B85B");

        public static Guid VideoAnalyticsTruckFilterId { get; } = new Guid("BF5E6892-96B3-4BEF-992C-21FF941CE815");

        public static Guid VideoAnalyticsBusFilterId { get; } = new Guid("82081BBD-7D64-4C17-A786-F607D7ACCC2E");

        public static Guid VideoAnalyticsBikeFilterId { get; } = new Guid("1568B895-3ADC-4287-8765-353D395364D8");

        /// <summary>
        /// These four ids cover the recommendation now and one, two and three months ahead.
        /// </summary>
        public static Guid SdCardRecommendationNowFilterId { get; } = new Guid("BD719ADC-5270-4428-AC36-391AE03CA2A3");

        public static Guid SdCardRecommendation1MonthFilterId { get; } = new Guid("927E5456-F132-4793-9DA0-26160DC9464A");

        public static Guid SdCardRecommendation2MonthsFilterId { get; } = new Guid("7DA0314B-D3BA-4C74-BA85-6D67653BF421");

        public static Guid SdCardRecommendation3MonthsFilterId { get; } = new Guid("46124094-9F72-42D3-AE3F-2376D6915870");

        public static Guid AlarmsStateNewFilterId { get; } = new Guid("55BD04B6-CF6E-42C0-9484-B307A0EFFD5E");

        public static Guid AlarmsStateInProgressFilterId { get; } = new Guid("6D3A2DCA-7FEC-494F-9543-61901895346C");

        public static Guid AlarmsStateOnHoldFilterId { get; } = new Guid("50B64555-BC09-4705-86ED-3FBADBBF314C");

        /// <summary>
        /// Used together in GetAcapStatusFilterOptions: installed for the option with no extra
        /// condition, stopped for the inverted status match and running for the direct status
        /// match.
        /// </summary>
        public static Guid AihaInstalledFilterId { get; } = new Guid("E960DB43-7DD4-4283-834C-6F2ED354BF10");

        public static Guid AihaStoppedFilterId { get; } = new Guid("8C655A86-19F0-4070-9589-56CAF8B62CA9");

        public static Guid AihaRunningFilterId { get; } = new Guid("D0C8F4AD-3393-49C8-ADA2-F21D810F31CF");
    }
}
