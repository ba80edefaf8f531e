using System.Data;

namespace Telvonex.EventExplorer.Dashboard.Data.Transforms
{
    /// <summary>
    /// A representation of SQL transformations, e.g., AVG or COUNT DISTINCT
    /// </summary>
    public interface ITransform
    {
        /// <summary>
        /// A suffix that should be appended to the aliased transformed column.
        /// </summary>
        string KeySuffix { get; }

        /// <summary>
        /// Complete a SQL string snippet for this transformation, e.g. let's say this is the transformation AVG and the
        /// input is the string "myValue", then the expected returned string would be AVG(myValue).
        /// </summary>
        /// <param name="subject">The column name in string format to perform the operation on.</param>
        /// <returns>A string snippet to be included in a SQL query.</returns>
        string GetOperationClause(string subject);

        /// <summary>
        /// Once the result from a query has been read into the local memory it is possible to transform it locally. This
        /// method performs that transformation on the supplied <code>data</code> table in for the given
        /// <code>column</code>.
        /// </summary>
        /// <remarks>Prefer performing transformations in the SQL query when possible.</remarks>
        /// <param name="data">A result table.</param>
        /// <param name="column">The column within the data table which should be transformed.</param>
        void Apply(ref DataTable data, ColumnDefinition column);

        /// <summary>
        /// Determine how the input column would get affected if this transformation was applied to it. This is mostly used
        /// to determine allowable values after the query has been transformed, e.g if a Average transformation was applied
        /// to a boolean column then the projected result would be a decimal.
        /// </summary>
        /// <param name="input">A column definition.</param>
        /// <returns>A projected column definition of how the input column would look if this transformation was applied to it.</returns>
        ColumnDefinition Project(ColumnDefinition input);
    }
}
