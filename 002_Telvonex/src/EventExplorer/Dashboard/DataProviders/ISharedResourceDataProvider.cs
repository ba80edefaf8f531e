namespace Telvonex.EventExplorer.Dashboard.DataProviders
{
    /// <summary>
    /// A data provider whose need to share resources amongst multiple instances.
    /// </summary>
    internal interface ISharedResourceDataProvider
    {
        /// <summary>
        /// Initialize the shared resources and hook it with the specific id.
        /// </summary>
        /// <param name="sharedId">An identifier that should be common amongst all data provider instances that should share resources.</param>
        void InitSharedResources(string sharedId);
    }
}
