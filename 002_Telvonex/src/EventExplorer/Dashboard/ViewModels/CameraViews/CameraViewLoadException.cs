/*
 * Exception raised when dashboard camera views cannot be loaded; the view service wraps
 * connection-type failures and the not-logged-on case in it.
 */
using System;
using System.Runtime.Serialization;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.CameraViews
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
