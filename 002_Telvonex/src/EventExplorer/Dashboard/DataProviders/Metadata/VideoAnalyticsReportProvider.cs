/*
 * Turns the search report of an attached video analytics provider into per-minute camera rows of
 * search coverage, plus a flag for detected object attributes. It runs no searches of its own. The
 * DataProviderControl setter subscribes to the attached provider's events. Every new search report
 * clears all rows and rebuilds them from that report's device reports. The attached provider's
 * completion marks later reports as live and is passed on, as are its live data errors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Telvonex.ApplicationTracking;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using Telvonex.OptimizerCommon.Util.Data;
using Tracker = Telvonex.OptimizerCommon.Tracking.Tracker;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Metadata
{
    /// <summary>
    /// Handles retrieving and caching report information gathered by video analytics scenarios.
    /// </summary>
    internal class VideoAnalyticsReportProvider : BaseDataProvider, IAttachedDataProvider<VideoAnalyticsProvider>
    {
        public VideoAnalyticsReportProvider() : base(new Guid("2AE327E4-19DE-4BCF-A749-29A5BF9DE837"), Resources.DataProviderVideoAnalyticsReportName, new List<ColumnDefinition> { CoveragePercentColumn, ObjectAttributesDetectedColumn })
        {
        }

        /// <summary>
        /// Gets a column definition for information about search coverage.
        /// </summary>
        public static ColumnDefinition CoveragePercentColumn
        {
            get
            {
                return new ColumnDefinition(CoverageKey, typeof(double), Resources.DataProviderVideoAnalyticsReportColumnCoverage, null, DataProperties.FromType(typeof(double)));
            }
        }

        /// <summary>
        /// Gets a column definition for information about the presence of object attributes.
        /// </summary>
        public static ColumnDefinition ObjectAttributesDetectedColumn
        {
            get
            {
                return new ColumnDefinition(ObjectAttributesKey, typeof(bool), Resources.DataProviderVideoAnalyticsReportColumnObjectAttributes, null, null);
            }
        }

        /// <inheritdoc />
        public override DataProviderCapabilities Capabilities => DataProviderCapabilities.HistoricalData | DataProviderCapabilities.Live | DataProviderCapabilities.OfflineMode;

        /// <inheritdoc />
        public override IList<Guid> SupportedDataSourceTypes
        {
            get
            {
                return new List<Guid> { DataSourceTypeIds.Camera }.ToList();
            }
        }

        /// <inheritdoc />
        public VideoAnalyticsProvider DataProviderControl
        {
            get => dataProviderControl;
            set
            {
                // Setting this attaches the provider. All rows come from the three events
                // subscribed below, so nothing is produced until it is set.
                dataProviderControl = value;
                dataProviderControl.Complete += DataProviderControl_Complete;
                dataProviderControl.LiveDataError += DataProviderControl_LiveDataError;
                dataProviderControl.NewSearchReport += DataProviderControl_NewSearchReport;
            }
        }

        private void DataProviderControl_Complete(object sender, CompleteEventArgs e)
        {
            // After the attached provider completes, later reports are sent as live data and their
            // failures are reported.
            isLive = true;
            NotifyComplete();
        }

        private void DataProviderControl_LiveDataError(object sender, DataErrorEventArgs e)
        {
            NotifyLiveDataError(e.Error);
        }

        private void DataProviderControl_NewSearchReport(object sender, EventArgs e)
        {
            try
            {
                var searchReport = DataProviderControl.SearchReport;
                // Rows are rebuilt from scratch for each report, so the rows from the previous
                // report are dropped first.
                ResetData();

                foreach (var deviceReport in searchReport.DeviceReports)
                {
                    AddRowsFromDeviceReport(deviceReport.Key, deviceReport.Value);
                }

                NotifyNewData(isLive);
            }
            catch (Exception ex)
            {
                // Before completion, an exception while building rows is swallowed. After
                // completion it is reported as a live data error.
                if (isLive)
                {
                    NotifyLiveDataError(ex);
                }
            }
        }
        private void AddRowsFromDeviceReport(DeviceId deviceId, DeviceReport deviceReport)
        {
            var coverageSegments = CalculateCoverageSegments(deviceReport, reportSegmentDuration);

            foreach (var (searchedInterval, coveragePercent) in coverageSegments)
            {
                // The segment start is converted to UTC for the row time. Every segment row of a
                // device carries the same attributes flag, taken from the whole device report.
                AddNewRow(searchedInterval.ToUniversalTime(), dataProviderControl.MetadataToDataSourceMap[deviceId],
                        new List<RowCellValue>
                        {
                            new RowCellValue(CoveragePercentColumn, coveragePercent),
                            new RowCellValue(ObjectAttributesDetectedColumn, IsObjectAttributesDetected(deviceReport))
                        });
            }
        }

        /// <summary>
        /// Calculates the coverage segments in the given report.
        /// </summary>
        /// <remarks>
        /// Returns tuples with (
        /// <strong>time</strong>: the timestamp of the first second in the segment, 
        /// <strong>coverage</strong>: coverage percent of the segment).
        /// </remarks>
        private List<(DateTime, double)> CalculateCoverageSegments(DeviceReport deviceReport, TimeSpan segmentDuration)
        {
            var result = new List<(DateTime, double)>();

            // Example: a searched range from 12:00:00 lasting 3 min 30 s gives three one-minute
            // segments, starting 12:00, 12:01 and 12:02. The trailing 30 s get no row because the
            // segment count is truncated.
            foreach (var searchedRange in deviceReport.SearchedRanges.Items)
            {
                var segmentStart = searchedRange.From;
                var numberOfSegments = (int)(searchedRange.Duration.Ticks / segmentDuration.Ticks);

                for (var i = 0; i < numberOfSegments; i++)
                {
                    var nextSegmentTime = segmentStart + segmentDuration;
                    // The segment ends one tick before the next one starts, so data on a boundary
                    // counts towards only one segment.
                    var segmentRange = new TimeRangeCollection(segmentStart, nextSegmentTime.AddTicks(-1));
                    // Only the part of the device's data ranges that lies inside this segment
                    // counts towards its coverage.
                    var segmentDataRange = deviceReport.DataRanges.Intersection(segmentRange);
                    var coverage = CalculateCoverage(segmentRange, segmentDataRange);

                    // The row timestamp is the first second of the segment, for example 12:00:00 for the
                    // segment 12:00:00 to 12:00:59.
                    result.Add((segmentStart, coverage));
                    segmentStart = nextSegmentTime;
                }
            }

            return result;
        }

        private double CalculateCoverage(TimeRangeCollection searchedRanges, TimeRangeCollection dataRanges)
        {
            // A zero-length searched range would divide by zero, so it counts as 0 percent.
            if (searchedRanges.Duration.TotalSeconds == 0)
                return 0;

            // Example: 45 seconds of data within a one-minute segment gives about 75 percent.
            return 100 * dataRanges.Duration.TotalSeconds / searchedRanges.Duration.TotalSeconds;
        }

        private bool IsObjectAttributesDetected(DeviceReport deviceReport)
        {
            return deviceReport.DetectedObjectAttributes != ObjectAttribute.None;
        }

        [Localizable(false)]
        private const string CoverageKey = "coverage";

        [Localizable(false)]
        private const string ObjectAttributesKey = "object-attributes";

        private VideoAnalyticsProvider dataProviderControl;
        private bool isLive;
        /// <summary>
        /// Sets the width of each coverage row. It is also the divisor for the segment count in
        /// CalculateCoverageSegments, so it must not be zero.
        /// </summary>
        private readonly TimeSpan reportSegmentDuration = TimeSpan.FromMinutes(1);
    }
}
