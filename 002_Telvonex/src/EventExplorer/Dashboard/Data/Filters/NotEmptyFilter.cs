/*
 * Matches rows whose cell in one column has content. When inverted, it matches rows whose cell is
 * DBNull or renders as an empty string.
 */
using System;
using System.Data;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.EventExplorer.Dashboard.Data.Filters
{
    public class NotEmptyFilter : IFilter
    {
        private readonly bool invert;
        private readonly ColumnDefinition column;

        public NotEmptyFilter(ColumnDefinition column, bool invert = false, FilterType filterType = FilterType.Pre)
        {
            this.column = column;
            this.invert = invert;
            this.FilterType = filterType;
        }

        public NotEmptyFilter(TransformedColumn transFormedColumn, bool invert = false,
            FilterType filterType = FilterType.Pre)
        {
            this.column = (filterType == FilterType.Pre) ? transFormedColumn.OriginalColumn : transFormedColumn.ResultColumn;
            this.invert = invert;
            this.FilterType = filterType;
        }

   
        public FilterType FilterType { get; }
        
        public bool IsMatch(DataRow dataRow)
        {
            var value = dataRow[column.Key];
            // DBNull counts as empty: it is rejected normally and accepted when inverted.
            if (value is DBNull)
            {
                return invert;
            }

            // A value counts as empty when its ToString is empty. With invert false, "" gives true
            // == false, so the row is rejected, while "a" is kept.
            return string.IsNullOrEmpty(value.ToString()) == invert;
        }
    }
}
