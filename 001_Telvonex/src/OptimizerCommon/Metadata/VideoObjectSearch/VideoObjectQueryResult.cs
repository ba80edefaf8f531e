/*
 * Holds one response's payload: the per-device search or discovery reports and, on data pages, the
 * objects found.
 */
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
    internal class VideoObjectQueryResult
    {
        [DataMember(Name = "DeviceReports")]
        public Dictionary<DeviceId, DeviceReport> DeviceReports { get; } = new Dictionary<DeviceId, DeviceReport>();

        [JsonConstructor]
        public VideoObjectQueryResult(Dictionary<DeviceId, DeviceReport> deviceReports, List<VideoObject> videoObjects)
        {
            // This assignment replaces the initial empty dictionary, so a null argument leaves
            // DeviceReports null; the simulation's discovery results pass a null object list.
            DeviceReports = deviceReports;
            VideoObjects = videoObjects;
        }

        [DataMember(Name = "Objects")]
        public List<VideoObject> VideoObjects { get; }
    }
}
