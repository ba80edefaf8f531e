// Stand-in for the video management host's client SDK: only the members this plug-in calls.
namespace VideoOS.Platform
{
    /// <summary>
    /// One end point in the answer to MessageCommunication.WhoAreOnlineRequest.
    /// </summary>
    public class EndPointIdentityData
    {
        public FQID EndPointFQID { get; internal set; }

        public string IdentityName { get; internal set; }
    }
}
