using System.Collections.Generic;
using Telvonex.EventExplorer.Dashboard.Data;

namespace Telvonex.EventExplorer.Dashboard.Services
{
    /// <summary>
    /// Provides methods for constructing dashboards.
    /// </summary>
    internal interface IDashboardFactory
    {
        /// <summary>
        /// Create a list of dashboards.
        /// </summary>
        /// <returns>A list of dashboards containing only prototypes,i.e., templates which can be edited. Dashboards
        /// need to be initialized with dummy data and charts first to become usable.</returns>
        IList<Data.Dashboard> GetDefaultDashboardPrototypes();
        
        /// <summary>
        /// Create a list of dashboards based in dashboard descriptions saved in stored xml
        /// </summary>
        /// <returns>A list of dashboards constructed based on dashboard descriptions.</returns>
        IList<Data.Dashboard> GetStoredDashboards();
    }
}
