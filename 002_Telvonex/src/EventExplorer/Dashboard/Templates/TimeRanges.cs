using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Telvonex.EventExplorer.Dashboard.Data;

namespace Telvonex.EventExplorer.Dashboard.Templates
{
    [DataContract]
    internal class TimeRangeDescriptionCollection
    {
        /// <summary>
        /// Builds a collection of exactly one range; a null range throws instead of storing a null
        /// item.
        /// </summary>
        public TimeRangeDescriptionCollection(TimeRangeDescription timeRange)
        {
            Items = new List<TimeRangeDescription>
            {
                timeRange ?? throw new ArgumentNullException(nameof(timeRange))
            };
        }

        /// <summary>
        /// Copies the list with ToList, so later changes to the caller's list do not reach Items;
        /// an empty list is accepted and gives an empty collection.
        /// </summary>
        public TimeRangeDescriptionCollection(List<TimeRangeDescription> timeRanges)
        {
            Items = timeRanges?.ToList() ?? throw new ArgumentNullException(nameof(timeRanges));
        }

        /// <summary>
        /// Items has a public setter, so the constructors' null checks do not stop it being set to
        /// null later.
        /// </summary>
        [DataMember]
        public List<TimeRangeDescription> Items { get; set; }
    }

    /// <summary>
    /// Wrapper for <see cref="TimeRangeKind"/> enum which adds an option to serialize the kind as an integer value. This wrapper is needed, because the server does
    /// not yet have a notion of the <see cref="TimeRangeKind"/> enum. For this reason we cannot define <see cref="DataContractAttribute"/> and <see cref="DataMemberAttribute"/>
    /// annotation on the <see cref="TimeRangeKind"/> enum (like for other serialization models). When the server gets a notion of the <see cref="TimeRangeKind"/> enum, the
    /// <see cref="TimeRangeKindDescription"/> class could be refactored so that the original <see cref="TimeRangeKind"/> enum is used together with <see cref="DataContractAttribute"/>
    /// and <see cref="DataMemberAttribute"/> annotations on the enum.
    /// In addition to the abovementioned, this represents a document-oriented approach in which we serialize only the information that carries additional semantic
    /// characteristics, i.e. the value of the enum. In this case additional non-semantic information for serialization (such as namespaces in xml documents) is not needed.
    /// This eliminates unnecessary branches in serialized models when they are afterwards deserialized.
    /// </summary>
    [DataContract]
    internal struct TimeRangeKindDescription
    {
        /// <summary>
        /// Chaining to this() is required in a struct so that the auto-property backing field is
        /// assigned before Kind is set.
        /// </summary>
        public TimeRangeKindDescription(TimeRangeKind kind)
            : this()
        {
            Kind = kind;
        }

        /// <remarks>
        /// The kind should always be serialized as an integer. That is because currently the server does not have a notion of the TimeRangeKind enum.
        /// </remarks>
        [DataMember]
        public int KindInteger
        {
            get
            {
                return (int)Kind;
            }
            // Values not defined in TimeRangeKind, for example a kind stored by a newer client,
            // fall back to None instead of throwing, so unknown data still loads.
            set
            {
                if (Enum.IsDefined(typeof(TimeRangeKind), value))
                {
                    Kind = (TimeRangeKind)value;
                }
                else
                {
                    Kind = TimeRangeKind.None;
                }
            }
        }

        public TimeRangeKind Kind { get; private set; }
    }
}
