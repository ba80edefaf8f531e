/*
 * An immutable axis layout for one time range kind: the span shown, the major and minor tick
 * spacing, and the date format for labels, all fixed at construction.
 */
using System;
using Telvonex.EventExplorer.Dashboard.Data;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Time
{
    internal class TimeRangeDefinition
    {
        public TimeRangeDefinition(TimeRangeKind kind, TimeSpan range, TimeSpan tickStep, TimeSpan subTickStep, string dateFormat)
        {
            Kind = kind;
            Range = range;
            TickStep = tickStep;
            SubTickStep = subTickStep;
            DateFormat = dateFormat;
        }

        public TimeRangeKind Kind { get; }
        public TimeSpan Range { get; }
        public TimeSpan TickStep { get; }
        public TimeSpan SubTickStep { get; }
        public string DateFormat { get; }
    }
}
