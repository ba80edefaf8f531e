using System;
using System.Runtime.Serialization;
using Telvonex.EventExplorer.Dashboard.Data.Charts;

namespace Telvonex.EventExplorer.Dashboard.Templates
{
    /// <summary>
    /// Wrapper for <see cref="ChartSizeKind"/> enum which adds an possibility to serialize/deserialize kind as integer value. This wrapper is needed, because the server does
    /// not have a notion of the <see cref="ChartSizeKind"/> enum yet. For this reason we cannot define <see cref="DataContractAttribute"/> and <see cref="DataMemberAttribute"/>
    /// annotation on the <see cref="ChartSizeKind"/> enum (like for other serialization models). When the server gets a notion of the <see cref="ChartSizeKind"/> enum, the
    /// <see cref="ChartSizeDescription"/> class could be refactored so that the original <see cref="ChartSizeKind"/> enum is used together with <see cref="DataContractAttribute"/>
    /// and <see cref="DataMemberAttribute"/> annotations on the enum.
    /// In addition to the abovementioned, this represents a document-oriented approach in which we serialize only the information that carries additional semantic
    /// characteristics, i.e. the value of the enum. In this case additional non-semantic information for serialization (such as namespaces in xml documents) is not needed.
    /// This eliminates unnecessary branches in serialized models when they are afterwards deserialized.
    /// </summary>
    [DataContract]
    internal struct ChartSizeDescription
    {
        /// <summary>
        /// Chaining to this() is required in a struct so that the auto-property backing field is
        /// assigned before Kind is set.
        /// </summary>
        public ChartSizeDescription(ChartSizeKind kind)
            : this()
        {
            Kind = kind;
        }

        /// <remarks>
        /// The kind should always be serialized/deserialized as an integer. That is because currently the server does not have a notion of the ChartSizeKind enum.
        /// </remarks>
        [DataMember]
        public int KindInteger
        {
            get
            {
                return (int)Kind;
            }
            // Values not defined in ChartSizeKind fall back to Undefined instead of throwing; a
            // default struct reads 0 here, whatever kind that maps to.
            set
            {
                if (Enum.IsDefined(typeof(ChartSizeKind), value))
                {
                    Kind = (ChartSizeKind)value;
                }
                else
                {
                    Kind = ChartSizeKind.Undefined;
                }
            }
        }

        public ChartSizeKind Kind { get; private set; }
    }
}
