/*
 * Counts the response parts received from one source to tell when all have arrived, and holds an
 * error reported for that source.
 */
using System;

namespace Telvonex.OptimizerCommon.SystemControl.Communication.SimpleMessage
{
    internal class SourceInfo
    {
        public Exception Exception { get; set; }

        /// <summary>
        /// Cannot be true before the last part arrives, because expectedPartCount stays
        /// int.MaxValue until then.
        /// </summary>
        public bool IsAllResponsesReceived => receivedResponseParts == expectedPartCount;

        private int expectedPartCount = int.MaxValue; // until last part is received
        private int receivedResponseParts = 0;

        internal void ReportResponse(SimpleMessageHeader header)
        {
            if (header.IsLastPart)
            {
                // The last part fixes the total. For example, PartIndex 2 gives 3 expected parts.
                // Completion is reached once 3 parts are counted, in any order.
                expectedPartCount = header.PartIndex + 1;
            }

            // A part beyond the expected total, such as a fourth after a last index of 2, throws.
            if (++receivedResponseParts > expectedPartCount)
            {
                throw new Exception("Unexpected number of responses received");
            }
        }
    }
}
