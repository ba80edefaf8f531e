/*
 * Matches rows whose cell in one column equals a fixed value, or differs from it when inverted.
 */
using System;
using System.Data;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.EventExplorer.Dashboard.Data.Filters
{
    public class EqualsFilter : IFilter
    {
        private readonly object value;
        private readonly bool invert;
        private readonly ColumnDefinition column;

        public EqualsFilter(ColumnDefinition column, object value, bool invert = false, FilterType filterType = FilterType.Pre)
        {
            this.column = column;
            this.value = value;
            this.invert = invert;
            this.FilterType = filterType;
        }

        public EqualsFilter(TransformedColumn transformedColumn, object value, bool invert = false, FilterType filterType = FilterType.Pre)
        {
            // A pre filter reads the transformed column's original column; any other filter type
            // reads its result column.
            this.column = (filterType == FilterType.Pre) ? transformedColumn.OriginalColumn : transformedColumn.ResultColumn;
            this.value = value;
            this.invert = invert;
            this.FilterType = filterType;
        }

        public FilterType FilterType { get; }

        public bool IsMatch(DataRow dataRow)
        {
            var localValue = dataRow[column.Key];
            // Equals is called on the stored value, so that value must not be null. Boxed values
            // of different types do not match: for example, int 5 against double 5.0 fails.
            // Comparing with invert flips the outcome, so with invert true an equal cell is
            // rejected.
            return this.value.Equals(localValue) != this.invert;
        }
    }
}
