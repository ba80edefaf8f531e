/*
 * Identifies one detected object by the device that recorded it, an integer object number and an
 * optional source label, serialized under the names Device, Source and Object. Equality, hashing
 * and text form all use these same three values, so instances can key sets and dictionaries or
 * appear in logs.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    [DataContract]
    [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.Compare(System.String,System.String,System.StringComparison)")]
    [Localizable(false)]
    internal class SourceObjectId
    {
        [JsonConstructor]
        public SourceObjectId(DeviceId deviceId, int objectId, string source = null)
        {
            DeviceId = deviceId;
            ObjectId = objectId;
            Source = source;
        }

        [DataMember(Name = "Device")]
        public DeviceId DeviceId { get; }

        // Source distinguish object IDs for classifier
        [DataMember(Name = "Source")]
        public string Source { get; }

        [DataMember(Name = "Object")]
        public int ObjectId { get; }

        /// <summary>
        /// Source is compared with the string equality operator, which is ordinal and
        /// case-sensitive, so a null Source and an empty one are unequal even though ToString
        /// prints both the same way.
        /// </summary>
        public override bool Equals(object obj)
        {
            var o = obj as SourceObjectId;
            return o != null &&
                EqualityComparer<DeviceId>.Default.Equals(DeviceId, o.DeviceId) &&
                Source == o.Source &&
                ObjectId == o.ObjectId;
        }

        public override int GetHashCode()
        {
            var hashCode = -2105534734;
            hashCode = (hashCode * -1521134295) + EqualityComparer<DeviceId>.Default.GetHashCode(DeviceId);
            hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(Source);
            hashCode = (hashCode * -1521134295) + ObjectId.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Device D, object 7 and source X give D:X:7; without a source the result is D:7.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(Source))
            {
                return string.Format("{0}:{1}", DeviceId, ObjectId);
            }

            return string.Format("{0}:{1}:{2}", DeviceId, Source, ObjectId);
        }
    }
}
