using System;

namespace Telvonex.EventExplorer.Dashboard.DataSources
{
    /// <summary>
    /// Responsible for delegating retrivel of data source types.
    /// </summary>
    internal interface IDataSourceTypeFactory
    {
        /// <summary>
        /// Given a <code>dataSourceTypeId</code>, return a data source type.
        /// </summary>
        /// <param name="dataSourceTypeId">The data source type identifier.</param>
        /// <returns>A data source type.</returns>
        IDataSourceType GetType(Guid dataSourceTypeId);
    }
}
