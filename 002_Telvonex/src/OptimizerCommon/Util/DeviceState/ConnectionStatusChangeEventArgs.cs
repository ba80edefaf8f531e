using System;

namespace Telvonex.OptimizerCommon.Util.DeviceState
{
    /// <summary>
    /// Holds the connection state as it was when the event was raised; it cannot change afterwards.
    /// </summary>
    public class ConnectionStatusChangeEventArgs : EventArgs
    {
        public ConnectionStatusChangeEventArgs(bool isConnected)
        {
            IsConnected = isConnected;
        }

        public bool IsConnected { get; }
    }
}
