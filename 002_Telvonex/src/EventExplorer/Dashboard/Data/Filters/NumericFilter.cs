/*
 * Matches rows whose double cell passes a comparison against a fixed threshold. Construction
 * rejects any column whose declared type is not double, so a wrong column fails early rather than
 * while rows are read.
 */
using System;
using System.Data;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.EventExplorer.Dashboard.Data.Filters
{
    public class NumericFilter : IFilter
    {
        private readonly ColumnDefinition column;
        private readonly NumericOperations operation;
        private readonly double threshold;

        public NumericFilter(ColumnDefinition column, NumericOperations operation,
            double threshold, FilterType filterType = FilterType.Pre)
        {
            if(column.Type != typeof(double))
                throw new System.ArgumentException($"NumericFilter doesn't support column type: {column.Type}");

            this.column = column;
            this.operation = operation;
            this.threshold = threshold;
            this.FilterType = filterType;
        }

        public NumericFilter(TransformedColumn transformedColumn, NumericOperations operation,
            double threshold, FilterType filterType = FilterType.Pre)
        {
            // The column is chosen first (original for Pre, result otherwise), and the type check
            // then applies to the chosen column.
            this.column = (filterType == FilterType.Pre) ? transformedColumn.OriginalColumn : transformedColumn.ResultColumn;
            if (column.Type != typeof(double))
                throw new System.ArgumentException($"NumericFilter doesn't support column type: {column.Type}");
            this.operation = operation;
            this.threshold = threshold;
            this.FilterType = filterType;
        }

        public FilterType FilterType { get; }

        public bool IsMatch(DataRow dataRow)
        {
            var value = dataRow[column.Key];
            // Cells that are not boxed doubles, DBNull included, never match. Otherwise the cell
            // is the left operand: GreaterThan with threshold 10 matches 12 and rejects 10.
            if(value is double dValue)
            {
                return operation.Compare(dValue, this.threshold);
            }

            return false;
        }
    }
}
