/*
 * Describes a time bin size: the span of one bin, how to number a timestamp's bin within its
 * period, how to find the start of that period, and which period kind it repeats over.
 * TimeBinTransform uses the bin number and the period start for periodic bins, and the span for
 * both kinds.
 */
using System;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.EventExplorer.Dashboard.Data.Transforms
{
    internal class TimeBin
    {
        public TimeBin(TimeSpan span, Func<DateTime, int> getBin,
            Func<DateTime, DateTime> getOffset, TimeRangeKind periodKind)
        {
            Span = span;
            GetBin = getBin;
            GetOffset = getOffset;
            PeriodKind = periodKind;
        }

        /// <summary>
        /// Each static property builds a new instance on every read, so == falls through to Equals
        /// rather than matching by identity.
        /// </summary>
        public static TimeBin Minute => new TimeBin(
            TimeSpan.FromMinutes(1),  //Span
            (d) => d.Minute,  //GetBin
            (d) => new DateTime(d.Year, d.Month, d.Day, d.Hour, 0, 0, d.Kind), //GetOffset
            TimeRangeKind.Hours1); //PeriodKind

        /// <summary>
        /// Bins are numbered 0 to 11 within the hour, so minute 37 falls in bin 7.
        /// </summary>
        public static TimeBin Minutes5 => new TimeBin(
            TimeSpan.FromMinutes(5),  //Span
            (d) => d.Minute / 5,  //GetBin
            (d) => new DateTime(d.Year, d.Month, d.Day, d.Hour, 0, 0, d.Kind), //GetOffset
            TimeRangeKind.Hours1); //PeriodKind

        public static TimeBin Hour => new TimeBin(
            TimeSpan.FromHours(1),  //Span
            (d) => d.Hour, //GetBin
            (d) => new DateTime(d.Year, d.Month, d.Day, 0, 0, 0, d.Kind), //GetOffset
            TimeRangeKind.Hours24); //PeriodKind

        public static TimeBin Day => new TimeBin(
            TimeSpan.FromDays(1),  //Span
            (d) => d.Day, //GetBin
            (d) => new DateTime(d.Year, d.Month, 1, 0, 0, 0, d.Kind), //GetOffset
            TimeRangeKind.Month); //PeriodKind

        public TimeSpan Span { get; }

        public Func<DateTime, int> GetBin { get; }

        public Func<DateTime, DateTime> GetOffset { get; }

        public TimeRangeKind PeriodKind { get; }

        /// <summary>
        /// Two null operands are equal; a null operand never equals a non-null one.
        /// </summary>
        public static bool operator ==(TimeBin a, TimeBin b) => ReferenceEquals(a, b) || (!(a is null) && a.Equals(b));

        public static bool operator !=(TimeBin a, TimeBin b) => !(a == b);

        /// <summary>
        /// Equality compares hash codes. These cover Span, the GetBin delegate and PeriodKind, but
        /// not GetOffset.
        /// </summary>
        public override bool Equals(object obj) => !(obj is null) && obj.GetHashCode() == GetHashCode();

        public override int GetHashCode() =>
            (19 * Span.Ticks.GetHashCode()) + 
            (23 * GetBin.GetHashCode()) + 
            (29 * PeriodKind.GetHashCode());
    }
}
