namespace Telvonex.OptimizerCommon.Util.DeviceState
{
    /// <summary>
    /// Unknown comes first, so the enum's default value means no known state.
    /// </summary>
    public enum DeviceStatus
    {
        Unknown,
        Online,
        Offline
    }
}
