using System.Collections.Generic;

namespace Telvonex.EventExplorer.Dashboard.DataProviders
{
    /// <summary>
    /// Responsible for delegating retrivel of available data providers.
    /// </summary>
    internal interface IDataProviderFactory
    {
        /// <summary>
        /// Sources that each supply a set of data providers.
        /// </summary>
        IList<IDataProviderSource> Sources { get; }
    }
}
