using System.Linq;
using System.Data;
using System.ComponentModel;
using System;

namespace Telvonex.EventExplorer.Dashboard.Data.Transforms
{
    /// <summary>
    /// Base class for the Transform concept, with built-in capabilities of adding the necessary "Group" property
    /// to a data column, if subsequent transforms will need the data grouped.
    /// </summary>
    [Localizable(false)]
    public abstract class BaseTransform : ITransform
    {
        /// <summary>
        /// Common data column that groups the data based on the unique set of values in that column
        /// </summary>
        public static ColumnDefinition GroupColumn => new ColumnDefinition("group", typeof(string), "Group");

        public abstract string KeySuffix { get; }

        public abstract string GetOperationClause(string subject);

        protected bool CreateGroups { get; set; }

        /// <summary>
        /// Default implementation simplyt adds the specified key/name to the column definition while returning the input type as the output type.
        /// Derived classes can control schema modifications by overriding this method.
        /// </summary>
        /// <param name="input">The original column definition</param>
        /// <returns>The resulting column definition after this transform is applied</returns>
        public virtual ColumnDefinition Project(ColumnDefinition input)
        {
            // The key suffix distinguishes each stage's output column, for example "count" +
            // "_bin" gives "count_bin".
            var key = input.Key + KeySuffix;
            return new ColumnDefinition(key, input.Type, input.Name, input.KnownValues.ToList());
        }

        // Needed because some operations don't actually need to modify the data table.
        // E.g. an identity transform does not add any expression columns to the table, only adds the group expression.
        protected abstract void ApplyInternal(ref DataTable data, ColumnDefinition column);

        /// <summary>
        /// Apply this transformation to the data table.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="columnIn"></param>
        public void Apply(ref DataTable data, ColumnDefinition columnIn)
        {
            // Projection runs before ApplyInternal, so a schema error throws before the table is
            // changed.
            var columnOut = Project(columnIn);
            // This must run before the group check, because IdentityTransform sets CreateGroups
            // inside ApplyInternal.
            ApplyInternal(ref data, columnIn);
            // To create a multi-group expression, append each subsequent group expression string to that of the existing group column expression
            if(CreateGroups)
            {
                // Nulls become '' so that a null value doesn't turn the whole concatenated group
                // key null.
                var groupExpr = $"Convert(IsNull([{columnOut.Key}],''), '{typeof(string)}')"; // group expressions must be de-nulled
                if(!data.Columns.Contains(GroupColumn.Key)) // append to existing group-by expression
                    data.Columns.Add(new DataColumn(GroupColumn.Key, GroupColumn.Type) 
                    { Expression = groupExpr });
                else
                {
                    var column = data.Columns[GroupColumn.Key];
                    // The existing key is prefixed with its length and ':', so the value pairs
                    // ("ab","c") and ("a","bc") give different group keys.
                    column.Expression = $"Convert(Len({column.Expression}), '{typeof(string)}') + ':' + ({column.Expression}) + {groupExpr}";
                }
            }
        }
    }
}
