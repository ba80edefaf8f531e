using System;

namespace Telvonex.OptimizerCommon.Util.DeviceState
{
    /// <summary>
    /// One device's status and disabled flag, keyed by its object id alone, without its server.
    /// </summary>
    public class DeviceStateChangeEventArgs : EventArgs
    {
        public DeviceStateChangeEventArgs(Guid objectId, DeviceStatus status, bool isDisabled)
        {
            ObjectId = objectId;
            Status = status;
            IsDisabled = isDisabled;
        }

        public Guid ObjectId { get; }

        public DeviceStatus Status { get; }

        public bool IsDisabled { get; }
    }
}
