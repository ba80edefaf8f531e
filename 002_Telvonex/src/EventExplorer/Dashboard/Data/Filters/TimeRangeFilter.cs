/*
 * Keeps rows whose timestamp falls in a window. The window is given either as a collection of time
 * ranges or as two optional ages measured back from the current UTC time.
 */
using System;
using System.Data;
using Telvonex.EventExplorer.Dashboard.DataProviders;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.EventExplorer.Dashboard.Data.Filters
{
  
    internal class TimeRangeFilter : IFilter
    {
        private TimeSpan? timeSpanFrom;
        private TimeSpan? timeSpanTo;
        private TimeRangeCollection timeRanges;

        public TimeRangeFilter(TimeSpan? timeSpanFrom = null, TimeSpan? timeSpanTo = null)
        {
            this.timeSpanFrom = timeSpanFrom;
            this.timeSpanTo = timeSpanTo;
        }

        public TimeRangeFilter(TimeRangeCollection timeRanges)
        {
            this.timeRanges = timeRanges;
        }

        
        public FilterType FilterType => FilterType.Pre;
        

        public bool IsMatch(DataRow dataRow)
        {
            // The timestamp column must hold a DateTime. DateTime comparisons ignore Kind, so
            // stored times must be UTC to line up with UtcNow.
            var eventTime = dataRow.Field<DateTime>(BaseDataProvider.TimestampColumn.Key);
            // A range collection takes precedence; the span fields stay null when it is used.
            if(this.timeRanges != null)
            {
                return this.timeRanges.Contains(eventTime);
            }

            // Both bounds are recomputed from UtcNow for every row, so the window moves with time.
            // With from = 24 hours and to = 1 hour, an event matches when it is at most 24 and at
            // least 1 hour old. A missing bound is open, so with no spans every row is kept.
            if(!this.timeSpanFrom.HasValue || DateTime.UtcNow.Subtract(this.timeSpanFrom.Value) <= eventTime)
            {
                if(this.timeSpanTo.HasValue)
                {
                    return DateTime.UtcNow.Subtract(this.timeSpanTo.Value) >= eventTime;
                }

                return true;
            }

            return false;
        }
    }
}
