/*
 * Holds one detected object as it is passed between servers: its identifier, time span, thumbnail
 * time, class, tracking data and colours, serialized under short member names. Two objects count
 * as the same when their identifiers and start times match, and no other member plays a part in
 * equality or hashing. Callers read colour through TryGetColor, which ties the single known colour
 * to a body part according to the object's class.
 */
using Telvonex.OptimizerCommon.Persistence.Json;
using Telvonex.OptimizerCommon.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    [DataContract]
    [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.Compare(System.String,System.String,System.StringComparison)")]
    [Localizable(false)]
    internal class VideoObject
    {
        [JsonConstructor]
        public VideoObject(
            SourceObjectId id,
            DateTime startTimeUtc,
            DateTime endTimeUtc,
            DateTime highlightTimeUtc,
            SafeEnum<ObjectClassType> objectClassType,
            ObjectTrackingInfo objectTrackingInfo,
            List<ColorDescriptor> colorDescriptors)
        {
            Id = id;
            // ToUniversalTime leaves a Utc-kind value unchanged but treats Local and Unspecified
            // kinds as local time and shifts them, so every stored time is in UTC.
            StartTimeUtc = startTimeUtc.ToUniversalTime();
            EndTimeUtc = endTimeUtc.ToUniversalTime();
            HighlightTimeUtc = highlightTimeUtc.ToUniversalTime();
            ObjectClassType = objectClassType;
            ObjectTrackingInfo = objectTrackingInfo;
            ColorDescriptors = colorDescriptors;
        }

        [DataMember(Name = "Id")]
        public SourceObjectId Id { get; }

        [DataMember(Name = "Start")]
        public DateTime StartTimeUtc { get; }

        [DataMember(Name = "End")]
        public DateTime EndTimeUtc { get; }

        // Defines which image is shown as thumbnail.
        [DataMember(Name = "Highlight")]
        public DateTime HighlightTimeUtc { get; }

        [DataMember(Name = "ClassType")]
        [JsonConverter(typeof(SafeEnumConverter<ObjectClassType>))]
        public SafeEnum<ObjectClassType> ObjectClassType { get; }

        [DataMember(Name = "TrackingInfo")]
        public ObjectTrackingInfo ObjectTrackingInfo { get; }

        [DataMember(Name = "Colors")]
        public List<ColorDescriptor> ColorDescriptors { get; }

        /// <summary>
        /// Negative if End precedes Start; the simulated objects last 9 seconds.
        /// </summary>
        public TimeSpan Duration { get { return EndTimeUtc - StartTimeUtc; } }

        /// <summary>
        /// The object's measured movement; the frames read here carry none, so it is null.
        /// </summary>
        public AbsoluteMovement AbsoluteMovement { get; }

        /// <summary>
        /// The object's one colour is its vehicle's colour when it is a vehicle and its upper
        /// body's when it is a human; no other part's colour is known.
        /// </summary>
        public bool TryGetColor(ObjectColor part, out KnownColor color)
        {
            // The out value is set from the first descriptor even when the method returns false;
            // with no descriptors or a null list it is Unknown.
            color = ColorDescriptors?.FirstOrDefault() is ColorDescriptor descriptor ? (KnownColor)descriptor.KnownColor : KnownColor.Unknown;
            var classType = (ObjectClassType)ObjectClassType;
            var isVehicle = classType == VideoObjectSearch.ObjectClassType.Vehicle || classType == VideoObjectSearch.ObjectClassType.Car
                || classType == VideoObjectSearch.ObjectClassType.Truck || classType == VideoObjectSearch.ObjectClassType.Bus;
            // A Car whose first descriptor is red yields true for Vehicle, while a Human with the
            // same colour yields true only for UpperBody.
            return color != KnownColor.Unknown
                && (part == ObjectColor.Vehicle && isVehicle || part == ObjectColor.UpperBody && classType == VideoObjectSearch.ObjectClassType.Human);
        }

        public override bool Equals(object obj)
        {
            var o = obj as VideoObject;
            return o != null &&
                   EqualityComparer<SourceObjectId>.Default.Equals(Id, o.Id) &&
                   StartTimeUtc == o.StartTimeUtc;
        }

        /// <summary>
        /// Uses only the members Equals compares, so equal objects always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -306615569;
            hashCode = (hashCode * -1521134295) + EqualityComparer<SourceObjectId>.Default.GetHashCode(Id);
            hashCode = (hashCode * -1521134295) + StartTimeUtc.GetHashCode();
            return hashCode;
        }
    }
}
