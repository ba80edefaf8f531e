// Stand-in for the video management host's client SDK: only the members this plug-in calls.
namespace VideoOS.Platform.Client
{
    /// <summary>
    /// Names the window a view item is shown in; the plug-in passes it on unread.
    /// </summary>
    public class WindowInformation
    {
        internal WindowInformation()
        {
        }
    }
}
