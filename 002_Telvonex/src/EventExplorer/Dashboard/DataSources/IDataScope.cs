using System.Collections.Generic;

namespace Telvonex.EventExplorer.Dashboard.DataSources
{
    /// <summary>
    /// The scope of data and time interval to limit a search to.
    /// </summary>
    internal interface IDataScope
    {
        /// <summary>
        /// The scope data sources.
        /// </summary>
        IEnumerable<IDataScopeItem> Items { get; }

        /// <summary>
        /// Merge two data scopes together.
        /// </summary>
        /// <param name="dataScope">Another data scope.</param>
        /// <returns>A merged data scope.</returns>
        IDataScope Merge(IDataScope dataScope);
    }
}
