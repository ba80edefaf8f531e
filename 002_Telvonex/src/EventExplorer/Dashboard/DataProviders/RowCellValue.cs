/*
 * Pairs a column definition with the value for that cell; BaseDataProvider leaves a cell unchanged
 * when the value is null.
 */
using Telvonex.EventExplorer.Dashboard.Data;

namespace Telvonex.EventExplorer.Dashboard.DataProviders
{
    public class RowCellValue
    {
        public RowCellValue(ColumnDefinition columnDefinition, object value)
        {
            ColumnDefinition = columnDefinition;
            Value = value;
        }

        public ColumnDefinition ColumnDefinition { get; }
        public object Value { get; }
    }
}
