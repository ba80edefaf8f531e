/*
 * Holds preset tick spacings for time axes: each entry pairs a time range with a major tick step
 * and a finer sub-tick step, and SubTickCount derives how many sub-ticks fall between two major
 * ticks.
 */
using System;
using System.Collections.Generic;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Charts
{
    /// <summary>
    /// Info about labels placements along the axes, given a specific time range
    /// </summary>
    internal class DateTimeStepInfo
    {
        public DateTimeStepInfo(TimeSpan range, TimeSpan tickStep, TimeSpan subTickStep)
        {
            Range = range;
            TickStep = tickStep;
            SubTickStep = subTickStep;
        }

        public static IList<DateTimeStepInfo> All
        {
            get
            {
                // A new list is built on every access, ordered by ascending Range from two hours
                // to thirty days.
                return new List<DateTimeStepInfo>
                {
                    new DateTimeStepInfo(TimeSpan.FromHours(2), TimeSpan.FromMinutes(30), TimeSpan.FromMinutes(10)),
                    new DateTimeStepInfo(TimeSpan.FromHours(6), TimeSpan.FromHours(1), TimeSpan.FromMinutes(30)),
                    new DateTimeStepInfo(TimeSpan.FromHours(12), TimeSpan.FromHours(2), TimeSpan.FromMinutes(30)),
                    new DateTimeStepInfo(TimeSpan.FromHours(24), TimeSpan.FromHours(6), TimeSpan.FromHours(1)),
                    new DateTimeStepInfo(TimeSpan.FromDays(7), TimeSpan.FromDays(1), TimeSpan.FromHours(6)),
                    new DateTimeStepInfo(TimeSpan.FromDays(30), TimeSpan.FromDays(7), TimeSpan.FromDays(1)),
                };
            }
        }

        /// <summary>
        /// The minimum range this step info is used
        /// </summary>
        public TimeSpan Range { get; }

        public TimeSpan TickStep { get; }

        public TimeSpan SubTickStep { get; }

        /// <summary>
        /// The tick counts divide as long integers before the cast, so the ratio is already whole;
        /// for the two-hour entry 30 min / 10 min = 3 intervals, minus 1 leaves 2 sub-ticks between
        /// labels.
        /// </summary>
        public int SubTickCount => (int)Math.Round((double)(TickStep.Ticks / SubTickStep.Ticks)) - 1;
    }
}
