// Stand-in for the video management host's client SDK: only the members this plug-in calls.
namespace VideoOS.Platform.Admin
{
    /// <summary>
    /// A permission a role can hold. The plug-in only names the type.
    /// </summary>
    public class SecurityAction
    {
    }

    /// <summary>
    /// A licensed feature. The plug-in only names the type.
    /// </summary>
    public class Feature
    {
    }
}
