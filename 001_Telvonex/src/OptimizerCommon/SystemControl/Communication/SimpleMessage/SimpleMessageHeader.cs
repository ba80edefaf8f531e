/*
 * An immutable header sent with each simple message. It carries an origin, a signal and a session
 * cookie, plus an optional string payload that may be split into numbered parts. ToString builds a
 * one-line log description of it.
 */
using System;
using System.ComponentModel;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage
{
    [Serializable]
    [Localizable(false)]
    class SimpleMessageHeader
    {
        /// <summary>
        /// Stamped from CurrentVersion at construction, so each header records the version in
        /// effect when it was created, currently 1.
        /// </summary>
        public int Version { get; } = CurrentVersion;
        public static int CurrentVersion { get; } = 1;

        /// <summary>
        /// The defaults describe a single-part message: part 0, marked as last.
        /// </summary>
        public SimpleMessageHeader(int origin, int signal, string cookie, string payload = null, int partIndex = 0, bool isLastPart = true)
        {
            Origin = origin;
            Signal = signal;
            Cookie = cookie;
            Payload = payload;
            PartIndex = partIndex;
            IsLastPart = isLastPart;
        }

        public int Origin { get; }
        public int Signal { get; }
        public string Cookie { get; }
        public string Payload { get; }
        public int PartIndex { get; }
        public bool IsLastPart { get; }

        public override string ToString()
        {
            string result = $"SimpleMessageHeader(v{Version}) -";
            result += $" Origin: {Origin} Signal: {Signal} Cookie: \"{Cookie}\"";
            if (Signal == SimpleMessageSignal.Data)
            {
                // Size is Length * 2 because .NET strings hold UTF-16 characters of two bytes
                // each; a 10-character payload prints "20bytes".
                result += $" Payload size: {Payload.Length * 2}bytes";
                // Part details are shown only for multipart messages. Index 0 marked last prints
                // nothing, while index 2 marked last prints " Part index: 2 [last]".
                if (!IsLastPart || PartIndex != 0)
                {
                    result += $" Part index: {PartIndex}";
                    result += IsLastPart ? " [last]" : string.Empty;
                }
            }
            return result;
        }
    }
}
