namespace Telvonex.EventExplorer.Dashboard.DataSources
{
    /// <summary>
    /// Contains metadata about the sources of the data found in a given data frame.
    /// </summary>
    internal class DataScopeItem : IDataScopeItem
    {
        /// <summary>
        /// Pairs a source with the time coverage of its data. Neither value is checked for null.
        /// </summary>
        public DataScopeItem(IDataSource dataSource, TimeInfo timeInfo)
        {
            this.DataSource = dataSource;
            this.TimeInfo = timeInfo;
        }

        public IDataSource DataSource { get; }

        public TimeInfo TimeInfo { get; }
    }
}
