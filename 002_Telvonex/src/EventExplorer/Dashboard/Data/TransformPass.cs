/*
 * Holds one pass of transformed columns, split into grouping and summary columns; a null argument
 * becomes an empty list.
 */
using System.Collections.Generic;
using Telvonex.EventExplorer.Dashboard.Data.Transforms;
using System.Linq;

namespace Telvonex.EventExplorer.Dashboard.Data
{
    internal class TransformPass
    {
        public TransformPass(IList<TransformedColumn> groupColumns = null, IList<TransformedColumn> summaryColumns = null)
        {
            GroupColumns = groupColumns ?? new List<TransformedColumn>();
            SummaryColumns = summaryColumns ?? new List<TransformedColumn>();
        }

        public IList<TransformedColumn> GroupColumns { get; }
        public IList<TransformedColumn> SummaryColumns { get; }

        /// <summary>
        /// Builds a new list on every read, group columns first, so edits to it don't reach either
        /// source list.
        /// </summary>
        public virtual IList<TransformedColumn> AllColumns => GroupColumns.Concat(SummaryColumns).ToList();
    }
}
