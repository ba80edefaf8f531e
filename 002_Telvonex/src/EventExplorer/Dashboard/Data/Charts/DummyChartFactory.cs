/*
 * Builds a fixed set of dashboard chart definitions over alarm, camera status, event, video
 * analytics and vehicle data. Each helper method declares TransformedColumns for the axis,
 * grouping and metric roles, then attaches them to chart objects that point at a data provider by
 * its Id. Time axes apply a TimeBinTransform to the timestamp column, counts come from a Count
 * SummaryTransform on that same column, and category groupings pass no transforms. CreateCharts
 * joins every helper's output into one list; nothing is cached, so each call returns fresh
 * objects.
 */
using Telvonex.EventExplorer.Dashboard.Data.Filters;
using Telvonex.EventExplorer.Dashboard.Data.Transforms;
using Telvonex.EventExplorer.Dashboard.DataProviders;
using Telvonex.EventExplorer.Dashboard.DataProviders.Metadata;
using Telvonex.EventExplorer.Dashboard.DataProviders.Vms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    internal class DummyChartFactory : IChartFactory
    {
        /// <summary>
        /// Each call builds new chart, column and filter objects, so callers can change the
        /// returned charts without affecting later calls.
        /// </summary>
        public IList<Chart> CreateCharts()
        {
            List<Chart> charts = new List<Chart>();
            
            charts.AddRange(CreateAlarmCharts());
            charts.AddRange(CreateCameraStatusCharts());
            charts.AddRange(CreateEventCharts());

            charts.Add(CreateObjectCountPerDayChart());
            charts.AddRange(CreateAnalyticsChart());
            charts.Add(CreateRealDataVehicleChart());
            
            return charts;
        }

        private IEnumerable<Chart> CreateCameraStatusCharts()
        {
            // The provider is constructed only to read its Id; charts store that identifier, not
            // the provider instance.
            var providerId = new CameraStatusProvider().Id;
                
            // Counting the timestamp column gives a row count per status slice; despite the name,
            // no TimeBinTransform is applied, so the counts are not split by hour.
            var camerasPerHour = new TransformedColumn(
                BaseDataProvider.TimestampColumn,
                new List<ITransform>()
                {
                    new SummaryTransform(SummaryFunction.Count)
                });

            // With null transforms, slices are formed from the status values as they are.
            var status = new TransformedColumn(
                CameraStatusProvider.StatusColumn,
                null);

            return new List<Chart>()
            {
                new PieChart()
                {
                    DataProviderId = providerId,
                    Group = status,
                    Metric = camerasPerHour,
                    Title = "Real data: Camera status",
                }
            };
        }

        private IEnumerable<Chart> CreateAlarmCharts()
        {
            // Hourly bins on the timestamp form the bar chart's X axis, so each bar covers one
            // hour.
            var alarmsPerHour = new TransformedColumn(
                BaseDataProvider.TimestampColumn,
                new List<ITransform>()
                {
                    new TimeBinTransform(TimeBin.Hour, false)
                });

            var alarmState = new TransformedColumn(
                VmsAlarmDataProvider.StateColumn,
                null);

            // This one Count column instance is the metric for the stacked bar and for all three
            // pie charts below.
            var alarmCount = new TransformedColumn(
                BaseDataProvider.TimestampColumn,
                new List<ITransform>() 
                {
                    new SummaryTransform(SummaryFunction.Count)
                });

            var providerId = new VmsAlarmDataProvider().Id;

            var charts = new List<Chart>()
            {
                new StackedBarChart()
                {
                    DataProviderId = providerId,
                    X = alarmsPerHour,
                    Group = alarmState,
                    Metric = alarmCount,
                    Title = "Real data: Alarms",
                }
            };

            // Each pie below regroups the same alarm rows by another raw column: name, then
            // assignee, then source.
            var alarmTypes = new TransformedColumn(
                VmsAlarmDataProvider.AlarmNameColumn, 
                null);

            // Pie charts here get no X column; Group chooses the slices and Metric gives each
            // slice its value.
            charts.Add(new PieChart()
            {
                DataProviderId = providerId,
                Group = alarmTypes,
                Metric = alarmCount,
                Title = "Real data: Alarm types",
            });

            var alarmAssignees = new TransformedColumn(
                VmsAlarmDataProvider.AssignedToColumn,
                null);

            charts.Add(new PieChart()
            {
                DataProviderId = providerId,
                Group = alarmAssignees,
                Metric = alarmCount,
                Title = "Real data: Alarm assignee",
            });

            var alarmSources = new TransformedColumn(
                BaseDataProvider.SourceColumn,
                null);

            charts.Add(new PieChart()
            {
                DataProviderId = providerId,
                Group = alarmSources,
                Metric = alarmCount,
                Title = "Real data: Alarm sources",
            });

            return charts;
        }

        /// <summary>
        /// Follows the same pattern as CreateAlarmCharts for the events provider: an hourly stacked
        /// bar grouped by event type, then pies by message and by source, all sharing eventCount.
        /// </summary>
        private IEnumerable<Chart> CreateEventCharts()
        {
            var eventsPerHour = new TransformedColumn(
                BaseDataProvider.TimestampColumn,
                new List<ITransform>()
                {
                    new TimeBinTransform(TimeBin.Hour, false)
                });

            var eventType = new TransformedColumn(
                VmsEventsDataProvider.EventTypeColumn,
                null);

            var eventCount = new TransformedColumn(
                BaseDataProvider.TimestampColumn,
                new List<ITransform>()
                {
                    new SummaryTransform(SummaryFunction.Count)
                });

            var providerId = new VmsEventsDataProvider().Id;

            var charts = new List<Chart>()
            {
                new StackedBarChart()
                {
                    DataProviderId = providerId,
                    X = eventsPerHour,
                    Group = eventType,
                    Metric = eventCount,
                    Title = "Real data: Events",
                }
            };

            var eventMessages = new TransformedColumn(
                VmsEventsDataProvider.EventMessageColumn,
                null);

            charts.Add(new PieChart()
            {
                DataProviderId = providerId,
                Group = eventMessages,
                Metric = eventCount,
                Title = "Real data: Event messages",
            });

            var eventSources = new TransformedColumn(
                BaseDataProvider.SourceColumn,
                null);

            charts.Add(new PieChart()
            {
                DataProviderId = providerId,
                Group = eventSources,
                Metric = eventCount,
                Title = "Real data: Event sources",
            });

            return charts;
        }

        /// <summary>
        /// Plots hourly vehicle counts as a stacked line, with one line per value of the AcapType
        /// column.
        /// </summary>
        private Chart CreateRealDataVehicleChart()
        {
            var vehiclesRegistered = new TransformedColumn(
                BaseDataProvider.TimestampColumn,
                new List<ITransform>()
                {
                    new TimeBinTransform(TimeBin.Hour, false)
                });

            var acapType = new TransformedColumn(
                VehicleEventDataProvider.AcapTypeColumn,
                null);

            // Counting timestamps gives the number of rows in each hour and AcapType group.
            var count = new TransformedColumn(
                BaseDataProvider.TimestampColumn,
                new List<ITransform>()
                {
                    new SummaryTransform(SummaryFunction.Count)
                });

            var providerId = new VehicleEventDataProvider().Id;

            Chart chart = new StackedLineChart()
            {
                DataProviderId = providerId,
                X = vehiclesRegistered,
                Group = acapType,
                Metric = count,
                Title = "Real data: Vehicles registered per hour"
            };

            return chart;
        }

        private Chart CreateObjectCountPerDayChart()
        {
            // Uses day bins with the second TimeBinTransform argument set to true, unlike every
            // other time axis in this class.
            var objectsPerDay = new TransformedColumn(
                BaseDataProvider.TimestampColumn,
                new List<ITransform>()
                {
                    new TimeBinTransform(TimeBin.Day, true)
                });

            var objectType = new TransformedColumn(
                VideoAnalyticsProvider.TypeColumn,
                null);

            var count = new TransformedColumn(
                BaseDataProvider.TimestampColumn,
                new List<ITransform>()
                {
                    new SummaryTransform(SummaryFunction.Count)
                });

            var providerId = new VideoAnalyticsProvider().Id;

            // The filter on the type column against "Unknown" matches the one in
            // CreateAnalyticsChart, so both object-count line charts see the same rows.
            Chart chart = new StackedLineChart()
            {
                DataProviderId = providerId,
                X = objectsPerDay,
                Group = objectType,
                Metric = count,
                Title = "Real data: Object count hours in a day",
                Filters = new List<IFilter>
                {
                    new EqualsFilter(VideoAnalyticsProvider.TypeColumn, "Unknown", true),
                }
            };

            return chart;
        }

        /// <summary>
        /// Returns three charts over the video analytics provider: per-minute counts by object
        /// type, average relative speed per type, and total count per type.
        /// </summary>
        private IList<Chart> CreateAnalyticsChart()
        {
            // Minute bins give the finest time axis in this class.
            var objectsPerMinute = new TransformedColumn(
                BaseDataProvider.TimestampColumn,
                new List<ITransform>()
                {
                    new TimeBinTransform(TimeBin.Minute, false)
                });

            var objectType = new TransformedColumn(
                VideoAnalyticsProvider.TypeColumn,
                null);

            var count = new TransformedColumn(
                BaseDataProvider.TimestampColumn,
                new List<ITransform>()
                {
                    new SummaryTransform(SummaryFunction.Count)
                });

            // Average, not Count, summarizes the relative speed column, giving the bar chart one
            // mean value for each object type on its X axis.
            var speed = new TransformedColumn(
                VideoAnalyticsProvider.RelativeSpeedColumn,
                new List<ITransform>()
                {
                    new SummaryTransform(SummaryFunction.Average)
                });

            // A single filter list instance is assigned to all three charts, so adding to or
            // removing from it changes each of them.
            var filters = new List<IFilter>
            {
                new EqualsFilter(VideoAnalyticsProvider.TypeColumn, "Unknown", true),
            };

            var providerId = new VideoAnalyticsProvider().Id;

            IList<Chart> charts = new List<Chart>()
            {
                new StackedLineChart()
                {
                    DataProviderId = providerId,
                    X = objectsPerMinute,
                    Group = objectType,
                    Metric = count,
                    Title = "Real data: Object count per minute",
                    Filters = filters
                },
                new BarChart()
                {
                    DataProviderId = providerId,
                    X = objectType,
                    Metric = speed,
                    Title = "Real data: Average speed",
                    Filters = filters
                },
                new PieChart()
                {
                    DataProviderId = providerId,
                    Group = objectType,
                    Metric = count,
                    Title = "Real data: Total object count",
                    Filters = filters
                }
            };

            return charts;
        }
    }
}
