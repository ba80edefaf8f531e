using System.Data;

namespace Telvonex.EventExplorer.Dashboard.Data.Transforms
{
    /// <summary>
    /// Transform used to describe the transform in a TransformedColumn object
    /// </summary>
    public class IdentityTransform : BaseTransform
    {
        public override string KeySuffix => string.Empty;

        public override ColumnDefinition Project(ColumnDefinition input) => input;

        public override string GetOperationClause(string subject) => subject;

        /// <summary>
        /// Grouping follows whether the column is categorical, and the table itself is not changed.
        /// </summary>
        protected override void ApplyInternal(ref DataTable data, ColumnDefinition column) => CreateGroups = column.Properties.IsCategorical;
    }
}
