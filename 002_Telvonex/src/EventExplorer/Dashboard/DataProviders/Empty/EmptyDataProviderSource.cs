using Telvonex.EventExplorer.Properties;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Empty
{
    /// <summary>
    /// A source that provides empty data providers.
    /// </summary>
    internal class EmptyDataProviderSource : BaseDataProviderSource<EmptyDataProvider>
    {
        /// <summary>
        /// Exposes the empty provider under its localized name.
        /// </summary>
        public EmptyDataProviderSource() : base(Resources.DataProviderEmptyName)
        {
        }
    }
}
