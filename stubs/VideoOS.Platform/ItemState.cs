// Stand-in for the video management host's client SDK: only the members this plug-in calls.
namespace VideoOS.Platform
{
    /// <summary>
    /// One item's state in the answer to MessageCommunication.ProvideCurrentStateRequest.
    /// </summary>
    public class ItemState
    {
        public FQID FQID { get; internal set; }

        public string State { get; internal set; }
    }
}
