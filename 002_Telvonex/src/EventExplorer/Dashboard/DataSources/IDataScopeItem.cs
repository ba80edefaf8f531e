namespace Telvonex.EventExplorer.Dashboard.DataSources
{
    /// <summary>
    /// An item in a data scope for supplying data source and time info for which a data fetch should
    /// be performed.
    /// </summary>
    internal interface IDataScopeItem
    {
        /// <summary>
        /// Source to fetch data from, together with its own time interval.
        /// </summary>
        IDataSource DataSource { get; }

        TimeInfo TimeInfo { get; }
    }
}
