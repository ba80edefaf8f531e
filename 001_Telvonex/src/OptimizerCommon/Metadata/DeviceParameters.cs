/*
 * Pairs a device id with the time ranges it applies to, and optionally with the live VMS Item.
 * Only DeviceId and TimeRanges are data-contract members, so Device is not written out and stays
 * null after deserialization or the JSON constructor. Equals and GetHashCode include Device. An
 * instance built from an Item therefore does not equal one rebuilt from stored data with the same
 * id and ranges.
 */
using System.Collections.Generic;
using Telvonex.OptimizerCommon.Persistence;
using Newtonsoft.Json;
using VideoOS.Platform;
using Telvonex.OptimizerCommon.Util;
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.OptimizerCommon.Metadata
{
    [Localizable(false)]
    [DataContract]
    internal class DeviceParameters
    {
        [JsonConstructor]
        public DeviceParameters(DeviceId deviceId, TimeRangeCollection timeRanges)
        {
            // This constructor leaves Device null.
            DeviceId = deviceId;
            TimeRanges = timeRanges;
        }


        /// <summary>
        /// The single range becomes a new collection built from its From and To values.
        /// </summary>
        public DeviceParameters(Item device, TimeRange timeRange)
        {
            Device = device;
            // The id comes from the Item's FQID object id, so it matches a DeviceId built
            // elsewhere from the same item.
            DeviceId = new DeviceId(device);
            TimeRanges = new TimeRangeCollection(timeRange.From, timeRange.To);
        }

        public DeviceParameters(Item device, TimeRangeCollection timeRanges)
        {
            Device = device;
            DeviceId = new DeviceId(device);
            TimeRanges = timeRanges;
        }

        /// <summary>
        /// Stored under the member names "Id" and "Range".
        /// </summary>
        [DataMember(Name = "Id")]
        public DeviceId DeviceId { get; }

        [DataMember(Name = "Range")]
        public TimeRangeCollection TimeRanges { get; }

        /// <summary>
        /// Has no DataMember attribute, so it is never serialized.
        /// </summary>
        public Item Device { get; }

        /// <summary>
        /// Compares Device, DeviceId and TimeRanges. The ranges are compared with
        /// TimeRangeCollection's own equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is DeviceParameters parameters &&
                   EqualityComparer<Item>.Default.Equals(Device, parameters.Device) &&
                   EqualityComparer<DeviceId>.Default.Equals(DeviceId, parameters.DeviceId) &&
                   EqualityComparer<TimeRangeCollection>.Default.Equals(TimeRanges, parameters.TimeRanges);
        }

        /// <summary>
        /// Hashes the same members that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 1495858004;
            // Each step multiplies the running value and adds the next member's hash, so the order
            // of members changes the result. A null member contributes 0.
            hashCode = hashCode * -1521134295 + EqualityComparer<Item>.Default.GetHashCode(Device);
            hashCode = hashCode * -1521134295 + EqualityComparer<DeviceId>.Default.GetHashCode(DeviceId);
            hashCode = hashCode * -1521134295 + EqualityComparer<TimeRangeCollection>.Default.GetHashCode(TimeRanges);
            return hashCode;
        }
    }
}
