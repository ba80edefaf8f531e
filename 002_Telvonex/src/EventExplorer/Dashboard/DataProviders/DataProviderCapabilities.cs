using System;

namespace Telvonex.EventExplorer.Dashboard.DataProviders
{
    /// <summary>
    /// A data provider can support different kinds of data sources in offline and live mode
    /// </summary>
    [Flags]
    internal enum DataProviderCapabilities
    {
        /// <summary>
        /// Flags; the image health provider sets all three.
        /// </summary>
        None = 0,
        HistoricalData = 1 << 0,
        Live = 1 << 1,
        OfflineMode = 1 << 2
    }
}
