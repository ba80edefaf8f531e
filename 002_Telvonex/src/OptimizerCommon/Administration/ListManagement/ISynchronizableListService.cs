using System.Collections;

namespace Telvonex.OptimizerCommon.Administration.ListManagement
{
    /// <summary>
    /// Lists of elements of type T that are kept on the devices; the service caches them.
    /// </summary>
    internal interface ISynchronizableListService<T>
    {
        /// <summary>
        /// Reads the lists from the devices again.
        /// </summary>
        void RefreshCache();

        /// <summary>
        /// The lists, from the cache or read from the devices anew.
        /// </summary>
        IEnumerable GetLists(bool fromCache);
    }
}
