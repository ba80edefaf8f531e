/*
 * Get-only bundle of search input: per-device parameters, a sort direction and a cookie object
 * that is stored and returned without being read.
 */
using Telvonex.OptimizerCommon.Util;
using System;
using VideoOS.Platform;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.OptimizerCommon.Metadata
{
    internal class SearchParameters
    {
        public SearchParameters(System.Collections.Generic.List<DeviceParameters> deviceParameters, bool ascendingOrder, System.Object cookie)
        {
            DeviceParameters = deviceParameters;
            AscendingOrder = ascendingOrder;
            Cookie = cookie;
        }
        /// <summary>
        /// Expands the device list into one DeviceParameters per device, all sharing the same time
        /// range, and keeps the list's order. A null deviceList throws when ForEach is called.
        /// </summary>
        public SearchParameters(System.Collections.Generic.List<Item> deviceList, TimeRange timeRange, bool ascendingOrder, System.Object cookie = null)
        {
            DeviceParameters = new System.Collections.Generic.List<DeviceParameters>();
            deviceList.ForEach(d => DeviceParameters.Add(new Metadata.DeviceParameters(d, timeRange)));
            AscendingOrder = ascendingOrder;
            Cookie = cookie;
        }
        public System.Collections.Generic.List<DeviceParameters> DeviceParameters { get; }
        public bool AscendingOrder { get; }
        public object Cookie { get; }
    }
}
