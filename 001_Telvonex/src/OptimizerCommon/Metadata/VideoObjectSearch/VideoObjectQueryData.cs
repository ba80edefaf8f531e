/*
 * Wraps every video object query message in both directions, and the message type tells which
 * optional part is filled. Discovery queries carry neither part, data queries carry Parameters,
 * and discovery and data results carry Result, which the simulation leaves null on its completion
 * message.
 */
using Telvonex.OptimizerCommon.Persistence.Json;
using Telvonex.OptimizerCommon.Util;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    [DataContract]
    [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.Compare(System.String,System.String,System.StringComparison)")]
    [Localizable(false)]
    internal class VideoObjectQueryData
    {
        /// <summary>
        /// Parameters and Result default to null, so a sender passes only the part its message type
        /// uses.
        /// </summary>
        [JsonConstructor]
        public VideoObjectQueryData(SafeEnum<MessageType> messageType, VideoObjectQueryParameters parameters = null, VideoObjectQueryResult result = null)
        {
            MessageType = messageType;
            Parameters = parameters;
            Result = result;
        }

        [DataMember(Name = "MessageType")]
        [JsonConverter(typeof(SafeEnumConverter<MessageType>))]
        public SafeEnum<MessageType> MessageType { get; }

        [DataMember(Name = "Parameters")]
        public VideoObjectQueryParameters Parameters { get; }

        [DataMember(Name = "Result")]
        public VideoObjectQueryResult Result { get; }
    }
}
