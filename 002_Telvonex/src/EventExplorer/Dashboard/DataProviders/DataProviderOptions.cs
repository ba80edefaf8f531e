using System;

namespace Telvonex.EventExplorer.Dashboard.DataProviders
{
    /// <summary>
    /// Options used when performing a data provider fetch
    /// </summary>
    [Flags]
    public enum DataProviderOptions
    {
        /// <summary>
        /// Flags; without Live only historical data is fetched.
        /// </summary>
        None = 0,
        Live = 1 << 0
    }
}
