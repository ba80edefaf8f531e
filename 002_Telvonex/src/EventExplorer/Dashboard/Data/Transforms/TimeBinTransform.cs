/*
 * Maps each timestamp to the middle of its time bin. On the absolute timeline each bin is a
 * distinct interval. When periodic, the value becomes a position within the current period, so
 * 14:xx events from different days share one hourly bin. The projected column is the base bin
 * column with its periodic flag set.
 */
using System;
using System.Linq;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.EventExplorer.Dashboard.Data.Transforms
{
    /// <summary>
    /// Groups dates or timestamps into time spans (bins). 
    /// For example, events can be grouped by one-hour intervals.
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    internal class TimeBinTransform : BinTransform
    {
        public TimeBinTransform(TimeBin binSize, bool isPeriodic = false)
        {
            BinSize = binSize;
            IsPeriodic = isPeriodic;
        }

        public TimeBin BinSize { get; }

        public bool IsPeriodic { get; }

        public override ColumnDefinition Project(ColumnDefinition input)
        {
            if (!input.Properties.IsTemporal)
                throw new SchemaException("TimeBinTransform requires a temporal input column");

            ColumnDefinition bin = base.Project(input);

            string key = bin.Key;
            Type type = bin.Type;
            string name = bin.Name;
            var knownValues = bin.KnownValues.ToList();
            // The base projection is rebuilt only to set IsPeriodic in its properties.
            var properties = bin.Properties.With(isPeriodic: IsPeriodic);

            return new ColumnDefinition(key, type, name, knownValues, properties);
        }

        protected override object GetTransformedValue(object value)
        {
            DateTime dtValue;
            if (value is DateTime)
                dtValue = (DateTime)value;
            else
                throw new ArgumentException("Value must be of type DateTime: " + value);
            long spanTicks = BinSize.Span.Ticks;
            double startTicks;
            if (IsPeriodic)
            {
                startTicks = BinSize.GetBin(dtValue);
            }
            else
            {
                // Integer division gives the bin index; with a 5-minute span, 10:07 falls in the
                // bin that starts at 10:05.
                startTicks = Math.Floor((double)(dtValue.Ticks / spanTicks));
            }
            // Adding half a bin moves the result to the bin's middle, so 10:07 becomes 10:07:30.
            double middleTicks = startTicks + 0.5;
            DateTime result = new DateTime((long)(middleTicks * spanTicks), dtValue.Kind);
            if (IsPeriodic)
            {
                // For periodic bins, the middle is counted from the start of the DateTime range
                // and then shifted by the current period start. With Hour, 14:20 gives bin 14,
                // which becomes 14.5 hours and then 14:30 on the current UTC day.
                result = result.AddTicks(BinSize.GetOffset(DateTime.UtcNow).Ticks);
            }

            return result;
        }
    }
}
