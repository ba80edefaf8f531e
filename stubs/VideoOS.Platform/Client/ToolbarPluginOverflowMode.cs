// Stand-in for the video management host's client SDK: only the members this plug-in calls.
namespace VideoOS.Platform.Client
{
    public enum ToolbarPluginOverflowMode
    {
        OverflowMenuToolbarPlugin
    }
}
