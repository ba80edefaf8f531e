/*
 * Represents one choice in a search time-range filter: the label it shows and the time window it
 * stands for. Preset choices measure back from the current UTC time, Custom uses the stored start
 * and end, and Live yields TimeRange.Empty.
 */
using System;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.EventExplorer.LpTab.Filters;

internal class TimeRangeItem
{
    public TimeRangeItem(SearchTimeRange type, string label, DateTime startTime = default(DateTime), DateTime endTime = default(DateTime))
    {
        Type = type;
        // A null label falls back to the enum value's name.
        Label = ((label != null) ? label : type.ToString());
        // The constructor orders the bounds, so start 10:00 with end 08:00 becomes Start 08:00 and
        // End 10:00; the public setters can still break this order later.
        StartTime = ((startTime <= endTime) ? startTime : endTime);
        EndTime = ((endTime >= startTime) ? endTime : startTime);
    }

    public SearchTimeRange Type { get; private set; }

    public DateTime StartTime { get; set; }

    public DateTime EndTime { get; set; }

    public string Label { get; private set; }

    /// <summary>
    /// This is recomputed on every read, so preset windows move forward with the clock.
    /// </summary>
    public TimeRange TimeRange => GetSearchTimeRange();

    public override string ToString()
    {
        return Label;
    }

    [System.ComponentModel.Localizable(false)]
    private TimeRange GetSearchTimeRange()
    {
        switch (Type)
        {
            case SearchTimeRange.Hour:
                return new TimeRange(DateTime.UtcNow - TimeSpan.FromHours(1.0), DateTime.UtcNow);
            case SearchTimeRange.Day:
                return new TimeRange(DateTime.UtcNow - TimeSpan.FromDays(1.0), DateTime.UtcNow);
            case SearchTimeRange.Week:
                return new TimeRange(DateTime.UtcNow - TimeSpan.FromDays(7.0), DateTime.UtcNow);
            case SearchTimeRange.Month:
                // Month and Year are fixed 30-day and 365-day spans, not calendar months or years.
                return new TimeRange(DateTime.UtcNow - TimeSpan.FromDays(30.0), DateTime.UtcNow);
            case SearchTimeRange.Year:
                return new TimeRange(DateTime.UtcNow - TimeSpan.FromDays(365.0), DateTime.UtcNow);
            case SearchTimeRange.Custom:
                return new TimeRange(StartTime.ToUniversalTime(), EndTime.ToUniversalTime());
            case SearchTimeRange.Live:
                return TimeRange.Empty;
            default:
                // Any enum value without a case above ends up here.
                throw new Exception("Unknown time range");
        }
    }
}
