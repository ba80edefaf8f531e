using System;
using System.Collections.Generic;
using System.Data;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.Services;

namespace Telvonex.EventExplorer.Dashboard.DataProviders
{
    /// <summary>
    /// The provider is the equivalent of a connection to a specific source of data and is used by the
    /// <see cref="IDataTransformationService"/> for retrieving data.
    /// </summary>
    internal interface IDataProvider
    {
        /// <summary>
        /// Fired when data has been retrieved from the data provider.
        /// </summary>
        event EventHandler<NewDataEventArgs> NewData;

        /// <summary>
        /// Fired when an ongoing fetch request has been completed.
        /// </summary>
        event EventHandler<CompleteEventArgs> Complete;

        /// <summary>
        /// Fired when an error occured during an ongoing live fetch request.
        /// </summary>
        event EventHandler<DataErrorEventArgs> LiveDataError;

        /// <summary>
        /// A guid specifying this data provider.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// The name of this provider.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The subset of <see cref="IDataSource"/> types supported by this data source.
        /// </summary>
        IList<Guid> SupportedDataSourceTypes { get; }

        /// <summary>
        /// A set of capabilities indicating what kind of operations this data provider supports.
        /// </summary>
        DataProviderCapabilities Capabilities { get; }

        /// <summary>
        /// A set of columns available in the result of the completed fetch request.
        /// </summary>
        IList<ColumnDefinition> ColumnDefinitions { get; }

        /// <summary>
        /// Retrieves all the data that has been received from the data provider since the last reset operation or
        /// since the last fetch, if a reset operation has not yet taken place.
        /// </summary>
        /// <returns>A table of data</returns>
        DataTable GetDataCopy();

        /// <summary>
        /// This methods should clear the data fetched from data provider.
        /// </summary>
        void ResetData();
    }
}
