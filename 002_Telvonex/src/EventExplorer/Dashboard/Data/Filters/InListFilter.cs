/*
 * Matches rows whose cell in one column equals any value in a given list. The cell comes from the
 * original or the result column of a transformed column, depending on the filter type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.EventExplorer.Dashboard.Data.Filters
{
    public class InListFilter : IFilter
    {
        private readonly ColumnDefinition column;
        private readonly IList<object> values;

        public InListFilter(ColumnDefinition column, IList<object> values, FilterType filterType = FilterType.Pre)
        {
            this.column = column;
            this.values = values;
            this.FilterType = filterType;
        }

        public InListFilter(TransformedColumn transformedColumn, IList<object> values, FilterType filterType = FilterType.Pre)
        {
            // Pre reads OriginalColumn; other types read ResultColumn.
            this.column = (filterType == FilterType.Pre) ? transformedColumn.OriginalColumn : transformedColumn.ResultColumn; 
            this.values = values;
            this.FilterType = filterType;
        }

        public FilterType FilterType { get; }

        public bool IsMatch(DataRow dataRow)
        {
            var value = dataRow[column.Key];
            // Each listed value's Equals is called against the cell. An empty list matches no row,
            // and a DBNull cell matches only when DBNull is listed.
            return values.Any(v => v.Equals(value));
        }
    }
}
