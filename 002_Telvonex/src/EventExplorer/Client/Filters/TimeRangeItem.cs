/*
 * A search time range option: its type, display label and, for custom ranges, start and end times.
 * TimeRange builds a fresh range on every read: presets count back from the current UTC time,
 * Custom uses the stored times and Live yields an empty range. The constructor orders the bounds
 * so start never exceeds end; the public setters do not.
 */
using System;
using System.ComponentModel;
using Telvonex.OptimizerCommon.Metadata;

namespace Telvonex.EventExplorer.Client.Filters
{
    public enum SearchTimeRange
    {
        Live = 0,
        Hour = 1,
        Day = 2,
        Week = 3,
        Month = 4,
        Year = 5,
        Custom = 6
    }

    internal class TimeRangeItem
    {
        public TimeRangeItem(SearchTimeRange type, string label, DateTime startTime = default(DateTime), DateTime endTime = default(DateTime))
        {
            this.Type = type;
            this.Label = label ?? type.ToString();
            // Example: start 10:00 and end 09:00 are swapped to start 09:00 and end 10:00; equal
            // values stay as they are.
            this.StartTime =  (startTime <= endTime) ? startTime : endTime;
            this.EndTime = (endTime >= startTime) ? endTime : startTime;
        }

        public SearchTimeRange Type { get; private set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public string Label { get; private set; }

        /// <summary>
        /// Recomputed on each access, so a preset such as the last hour moves with the clock.
        /// </summary>
        public Telvonex.OptimizerCommon.Util.Data.TimeRange TimeRange => this.GetSearchTimeRange();

        public override string ToString() => this.Label;

        [Localizable(false)]
        private Telvonex.OptimizerCommon.Util.Data.TimeRange GetSearchTimeRange()
        {
            Telvonex.OptimizerCommon.Util.Data.TimeRange searchRange;
            switch (this.Type)
            {
                case SearchTimeRange.Hour:
                    searchRange = new Telvonex.OptimizerCommon.Util.Data.TimeRange(DateTime.UtcNow - TimeSpan.FromHours(1), DateTime.UtcNow);
                    break;
                case SearchTimeRange.Day:
                    searchRange = new Telvonex.OptimizerCommon.Util.Data.TimeRange(DateTime.UtcNow - TimeSpan.FromDays(1), DateTime.UtcNow);
                    break;
                case SearchTimeRange.Week:
                    searchRange = new Telvonex.OptimizerCommon.Util.Data.TimeRange(DateTime.UtcNow - TimeSpan.FromDays(7), DateTime.UtcNow);
                    break;
                case SearchTimeRange.Month:
                    // Month and year are fixed spans of 30 and 365 days, not calendar months or
                    // years.
                    searchRange = new Telvonex.OptimizerCommon.Util.Data.TimeRange(DateTime.UtcNow - TimeSpan.FromDays(30), DateTime.UtcNow);
                    break;
                case SearchTimeRange.Year:
                    searchRange = new Telvonex.OptimizerCommon.Util.Data.TimeRange(DateTime.UtcNow - TimeSpan.FromDays(365), DateTime.UtcNow);
                    break;
                case SearchTimeRange.Custom:
                    // ToUniversalTime leaves UTC values unchanged and treats Local or Unspecified
                    // values as local time.
                    searchRange = new Telvonex.OptimizerCommon.Util.Data.TimeRange(this.StartTime.ToUniversalTime(), this.EndTime.ToUniversalTime());
                    break;
                case SearchTimeRange.Live:
                    searchRange = Telvonex.OptimizerCommon.Util.Data.TimeRange.Empty;
                    break;
                default:
                    // Reached only by an enum value cast from a number outside the declared
                    // members.
                    throw new System.Exception("Unknown time range");
            }

            return searchRange;
        }
    }
}
