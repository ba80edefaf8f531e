// Stand-in for the video management host's client SDK: only the members this plug-in calls.
namespace VideoOS.Platform
{
    public enum WorkSpaceState
    {
        Normal,
        Setup
    }

    public enum Mode
    {
        ClientPlayback
    }

    public enum FolderType
    {
        No,
        UserDefined
    }

    public enum ThemeType
    {
        Dark,
        Light
    }
}
