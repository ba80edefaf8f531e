/*
 * Defines window functions and the transforms that add one computed double column to a DataTable.
 * WindowTransform validates and projects the output column, splits the rows that have a value by
 * the shared group column, and rebuilds the table from the rows its subclass returns.
 * RollingTransform fills each row from a sliding RollingWindow, reading earlier outputs when the
 * function is recursive.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Telvonex.EventExplorer.Properties;

namespace Telvonex.EventExplorer.Dashboard.Data.Transforms
{
    /// <summary>
    /// Describes an aggregate together with its input check and its property change. A null display
    /// name falls back to Name.
    /// </summary>
    public class WindowFunction
    {
        public WindowFunction(string name, string displayName, Func<IEnumerable<object>, object> aggregate, 
            Func<DataProperties, bool> validateProperties, Func<DataProperties, DataProperties> modifyDataProperties,
            bool isExtensive)
        {
            Name = name;
            DisplayName = displayName ?? name;
            Aggregate = aggregate;
            ValidateProperties = validateProperties;
            ModifyProperties = modifyDataProperties;
            IsExtensive = isExtensive;
        }

        public string Name { get; }

        public string DisplayName { get; }

        public Func<IEnumerable<object>, object> Aggregate { get; }

        public Func<DataProperties, DataProperties> ModifyProperties { get; }

        public Func<DataProperties, bool> ValidateProperties { get; }

        // Intensive or extensive, see: https://en.wikipedia.org/wiki/Intensive_and_extensive_properties
        public bool IsExtensive { get; }

        /// <summary>
        /// Both operators go through static object.Equals, which handles null operands before it
        /// calls the override.
        /// </summary>
        public static bool operator ==(WindowFunction a, WindowFunction b) => Equals(a, b);

        public static bool operator !=(WindowFunction a, WindowFunction b) => !Equals(a, b);

        /// <summary>
        /// Compares the names and the three delegates but not IsExtensive; GetHashCode uses the
        /// same five members, so the two stay consistent.
        /// </summary>
        public override bool Equals(object o) =>
            o is WindowFunction f && Name == f.Name && DisplayName == f.DisplayName && Equals(Aggregate, f.Aggregate) &&
            Equals(ValidateProperties, f.ValidateProperties) && Equals(ModifyProperties, f.ModifyProperties);

        public override int GetHashCode() => (Name, DisplayName, Aggregate, ValidateProperties, ModifyProperties).GetHashCode();
    }

    /// <summary>
    /// For distinguising between types of Window functions and transforms
    /// </summary>
    [Localizable(false)]
    public abstract class WindowTransform : BaseTransform
    {
        public abstract bool ReducesRows { get; }

        public override string KeySuffix => $"_{Function.Name}";

        protected WindowTransform(WindowFunction function) => Function = function;

        public WindowFunction Function { get; }

        /// <summary>
        /// Throws for input the function refuses. The output is always typed double, and its
        /// properties come from ModifyProperties applied to the input's properties, not to the base
        /// projection's.
        /// </summary>
        public override ColumnDefinition Project(ColumnDefinition input)
        {
            if(!Function.ValidateProperties(input.Properties))
                throw new SchemaException($"Properties {input.Properties} not supported by {Function.Name}");
            var baseProjection = base.Project(input);
            var outputProperties = Function.ModifyProperties(input.Properties);
            return new ColumnDefinition(baseProjection.Key, typeof(double), baseProjection.Name, baseProjection.KnownValues.ToList(), outputProperties);
        }

        public override string GetOperationClause(string subject) =>
            string.Format(Resources.DashboardOperationClauseFormat1, Function.DisplayName, subject);

        /// <summary>
        /// Leaves data unchanged if the output column already exists or no row has a value.
        /// Otherwise it replaces data with a copy that holds only the rows the subclass returns, so
        /// rows with DBNull input are dropped.
        /// </summary>
        protected override void ApplyInternal(ref DataTable data, ColumnDefinition columnIn)
        {
            var columnOut = Project(columnIn);
            if(data.Columns.Contains(columnOut.Key)) // no need to re-apply transforms we've already done
                return;

            // Only apply calculations to rows that have not-null values
            var rows = data.AsEnumerable().Where(row => row[columnIn.Key] != DBNull.Value);
            if(!rows.Any())
                return;

            var outCol = new DataColumn(columnOut.Key, columnOut.Type);
            if(outCol.DataType == typeof(DateTime))
                outCol.DateTimeMode = DataSetDateTime.Utc;
            data.Columns.Add(outCol);

            // Iterate through each individual subgroup, create the new row values and save them in a list
            var groups = GetGroups(rows);
            var addedRows = GetAggregatedRows(groups, columnIn);
            // Clone copies the schema, including the new column, but no rows.
            var clone = data.Clone();
            if(addedRows.Any())
                addedRows.CopyToDataTable(clone, LoadOption.OverwriteChanges);

            data = clone;
        }

        protected abstract List<DataRow> GetAggregatedRows(List<List<DataRow>> groups, ColumnDefinition columnIn);

        /// <summary>
        /// Rows sharing a group value form one list, in order of first appearance; without a group
        /// column all rows form one list. Needs at least one row, because First throws on an empty
        /// sequence.
        /// </summary>
        protected List<List<DataRow>> GetGroups(IEnumerable<DataRow> rows)
        {
            var groupKey = GroupColumn.Key;
            return rows.First().Table.Columns.Contains(groupKey) ? rows.GroupBy(row => row[groupKey]).Select(g => g.ToList()).ToList() : new List<List<DataRow>>() { rows.ToList() };
        }
    }

    [Localizable(false)]
    public class RollingWindow
    {
        /// <summary>
        /// Turns reach and size into margins around the current row. Centered with size 5 gives 2
        /// before and 2 after, Behind with size 3 gives 2 before, and Ahead with size 3 gives 2
        /// after. Even Centered sizes throw.
        /// </summary>
        public RollingWindow(RollingWindowReach reach, int windowSize)
        {
            Reach = reach;
            Size = windowSize;
            switch(reach)
            {
                // Because we calculate: sum[i-previous,i+2*(next-1)]
                case RollingWindowReach.Centered:
                    if(windowSize % 2 == 0)
                        throw new ArgumentException("Window size must be an uneven number");
                    MarginPrevious = (windowSize - 1) / 2;
                    MarginNext = MarginPrevious;
                    break;
                case RollingWindowReach.Behind:
                    MarginPrevious = windowSize - 1;
                    MarginNext = 0;
                    break;
                case RollingWindowReach.Ahead:
                    MarginNext = windowSize - 1;
                    MarginPrevious = 0;
                    break;
            }
        }

        /// <summary>
        /// Behind with size 2 covers the current row and the one before it.
        /// </summary>
        public static RollingWindow Adjacent => new RollingWindow(RollingWindowReach.Behind, 2);

        public RollingWindowReach Reach { get; }

        public int Size { get; }

        /// <summary>
        /// Includes the row at index zero.
        /// </summary>
        public int MarginPrevious { get; }

        /// <summary>
        /// Includes the row at index inclAfter.
        /// </summary>
        public int MarginNext { get; }
    }

    [Localizable(false)]
    public class RollingFunction : WindowFunction
    {
        /// <summary>
        /// Window defaults to Adjacent, and the function defaults to recursive and extensive. A
        /// recursive function with any reach other than Behind throws.
        /// </summary>
        private RollingFunction(string name, string displayName,
            Func<IEnumerable<object>, object> aggregate,
            Func<DataProperties, bool> validateProperties,
            Func<DataProperties, DataProperties> modifyDataProperties,
            RollingWindow window = null, bool isRecursive = true, bool isExtensive = true) :
            base(name, displayName, aggregate, validateProperties, modifyDataProperties, isExtensive)
        {
            Window = window ?? RollingWindow.Adjacent;
            IsRecursive = isRecursive;
            if(Window.Reach != RollingWindowReach.Behind && IsRecursive)
                throw new ArgumentException("Recursive functions can only have look-behind windows");
        }

        /// <summary>
        /// Sums the window values as doubles, accepts only numeric input and marks the output as
        /// needing sorted data. Each read builds a new instance.
        /// </summary>
        public static RollingFunction CumulativeSum =>
            new RollingFunction(Resources.DashboardTransformFunctionCumSumName, Resources.DashboardTransformFunctionCumSumDisplayName,
                values => values.Select(v => Convert.ToDouble(v)).Sum(),
                p => p.IsNumeric,
                p => p.With(requiresSortedData: true)
                );

        public RollingWindow Window { get; }

        public bool IsRecursive { get; }
    }

    /// <summary>
    /// Transform that calculates some function over a rolling window (i.e. a subset of the given rows)
    /// </summary>
    public class RollingTransform : WindowTransform
    {
        public RollingTransform(RollingFunction function) : base(function)
        {
        }

        public RollingFunction RollingFunction => (RollingFunction)Function;

        public override bool ReducesRows => false;

        /// <summary>
        /// Projects once to get the output key, then flattens the groups, in their order, into one
        /// list.
        /// </summary>
        protected override List<DataRow> GetAggregatedRows(List<List<DataRow>> groups, ColumnDefinition columnIn)
        {
            var columnOut = Project(columnIn);
            // This produces a flat list of rows for all the groups, in case there were more than one
            return groups.SelectMany(group => GetRowsWithNewValues(group, columnIn.Key, columnOut.Key)).ToList();
        }

        /// <summary>
        /// With the Adjacent window and inputs 3, 4, 5: row 0 sums [3] to 3, row 1 sums 3 and 4 to
        /// 7, and row 2 sums 7 and 5 to 12. The same DataRow objects are written to and returned.
        /// </summary>
        private List<DataRow> GetRowsWithNewValues(List<DataRow> rows, string oldKey, string newKey)
        {
            var window = RollingFunction.Window;
            for(var current = 0; current < rows.Count; ++current)
            {
                // The window is clipped at the ends of the group, so edge rows get fewer values.
                int start = Math.Max(0, current - window.MarginPrevious);
                int last = Math.Min(rows.Count - 1, current + window.MarginNext);

                var values = new List<object>();
                for(var previous = start; previous <= last; ++previous)
                {
                    // Earlier rows give their new output when the function is recursive; the
                    // current row and later rows give the input value.
                    var key = previous < current && RollingFunction.IsRecursive ? newKey : oldKey;
                    values.Add(rows[previous][key]);
                }

                rows[current][newKey] = Function.Aggregate(values);
            }
            return rows;
        }
    }
}
