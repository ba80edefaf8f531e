namespace Telvonex.EventExplorer.Dashboard.DataProviders
{
    /// <summary>
    /// Different errors returned from a data provider
    /// </summary>
    internal enum DataProviderError
    {
        /// <summary>
        /// Currently the only error kind.
        /// </summary>
        GenericError
    }
}
