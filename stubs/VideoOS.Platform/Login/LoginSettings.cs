// Stand-in for the video management host's client SDK: only the members this plug-in calls.
namespace VideoOS.Platform.Login
{
    /// <summary>
    /// The logged-on user on one server.
    /// </summary>
    public class LoginSettings
    {
        internal ServerId ServerId { get; set; }

        public string UserName { get; internal set; }

        public string FullyQualifiedUserName { get; internal set; }

        public string UserIdentity { get; internal set; }
    }
}
