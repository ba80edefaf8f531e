using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.DriverCommands
{
    /// <summary>
    /// A camera's answer to a driver command: its body, or the error when IsError is set.
    /// </summary>
    internal class Response
    {
        public Response(FQID cameraId, bool isError, string message)
        {
            CameraId = cameraId;
            IsError = isError;
            Message = message;
        }

        public FQID CameraId { get; }

        public bool IsError { get; }

        public string Message { get; }
    }
}
