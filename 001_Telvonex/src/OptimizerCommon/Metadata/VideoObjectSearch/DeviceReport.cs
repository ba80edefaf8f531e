using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.Persistence.Json;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Runtime.Serialization;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    /// <summary>
    /// Search state for one camera, persisted so a search can continue and be summed up.
    /// </summary>
    [DataContract, Localizable(false)]
    internal class DeviceReport
    {
        [JsonConstructor]
        public DeviceReport(string deviceName = null)
        {
            DeviceName = deviceName;
            SearchedRanges = new TimeRangeCollection();
            DataRanges = new TimeRangeCollection();
        }

        // Used to build a summary at the end of the search
        //
        [DataMember(Name = "Device")]
        public string DeviceName { get; }

        // Used to resume a failed search where we left off
        //
        [DataMember(Name = "SearchedRange")]
        public TimeRangeCollection SearchedRanges { get; set; }

        // Used to record how much raw metadata we found
        // for this device in a given search
        //
        [DataMember(Name = "DataRanges")]
        public TimeRangeCollection DataRanges { get; set; }

        // The number of points matching this search on this device
        [DataMember(Name = "ObjectCount")]
        public int ObjectCount { get; set; }

        [DataMember(Name = "ObjectAttributes")]
        [JsonConverter(typeof(SafeEnumConverter<ObjectAttribute>))]
        public SafeEnum<ObjectAttribute> DetectedObjectAttributes { get; set; }

        /// <summary>
        /// Whether the device's metadata came consolidated by the host; the readers here do not
        /// tell, so it stays false.
        /// </summary>
        public bool HasConsolidatedMetadata { get; set; }

        /// <summary>
        /// Joins two partial reports. Ranges are unioned, counts are added and attribute flags are
        /// ORed. The name from b wins when it is set.
        /// </summary>
        public static DeviceReport operator +(DeviceReport a, DeviceReport b)
        {
            return new DeviceReport((!string.IsNullOrEmpty(b.DeviceName) ? b.DeviceName : a.DeviceName)) // prefer known names to unknown
            {
                SearchedRanges = a.SearchedRanges + b.SearchedRanges,
                ObjectCount = a.ObjectCount + b.ObjectCount,
                DetectedObjectAttributes = a.DetectedObjectAttributes | b.DetectedObjectAttributes,
                DataRanges = a.DataRanges + b.DataRanges
            };
        }
    }
}
