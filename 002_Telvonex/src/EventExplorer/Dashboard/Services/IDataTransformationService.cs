using System;
using System.Collections.Generic;
using System.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.DataProviders;
using Telvonex.EventExplorer.Dashboard.DataSources;

namespace Telvonex.EventExplorer.Dashboard.Services
{
    /// <summary>
    /// A service for performing transformations over data. A transformations is typically some kind of
    /// aggregation function, e.g. COUNT, SUM or AVG.
    /// </summary>
    internal interface IDataTransformationService
    {
        /// <summary>
        /// Event signaling that a transformation has completed successfully.
        /// </summary>
        event EventHandler<CompleteEventArgs> Complete;

        /// <summary>
        /// Event signaling that new data has been retrieved.
        /// </summary>
        event EventHandler<NewDataEventArgs> NewData;

        /// <summary>
        /// Event signaling that a new data error as occurred.
        /// </summary>
        event EventHandler<DataErrorEventArgs> LiveDataError;

        /// <summary>
        /// Gets the current data provider capabilities.
        /// </summary>
        DataProviderCapabilities DataProviderCapabilities { get; }

        /// <summary>
        /// Gets the id of the current data provider.
        /// </summary>
        Guid DataProviderId { get; }

        /// <summary>
        /// Given a chart request, transform data and return it.
        /// </summary>
        /// <param name="filteredChartComponent">A transformation request.</param>
        /// <param name="timeInfo">A time interval.</param>
        /// <param name="dataSources">The datasources to search.</param>
        /// <returns>The transformed result set.</returns>
        DataTable GetTransformedData(FilteredChartComponent filteredChartComponent, TimeInfo timeInfo, IList<IDataSource>dataSources);
    }
}
