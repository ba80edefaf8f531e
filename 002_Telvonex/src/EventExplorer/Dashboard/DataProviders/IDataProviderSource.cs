using System.Collections.Generic;

namespace Telvonex.EventExplorer.Dashboard.DataProviders
{
    /// <summary>
    /// A source that provides a set of <see cref="IDataProvider"/>
    /// </summary>
    internal interface IDataProviderSource
    {
        /// <summary>
        /// The name of this source.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// A provider control for the source.
        /// </summary>
        IDataProviderControl DataProviderControl { get; }

        /// <summary>
        /// A list of the data providers from the source.
        /// </summary>
        IList<IDataProvider> DataProviders { get; }
    }
}
