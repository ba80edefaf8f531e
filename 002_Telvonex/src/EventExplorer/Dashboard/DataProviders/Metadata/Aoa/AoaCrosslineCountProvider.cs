/*
 * Turns cumulative crossline counter events from analytics scenarios into rows of per-object-type
 * count changes. Each data source has one cached "last event" for live data and one for playback.
 * AddRowsFromEvent compares each new event with the cached one, and each counter that rose adds a
 * row with the increase, stamped with the newer event's time. Playback events must arrive newest
 * first and live events oldest first. The newest playback event also becomes the first live
 * baseline. After the base fetch, whatever is left in the playback cache is flushed as a single
 * count.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.DataSources.Aoa;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.Metadata.EventSearch;
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using Tracker = Telvonex.OptimizerCommon.Tracking.Tracker;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Metadata.Aoa
{
    [Localizable(false)]
    internal class AoaCrosslineCountProvider : AoaScenarioBaseDataProvider
    {
        public AoaCrosslineCountProvider() : base(new Guid("2561E25B-23B7-409C-A85C-7088C5B93A75"), Resources.DataProviderAoaCrosslineCountersName,
            new List<ColumnDefinition> { ObjectCountColumn, ObjectCountRelativeColumn, ObjectTypeColumn })
        {
        }
        protected override async Task HandleFetchAsync(IDataScope dataScope, DataProviderOptions options, System.Threading.CancellationToken ct)
        {
            // Both caches are cleared before the base fetch, so no baseline left from an earlier
            // fetch is diffed against the new events.
            playbackEventCache.Clear();
            liveEventCache.Clear();
            await base.HandleFetchAsync(dataScope, options, ct);
            foreach (var dataScopeItem in dataScope.Items.Where(i => i.DataSource.Type == DataSourceTypeIds.AoaScenario))
            {
                if (ScenarioDescriptions.TryGetDescription(dataScopeItem.DataSource, out var description))
                {
                    // Playback arrives newest first, so the event left here is the oldest for the
                    // source. It has no earlier event to diff against, so FlushCache records it as
                    // one object of the type named in its reason.
                    FlushCache(playbackEventCache, dataScopeItem.DataSource, description);
                }
            }
        }

        /// <summary>
        /// Live example: cached totalHuman is 10 and the new event has 13, so a row of +3 for Human
        /// is added at the new event's time. A new count of 2 after 10 gives a row of 2 rather than
        /// -8.
        /// </summary>
        protected override void AddRowsFromEvent(IDataSource dataSource, AoaScenarioDescription description, MatchEventArgs e, bool isLive)
        {
            var currentEvent = e;
            MatchEventArgs cachedEvent = null;

            var cache = isLive ? liveEventCache : playbackEventCache;

            if (cache.TryGetValue(dataSource.Id, out cachedEvent))
            {
                // The diff treats one event of the pair as the newer one, so live events may not
                // go back in time and playback events may not go forward; equal timestamps pass.
                if (isLive && e.Timestamp < cachedEvent.Timestamp ||
                   !isLive && e.Timestamp > cachedEvent.Timestamp)
                {
                    throw new InvalidOperationException("Count events must arrive in " + (isLive ? "ascending" : "descending") + " order");
                }
            }
            else if (!isLive && !liveEventCache.ContainsKey(dataSource.Id))
            {
                // The first playback event for a source is its newest, so it also seeds the live
                // baseline. The first live event can then be diffed against it instead of only
                // being cached.
                liveEventCache[dataSource.Id] = currentEvent;
            }

            if (cachedEvent != null)
            {
                foreach (var item in metadataPropertyMap)
                {
                    // A counter missing from either event of the pair adds no row for that pair.
                    if (TryGetObjectCountFromEvent(cachedEvent, item.Key, out var cachedCount) &&
                        TryGetObjectCountFromEvent(currentEvent, item.Key, out var currentCount))
                    {
                        // For playback, cachedCount belongs to the newer event, so the subtraction
                        // is reversed to keep an increase positive.
                        var countDiff = isLive ? currentCount - cachedCount : cachedCount - currentCount;   // for reverse search cachedCount is the newer count
                        if (countDiff != 0)
                        {
                            // When the newer count is below the older one, the newer count itself
                            // becomes the row value, as if counting had started again from zero.
                            if (countDiff < 0)
                            {
                                if (isLive)
                                {
                                    countDiff = currentCount;
                                }
                                else
                                {
                                    countDiff = cachedCount;
                                }
                            }

                            // The row takes the newer event's time: the current event when live,
                            // the cached one in playback.
                            AddDiffCountRow(isLive ? currentEvent.Timestamp : cachedEvent.Timestamp, dataSource, description, item.Value, countDiff);
                        }
                    }
                }
            }

            // The current event becomes the baseline for the next event from the same source in
            // the same mode.
            cache[dataSource.Id] = currentEvent;
        }

        private void FlushCache(ConcurrentDictionary<string, MatchEventArgs> eventCache, IDataSource dataSource, AoaScenarioDescription description)
        {
            // TryRemove means the flush adds at most one row per source.
            if (eventCache.TryRemove(dataSource.Id, out var cachedEvent))
            {
                AddDiffCountRow(cachedEvent.Timestamp, dataSource, description, GetReason(cachedEvent), 1);
            }
        }

        /// <summary>
        /// Reads the first simple item named by ReasonPropertyKey. The lookup in
        /// reasonToObjectClassTypeMap uses the default string comparer, so a reason that differs
        /// only in letter case is not found.
        /// </summary>
        private ObjectClassType GetReason(MatchEventArgs e)
        {
            // An event without a reason, or with a reason not in the map, is counted as Other.
            var reason = e.SimpleItems.FirstOrDefault(s => s.Name == ReasonPropertyKey)?.Value;
            if (reason == null || !reasonToObjectClassTypeMap.TryGetValue(reason, out var result))
            {
                result = ObjectClassType.Other;
            }
            return result;
        }

        private void AddDiffCountRow(DateTime timestamp, IDataSource dataSource, AoaScenarioDescription description, ObjectClassType objectClassType,
            int objectTypeCountDiff)
        {
            var objectType = ObjectClassTypeDescription.AsDisplayString(objectClassType);

            // For a scenario whose description is negative, every diff, including a flushed count
            // of 1, is stored with its sign flipped.
            if (description.IsNegative)
            {
                objectTypeCountDiff *= -1;
            }
            AddNewRow(timestamp, dataSource, new List<RowCellValue>
            {
                new RowCellValue(ObjectTypeColumn, objectType),
                new RowCellValue(ObjectCountRelativeColumn, (double)objectTypeCountDiff)
            });
        }

        /// <summary>
        /// Two keys map to Vehicle, so an event pair in which both totals rose adds two separate
        /// Vehicle rows.
        /// </summary>
        [Localizable(false)]
        private readonly List<(string Key, ObjectClassType Value)> metadataPropertyMap = new List<(string Key, ObjectClassType Value)>
        {
            ("totalHuman", ObjectClassType.Human),
            ("totalVehicle", ObjectClassType.Vehicle),
            ("totalOtherVehicle", ObjectClassType.Vehicle),
            ("totalCar", ObjectClassType.Car),
            ("totalTruck", ObjectClassType.Truck),
            ("totalBus", ObjectClassType.Bus),
            ("totalBike", ObjectClassType.Bike)
        };

        private const string ReasonPropertyKey = "reason";

        [Localizable(false)]
        private readonly Dictionary<string, ObjectClassType> reasonToObjectClassTypeMap = new Dictionary<string, ObjectClassType>
        {
            { "human", ObjectClassType.Human },
            { "vehicle", ObjectClassType.Vehicle },
            { "otherVehicle", ObjectClassType.Vehicle },
            { "car",ObjectClassType.Car },
            { "truck", ObjectClassType.Truck },
            { "bus", ObjectClassType.Bus },
            { "bike", ObjectClassType.Bike }
        };

        private ConcurrentDictionary<string, MatchEventArgs> playbackEventCache = new ConcurrentDictionary<string, MatchEventArgs>();

        private ConcurrentDictionary<string, MatchEventArgs> liveEventCache = new ConcurrentDictionary<string, MatchEventArgs>();
    }
}
