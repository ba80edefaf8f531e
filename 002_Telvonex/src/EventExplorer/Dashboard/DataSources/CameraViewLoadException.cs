/*
 * Exception type for failures while loading camera views, with the standard constructors,
 * including the protected one used to deserialize a [Serializable] exception.
 */
using System;
using System.Runtime.Serialization;

namespace Telvonex.EventExplorer.Dashboard.DataSources
{
    [Serializable]
    internal class CameraViewLoadException : Exception
    {
        public CameraViewLoadException()
        {
        }

        public CameraViewLoadException(string message) : base(message)
        {
        }

        public CameraViewLoadException(string message, Exception inner) : base(message, inner)
        {
        }

        protected CameraViewLoadException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
