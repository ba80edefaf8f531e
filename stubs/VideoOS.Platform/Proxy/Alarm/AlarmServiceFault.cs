// Stand-in for the video management host's client SDK: only the members this plug-in calls.
namespace VideoOS.Platform.Proxy.Alarm
{
    /// <summary>
    /// The detail of a FaultException the alarm client throws.
    /// </summary>
    public class AlarmServiceFault
    {
        public AlarmFaultType ErrorReason { get; internal set; }
    }

    public enum AlarmFaultType
    {
        SessionNotFound
    }
}
