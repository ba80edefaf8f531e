/*
 * Builds two fixed dashboards, an admin one and an operator one, each a list of chart definitions
 * that pair a data provider's id with grouped, filtered and summarised columns. TryGetDashboard is
 * the only public entry: it matches the requested id against the two static GUIDs and assembles
 * the chosen dashboard from the private Create*Chart helpers. Every call builds new chart objects,
 * columns and filters, except for the two five-minute time-range filter fields, which belong to
 * the factory instance and are shared by the trend charts. The admin flag affects only the
 * operator dashboard, where it adds the coverage report table; the SD-card charts join the admin
 * dashboard only when the feature flag is on.
 */
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.Data.Filters;
using Telvonex.EventExplorer.Dashboard.Data.Transforms;
using Telvonex.EventExplorer.Dashboard.DataProviders;
using Telvonex.EventExplorer.Dashboard.DataProviders.Device;
using Telvonex.EventExplorer.Dashboard.DataProviders.Metadata;
using Telvonex.EventExplorer.Dashboard.DataProviders.Vms;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using VideoOS.Platform.Login;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Telvonex.EventExplorer.Dashboard.Services
{
    internal class StaticDashboardFactory : IDashboardFactory
    {
        /// <summary>
        /// Fixed ids callers pass to TryGetDashboard; they are also stored in the built dashboards,
        /// so changing them changes which id selects each dashboard.
        /// </summary>
        public static readonly Guid AdminDashboardId = new Guid("7B1B7550-01E5-4BCB-9F31-D9D5ADAD2606");
        public static readonly Guid OperatorDashboardId = new Guid("B78245A3-C3C2-48D7-A111-5B2EC4FA81BF");

        // These are NOT localized
        [Localizable(false)]
        private const string AdminDashboardInternalName = "Admin";
        [Localizable(false)]
        private const string OperatorDashboardInternalName = "Operator";
        [Localizable(false)]
        private const string TrackingMetricSceneAnalysisCameras = "SceneAnalysisCameras";
        [Localizable(false)]
        private const string TrackingMetricOfflineCameras = "OfflineCameras";
        [Localizable(false)]
        private const string UserFormat = "{0} ({1})";

        /// <summary>
        /// Returns true with a newly built dashboard for either known id and false with null for
        /// any other id, including Guid.Empty. isAdmin is ignored for the admin id and only decides
        /// whether the operator dashboard gets the report table.
        /// </summary>
        public bool TryGetDashboard(Guid id, bool isAdmin, out Data.Dashboard dashboard)
        {
            if (id == AdminDashboardId)
            {
                dashboard = GetAdminDashboard();
                return true;
            }

            if (id == OperatorDashboardId)
            {
                dashboard = GetOperatorDashboard(isAdmin);
                return true;
            }

            dashboard = null;
            return false;
        }

        /// <summary>
        /// Chart order here is the order the list is handed to the dashboard: alarm charts, the
        /// offline-camera number, the event pie, then the SD-card charts if
        /// FeatureFlags.SdCardHealth is set.
        /// </summary>
        private Data.Dashboard GetAdminDashboard()
        {
            List<Chart> charts = new List<Chart>();

            charts.AddRange(CreateAlarmCharts());
            charts.Add(CreateCameraStatusChart());
            charts.AddRange(CreateEventCharts());
            if (FeatureFlags.SdCardHealth)
            {
                charts.AddRange(CreateDeviceHealthCharts());
            }

            // The last argument is true here and false for the operator dashboard; it is the only
            // constructor argument besides id, name and charts that differs between the two.
            return new Data.Dashboard(AdminDashboardId, AdminDashboardInternalName, charts, true);
        }

        /// <summary>
        /// Video analytics charts come first, then vehicle and personal alarm charts; the coverage
        /// table is appended last and only when isAdmin is true.
        /// </summary>
        private Data.Dashboard GetOperatorDashboard(bool isAdmin)
        {
            List<Chart> charts = new List<Chart>();

            charts.AddRange(CreateVideoAnalyticsChart());
            charts.AddRange(CreateVehicleCharts());
            charts.AddRange(CreateOperatorAlarmCharts());

            if (isAdmin)
            {
                charts.AddRange(CreateReportCharts());
            }

            return new Data.Dashboard(OperatorDashboardId, OperatorDashboardInternalName, charts, false);
        }

        /// <summary>
        /// A single pie with one slice per event name, each slice sized by how many event rows
        /// carry that name.
        /// </summary>
        private IList<Chart> CreateEventCharts()
        {
            TransformedColumn pieRingColumn = new TransformedColumn(VmsEventsDataProvider.EventNameColumn);
            TransformedColumn sliceColumn = new TransformedColumn(BaseDataProvider.SourceColumn);

            // Counting the index column turns each group into its row count, so a group with 12
            // events gets a slice of 12; the same pattern gives every count metric in this
            // factory.
            TransformedColumn pieSliceOrColumnHeightColumn = new TransformedColumn(BaseDataProvider.IndexColumn, new List<ITransform>()
            {
                new SummaryTransform(SummaryFunction.Count, false)
            });

            Guid dataProviderId = new VmsEventsDataProvider().Id;

            return new List<Chart>
            {
                new PieChart
                {
                    DataProviderId = dataProviderId,
                    Group = pieRingColumn,
                    Metric = pieSliceOrColumnHeightColumn,
                    Title = Resources.DashboardChartTitleEvents,
                    Size = ChartSize.LSq,
                },
            };
        }

        /// <summary>
        /// Three charts over SD-card health rows: a pie of card types and two counts of cards whose
        /// remaining days fall under a limit.
        /// </summary>
        private IEnumerable<Chart> CreateDeviceHealthCharts()
        {
            TransformedColumn daysLeftColumn = new TransformedColumn(SdCardHealthProvider.DaysRemainingColumn);
            TransformedColumn typeRingColumn = new TransformedColumn(SdCardHealthProvider.CardTypeColumn);

            TransformedColumn pieSliceOrColumnHeightColumn = new TransformedColumn(BaseDataProvider.IndexColumn, new List<ITransform>()
            {
                new SummaryTransform(SummaryFunction.Count, false)
            });

            Guid dataProviderId = new SdCardHealthProvider().Id;

            List<Chart> charts = new List<Chart>();
            charts.Add(new PieChart
            {
                DataProviderId = dataProviderId,
                Metric = pieSliceOrColumnHeightColumn,
                Group = typeRingColumn,
                Title = "SD-card types",
                InfoText = "TBD",
            });
            // Cards with at most 30 days left; a card with exactly 30 days is included because the
            // comparison is less than or equal.
            charts.Add(new BigNumber
            {
                DataProviderId = dataProviderId,
                Metric = pieSliceOrColumnHeightColumn,
                Filters = new List<IFilter>()
                {
                    new NumericFilter(daysLeftColumn.Column, NumericOperations.LessThanOrEqual, 30)
                },
                Title = "SD-card replacement recommendations (1 month)",
                InfoText = "TBD",
            });
            // This limit of 365 days also covers every card counted by the 30-day chart, so a card
            // with 10 days left appears in both numbers.
            charts.Add(new BigNumber
            {
                DataProviderId = dataProviderId,
                Metric = pieSliceOrColumnHeightColumn,
                Filters = new List<IFilter>()
                {
                    new NumericFilter(daysLeftColumn.Column, NumericOperations.LessThanOrEqual, 365)
                },
                Title = "SD-card replacement recommendations (1 year)",
                InfoText = "TBD",
            });

            return charts;
        }

        /// <summary>
        /// Returns a bar chart of alarms per alarm name stacked by source, plus two counts of
        /// alarms in the new and in-progress states. All three share one count column and one
        /// provider id.
        /// </summary>
        private IList<Chart> CreateAlarmCharts()
        {
            TransformedColumn xGroupColumn = new TransformedColumn(VmsAlarmDataProvider.AlarmNameColumn);
            TransformedColumn stackGroupColumn = new TransformedColumn(VmsAlarmDataProvider.StateColumn);
            TransformedColumn sliceColumn = new TransformedColumn(BaseDataProvider.SourceColumn);

            // One column instance is reused as the metric by all three charts below.
            TransformedColumn stackHeightColumn = new TransformedColumn(BaseDataProvider.IndexColumn, new List<ITransform>()
            {
                new SummaryTransform(SummaryFunction.Count, false)
            });

            Guid dataProviderId = new VmsAlarmDataProvider().Id;

            return new List<Chart>
            {
                new StackedCartesianChart(VisualizationType.Bar)
                {
                    DataProviderId = dataProviderId,
                    X = xGroupColumn,
                    Group = sliceColumn,
                    Metric = stackHeightColumn,
                    Title = Resources.DashboardChartTitleAlarms,
                    ShowTooltips = false,
                },
                new BigNumber
                {
                    DataProviderId = dataProviderId,
                    Metric = stackHeightColumn,
                    Filters = new List<IFilter>
                    {
                        new EqualsFilter(stackGroupColumn.Column, VmsAlarmDataProvider.StateValueNew),
                    },
                    Title = Resources.DashboardChartTitleNewAlarms,
                },
                new BigNumber
                {
                    DataProviderId = dataProviderId,
                    Metric = stackHeightColumn,
                    Filters = new List<IFilter>
                    {
                        new EqualsFilter(stackGroupColumn.Column, VmsAlarmDataProvider.StateValueInProgress),
                    },
                    Title = Resources.DashboardChartTitleAlarmsInProgress,
                }
            };
        }

        /// <summary>
        /// Builds the operator's own alarm bar chart, restricted to alarms whose assigned-to value
        /// equals a string built from the cached login. Only the first cached login is read; First
        /// throws InvalidOperationException when the list is empty.
        /// </summary>
        private IList<Chart> CreateOperatorAlarmCharts()
        {
            List<LoginSettings> loginSettingsList = LoginSettingsCache.LoginSettings;
            // Produces "name (qualified name)" with only the qualified part lowercased, e.g. "Op1"
            // and "DOMAIN\Op1" give "Op1 (domain\op1)"; the assigned-to column must hold exactly
            // this text for the equals filter to match.
            string user = string.Format(UserFormat, loginSettingsList.First().UserName, loginSettingsList.First().FullyQualifiedUserName.ToLower());

            TransformedColumn xGroupColumn = new TransformedColumn(VmsAlarmDataProvider.AlarmNameColumn);
            TransformedColumn stackGroupColumn = new TransformedColumn(VmsAlarmDataProvider.StateColumn);
            TransformedColumn stackHeightColumn = new TransformedColumn(BaseDataProvider.IndexColumn, new List<ITransform>()
            {
                new SummaryTransform(SummaryFunction.Count, false)
            });

            // Both filters are attached to the chart; the closed-state filter carries an extra
            // true argument that the equals filter on the assignee does not.
            List<IFilter> filters = new List<IFilter>
            {
                new EqualsFilter(VmsAlarmDataProvider.AssignedToColumn, user),
                new EqualsFilter(VmsAlarmDataProvider.StateColumn, VmsAlarmDataProvider.StateValueClosed, true),
            };

            Guid dataProviderId = new VmsAlarmDataProvider().Id;

            return new List<Chart>
            {
                new StackedCartesianChart(VisualizationType.Bar)
                {
                    // Axes are swapped compared with the admin alarm chart: here X is the alarm
                    // state and the stacks are alarm names.
                    DataProviderId = dataProviderId,
                    X = stackGroupColumn,
                    Group = xGroupColumn,
                    Metric = stackHeightColumn,
                    Title = Resources.DashboardChartTitleMyAlarms,
                    Description = Resources.DashboardChartDescriptionMyAlarms,
                    Filters = filters,
                    Size = ChartSize.M,
                    ShowTooltips = false,
                },
            };
        }

        /// <summary>
        /// Builds the video-analytics section of the operator dashboard: a scene-analysis camera
        /// count, total, trend and peak numbers, two line charts and three pies. Most charts limit
        /// rows to people and vehicle object types and read from one provider id.
        /// </summary>
        private IList<Chart> CreateVideoAnalyticsChart()
        {
            // Five-minute buckets for the activity-history line, so detections at 10:02 and 10:04
            // land in the same point.
            TransformedColumn sliceColumn = new TransformedColumn(BaseDataProvider.TimestampColumn, new List<ITransform>()
            {
                new TimeBinTransform(TimeBin.Minutes5)
            });

            TransformedColumn sliceRingColumn = new TransformedColumn(BaseDataProvider.SourceColumn);
            TransformedColumn stackGroupColumn = new TransformedColumn(VideoAnalyticsProvider.TypeColumn);
            TransformedColumn upperBodyColorColumn = new TransformedColumn(VideoAnalyticsProvider.UpperBodyColorColumn);

            // Hourly buckets built with an extra true flag, used as the X axis of the daily
            // activity pattern line.
            TransformedColumn stackXGroupColumn = new TransformedColumn(BaseDataProvider.TimestampColumn, new List<ITransform>()
            {
                new TimeBinTransform(TimeBin.Hour, true)
            });

            TransformedColumn sliceHeightColumn = new TransformedColumn(BaseDataProvider.IndexColumn, new List<ITransform>()
            {
                new SummaryTransform(SummaryFunction.Count, false)
            });

            // Object types are compared as display strings, so the filters depend on the data
            // provider emitting the same text that AsDisplayString returns.
            string peopleObjectType = ObjectClassTypeDescription.AsDisplayString(ObjectClassType.HumanFace);

            string[] vehicleObjectTypes = new string[]
            {
                ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Car),
                ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Bike),
                ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Bus),
                ObjectClassTypeDescription.AsDisplayString(ObjectClassType.Truck),
                ObjectClassTypeDescription.AsDisplayString(ObjectClassType.LicensePlate),
            };
  
            // Keeps rows whose type is human face or one of the five vehicle types and whose type
            // is not empty; shared by the total, line and first two pie charts.
            List<IFilter> barAndPieFilters = new List<IFilter>()
            {
                new InListFilter(VideoAnalyticsProvider.TypeColumn, new[] { peopleObjectType }.Concat(vehicleObjectTypes).ToList<object>()),
                new NotEmptyFilter( VideoAnalyticsProvider.TypeColumn),
            };

            Guid dataProviderId = new VideoAnalyticsProvider().Id;

            // The transform list is hour binning, a count and then a max; with hourly counts of 3,
            // 7 and 2 the final max step would yield 7, which is what the peak numbers display.
            TransformedColumn typeAndDateFromColumn = new TransformedColumn(BaseDataProvider.TimestampColumn, new List<ITransform>()
            {
                new TimeBinTransform(TimeBin.Hour, false),
                new SummaryTransform(SummaryFunction.Count, false),
                new SummaryTransform(SummaryFunction.Max, false),
            });

            // People are identified only by the human-face type, so this filter drives every
            // people count, trend and peak below.
            var currentCountFilter = new EqualsFilter(stackGroupColumn.Column, peopleObjectType);

            var vehicleTypeFilter = new InListFilter(stackGroupColumn.Column, vehicleObjectTypes.ToList<object>());

            // The first entry is the scene-analysis camera count from the report provider, so this
            // list mixes two provider ids.
            var result = new List<Chart>
            {
                CreateVideoAnalyticsReportChart(true),

                new BigNumber
                {
                    Title = Resources.DashboardChartTitleTotalCount,
                    InfoText = Resources.DashboardChartInfoTextTotalCount,
                    DataProviderId = dataProviderId,
                    Metric = sliceHeightColumn,
                    Filters = barAndPieFilters,
                },
                new BigNumberWithTrend
                {
                    Title = Resources.DashboardChartTitlePeopleCountLast,
                    InfoText = Resources.DashboardChartInfoTextPeopleCountLast,
                    DataProviderId = dataProviderId,
                    CurrentValueChart = new BigNumber
                    {
                        Metric = sliceHeightColumn,
                        Filters = new List<IFilter>()
                        {
                            lastfiveMinutesFilter,
                            currentCountFilter,
                        },
                    },
                    LastValueChart = new BigNumber
                    {
                        Metric = sliceHeightColumn,
                        Filters = new List<IFilter>()
                        {
                            prevLastfiveMinutesFilter,
                            currentCountFilter,
                        },
                    },
                },
                new BigNumberWithTrend
                {
                    Title = Resources.DashboardChartTitleVehicleCountLast,
                    InfoText = Resources.DashboardChartInfoTextVehicleCountLast,
                    DataProviderId = dataProviderId,
                    CurrentValueChart = new BigNumber
                    {
                        Metric = sliceHeightColumn,
                        Filters = new List<IFilter>()
                        {
                            lastfiveMinutesFilter,
                            vehicleTypeFilter,
                        },
                    },
                    LastValueChart = new BigNumber
                    {
                        Metric = sliceHeightColumn,
                        Filters = new List<IFilter>()
                        {
                            prevLastfiveMinutesFilter,
                            vehicleTypeFilter,
                        },
                    },
                },

                new BigNumber
                {
                    Title = Resources.DashboardChartTitlePeopleCountPeak,
                    InfoText = Resources.DashboardChartInfoTextPeopleCountPeak,
                    DataProviderId = dataProviderId,
                    Metric = typeAndDateFromColumn,
                    Filters = new List<IFilter>() { currentCountFilter},
                },
                new BigNumber
                {
                    Title = Resources.DashboardChartTitleVehicleCountPeak,
                    InfoText = Resources.DashboardChartInfoTextVehicleCountPeak,
                    DataProviderId = dataProviderId,
                    Metric = typeAndDateFromColumn,
                    Filters = new List<IFilter>() { vehicleTypeFilter },
                },

                new StackedCartesianChart(VisualizationType.Line)
                {
                    DataProviderId = dataProviderId,
                    X = stackXGroupColumn,
                    Group = stackGroupColumn,
                    Metric = new TransformedColumn(BaseDataProvider.IndexColumn, new List<ITransform>()
                    {
                        new SummaryTransform(SummaryFunction.Count, true)
                    }),
                    Title = Resources.DashboardChartTitleDailyActivityPatterns,
                    Description = Resources.DashboardChartDescriptionDailyActivityPatterns,
                    Filters = barAndPieFilters,
                },
                new StackedCartesianChart(VisualizationType.Line)
                {
                    DataProviderId = dataProviderId,
                    X = sliceColumn,
                    Group = stackGroupColumn,
                    Metric = sliceHeightColumn,
                    Title = Resources.DashboardChartTitleActivityHistory,
                    Description = Resources.DashboardChartDescriptionActivityHistory,
                    Filters = barAndPieFilters,
                },
                new PieChart
                {
                    DataProviderId = dataProviderId,
                    Group = stackGroupColumn,
                    Metric = sliceHeightColumn,
                    Title = Resources.DashboardChartTitleDetectedObjectsByType,
                    Filters = barAndPieFilters,
                    Description = Resources.DashboardChartDescriptionDetectedObjectsByType,
                },
                new PieChart
                {
                    DataProviderId = dataProviderId,
                    Group = sliceRingColumn,
                    Metric = sliceHeightColumn,
                    Title = Resources.DashboardChartTitleDetectedObjectsByCamera,
                    Filters = barAndPieFilters,
                    Description = Resources.DashboardChartDescriptionDetectedObjectsByCamera,
                },
                new PieChart
                {
                    DataProviderId = dataProviderId,
                    Group = upperBodyColorColumn,
                    Metric = sliceHeightColumn,
                    Title = Resources.DashboardChartTitleDetectedPeopleByColor,
                    Description = Resources.DashboardChartDescriptionDetectedPeopleByColor,
                    Filters = new List<IFilter>
                    {
                        new NotEmptyFilter(VideoAnalyticsProvider.UpperBodyColorColumn),
                    },
                },
            };

            return result;
        }

        /// <summary>
        /// Wraps the coverage report table in a list so it can be appended with AddRange like the
        /// other helpers.
        /// </summary>
        private IList<Chart> CreateReportCharts()
        {
            var result = new List<Chart>
            {
                CreateVideoAnalyticsReportChart(false),
            };

            return result;
        }

        /// <summary>
        /// Returns a different chart type depending on the flag: true gives a count of report rows
        /// with object attributes detected, false gives a table of average coverage percent per
        /// source.
        /// </summary>
        private Chart CreateVideoAnalyticsReportChart(bool effectiveCameraCount)
        {
            Guid dataProviderId = new VideoAnalyticsReportProvider().Id;

            var sliceColumn = new TransformedColumn(BaseDataProvider.SourceColumn);
            var sliceHeightColumn = new TransformedColumn(BaseDataProvider.IndexColumn, new List<ITransform>()
            {
                new SummaryTransform(SummaryFunction.Count, false),
            });
            // Averaging the coverage column per source turns several report rows for a camera,
            // e.g. 40 and 60 percent, into one value of 50.
            var stackXColumn = new TransformedColumn(VideoAnalyticsReportProvider.CoveragePercentColumn, new List<ITransform>() { new SummaryTransform(SummaryFunction.Average, false) });

            if (effectiveCameraCount)
            {
                // MetricTrackingName is set only on this number and on the offline-camera number,
                // using the non-localized constants.
                return new BigNumber
                {
                    DataProviderId = dataProviderId,
                    Metric = sliceHeightColumn,
                    Filters = new List<IFilter>() { new EqualsFilter(VideoAnalyticsReportProvider.ObjectAttributesDetectedColumn, true) },
                    Title = Resources.DashboardChartTitleSceneAnalysisCameras,
                    InfoText = Resources.DashboardChartInfoTextSceneAnalysisCameras,
                    MetricTrackingName = TrackingMetricSceneAnalysisCameras,
                };
            }
            else
            {
                return new TableChart
                {
                    DataProviderId = dataProviderId,
                    Group = sliceColumn,
                    Metric = stackXColumn,
                    Title = Resources.DashboardChartTitleVideoAnalyticsCoverage,
                    InfoText = Resources.DashboardChartInfoTextVideoAnalyticsCoverage,
                    GroupHeader = Resources.DashboardChartGroupHeaderVideoAnalyticsCoverage,
                    MetricHeader = Resources.DashboardChartMetricHeaderVideoAnalyticsCoverage,
                };
            }
        }

        /// <summary>
        /// Counts camera status rows whose status is offline or unknown, shown as one number on the
        /// admin dashboard.
        /// </summary>
        private Chart CreateCameraStatusChart()
        {
            Guid dataProviderId = new CameraStatusProvider().Id;

            TransformedColumn pieSliceOrColumnHeightColumn = new TransformedColumn(BaseDataProvider.IndexColumn, new List<ITransform>()
            {
                new SummaryTransform(SummaryFunction.Count, false)
            });

            TransformedColumn statusColumn = new TransformedColumn(CameraStatusProvider.StatusColumn);

            // The list holds localized resource strings, so it matches only when the status column
            // contains the same localized text for the current culture.
            InListFilter offlineFilter = new InListFilter(statusColumn.Column, new List<object>
            {
                Resources.DeviceStatusOffline,
                Resources.DeviceStatusUnknown,
            });

            return new BigNumber
            {
                DataProviderId = dataProviderId,
                Metric = pieSliceOrColumnHeightColumn,
                Filters = new List<IFilter> { offlineFilter },
                Title = Resources.DashboardChartTitleOfflineCameras,
                InfoText = Resources.DashboardChartInfoTextOfflineCameras,
                MetricTrackingName = TrackingMetricOfflineCameras,
            };
        }

        /// <summary>
        /// An area chart of vehicle events per five-minute bucket, stacked by travel direction.
        /// </summary>
        private List<Chart> CreateVehicleCharts()
        {
            Guid dataProviderId = new VehicleEventDataProvider().Id;

            TransformedColumn ringColumn = new TransformedColumn(VehicleEventDataProvider.DirectionColumn);
            TransformedColumn stackColumn = new TransformedColumn(BaseDataProvider.TimestampColumn, new List<ITransform>()
            {
                new TimeBinTransform(TimeBin.Minutes5)
            });

            TransformedColumn columnHeightColum = new TransformedColumn(BaseDataProvider.IndexColumn, new List<ITransform>()
            {
                new SummaryTransform(SummaryFunction.Count, false)
            });

            return new List<Chart>()
            {
                new StackedCartesianChart(VisualizationType.Area)
                {
                    DataProviderId = dataProviderId,
                    X = stackColumn,
                    Group = ringColumn,
                    Metric = columnHeightColum,
                    Title = Resources.DashboardChartTitleIdentifiedVehicles,
                    Description = Resources.DashboardChartDescriptionIdentifiedVehicles,
                }
            };
        }

        /// <summary>
        /// Instance fields are initialized before any method runs, so the charts built above can
        /// use them despite appearing earlier in the file. The previous window is built from ten
        /// and five minutes, the current one from five minutes alone.
        /// </summary>
        private readonly TimeRangeFilter lastfiveMinutesFilter = new TimeRangeFilter(TimeSpan.FromMinutes(5));
        private readonly TimeRangeFilter prevLastfiveMinutesFilter = new TimeRangeFilter(TimeSpan.FromMinutes(10), TimeSpan.FromMinutes(5));
    }
}
