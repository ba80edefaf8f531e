/*
 * Carries what a data query asks for: per-device time ranges, the sort order and the page size.
 * StartAsync always sends 1000 as the page size, and the simulation fills each page with at most
 * that many objects.
 */
using Telvonex.OptimizerCommon.Persistence.Json;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    [DataContract]
    [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.Compare(System.String,System.String,System.StringComparison)")]
    [Localizable(false)]
    internal class VideoObjectQueryParameters
    {
        [JsonConstructor]
        public VideoObjectQueryParameters(List<DeviceParameters> deviceParametersList, bool ascendingOrder, int pageSize)
        {
            // The list is stored by reference, not copied, so later changes to it show through.
            DeviceParametersList = deviceParametersList;
            AscendingOrder = ascendingOrder;
            PageSize = pageSize;
        }

        [DataMember(Name = "DeviceParameters")]
        public List<DeviceParameters> DeviceParametersList { get; }

        [DataMember(Name = "AscendingOrder")]
        public bool AscendingOrder { get; }

        // Page size in video results (vide objects)
        [DataMember(Name = "PageSize")]
        public int PageSize { get; }
    }
}
