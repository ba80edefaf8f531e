using System.Collections.Generic;
using VideoOS.Platform;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    /// <summary>
    /// Collection of the search ranges searched (or to be searched)
    /// </summary>
    internal class SearchedRangeCollection : Dictionary<DeviceId, TimeRangeCollection>
    {

        /// <summary>
        /// Maps each device to the time ranges actually searched for it.
        /// </summary>
        public SearchedRangeCollection() { }

        public SearchedRangeCollection(IDictionary<DeviceId, TimeRangeCollection> dictionary) : base(dictionary) { }

    }
}
