using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Util.DeviceState
{
    /// <summary>
    /// A device's status as the host reports it, and whether the device is disabled.
    /// </summary>
    public class FqidState
    {
        public FqidState(FQID fqid, DeviceStatus deviceStatus, bool isDisabled)
        {
            Fqid = fqid;
            DeviceStatus = deviceStatus;
            IsDisabled = isDisabled;
        }

        public FQID Fqid { get; }

        public DeviceStatus DeviceStatus { get; }

        public bool IsDisabled { get; }
    }
}
