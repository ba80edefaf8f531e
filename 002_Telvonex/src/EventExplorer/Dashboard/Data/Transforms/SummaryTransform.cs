/*
 * Reduces each group of rows to one summary row carrying an aggregate of one column. The aggregate
 * is first written into every row of the group. For selector functions, GetSummaryRow then finds
 * the row whose original value equals it; for the rest, it merges the group's uniform values. The
 * results can then be scaled against the largest one.
 */
using System.Linq;
using System.Collections.Generic;
using System.Data;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.EventExplorer.Dashboard.Data.Transforms
{
    /// <summary>
    /// Applies a summary function to an entire group of values; for example, calculating the average or maximum.
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    public class SummaryTransform : WindowTransform
    {
        public SummaryTransform(SummaryFunction function, bool normalize = false)
            : base(function)
        {
            Normalize = normalize;
        }

        public SummaryFunction SummaryFunction => (SummaryFunction)Function;

        public bool Normalize { get; }

        public override bool ReducesRows => true;

        public override string GetOperationClause(string subject)
        {
            // Count and DistinctCount describe themselves by display name alone, without the
            // subject.
            if (Function == Telvonex.EventExplorer.Dashboard.Data.Transforms.SummaryFunction.Count || Function == SummaryFunction.DistinctCount)
            {
                return this.Function.DisplayName;
            }
            return base.GetOperationClause(subject);
        }

        protected override List<DataRow> GetAggregatedRows(List<List<DataRow>> groups, ColumnDefinition columnIn)
        {
            var columnOut = Project(columnIn);
            var rows = groups.Select(group =>
            {
                var events = group.Select(r => r[columnIn.Key]);
                var result = Function.Aggregate(events);
                // Writing the result into each row is what lets a selector find its row by
                // comparing the input and output cells.
                foreach (var dataRow in group)
                {
                    dataRow[columnOut.Key] = result;
                }
                return GetSummaryRow(columnIn.Key, columnOut.Key, group);
            }).ToList();

            if (Normalize)
            {
                // Normalizing divides each summary by the largest one, so 2, 5 and 10 become 0.2,
                // 0.5 and 1. The values are unboxed as double, and a largest value of 0 yields NaN
                // or infinities.
                double max = rows.Max(r => (double)r[columnOut.Key]);
                rows = rows.Select(r => { r[columnOut.Key] = (double)r[columnOut.Key] / max; return r;}).ToList();
            }

            return rows;
        }

        private DataRow GetSummaryRow(string columnOriginalKey, string columnSummaryKey, List<DataRow> group)
        {
            DataRow row; 
            // For Max over 3, 7 and 7, the first row holding 7 is returned; if no row matches, the
            // result is null.
            if (SummaryFunction.IsSelector)
            {
                //Calculates a "maximal" or a "minimal" event as aggregation result - row that has attribute value for this column
                //equal to the aggregated value
                row = group.FirstOrDefault(g => g[columnOriginalKey].Equals(g[columnSummaryKey]));
            }
            else
            {
                //Copy unique values from the group; columns that have non-unique values will receive DBNull as the value.
                row = group.FirstOrDefault();
                // The group must not be empty, since the table is reached through its first row.
                // That first row is changed in place: a column holding A, A and DBNull keeps A,
                // while one holding A and B becomes DBNull.
                foreach (DataColumn col in row.Table.Columns)
                {
                    // The group key column is skipped and keeps the first row's value.
                    if (col.ColumnName == BaseTransform.GroupColumn.Key)
                        continue;
                    var possibleValues = group.Select(r => r[col]).Where(val => val != System.DBNull.Value).Distinct();
                    if (possibleValues.Count() == 1)
                    {
                        row[col] = possibleValues.First();
                    }
                    else
                    {
                        row[col] = System.DBNull.Value;
                    }
                }
            }

            return row;
        }
    }
}
