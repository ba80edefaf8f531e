// Stand-in for the video management host's client SDK: only the members this plug-in calls.
namespace VideoOS.Platform.Messaging
{
    /// <summary>
    /// Data of SmartClient.MultiWindowCommand, e.g. "OpenFloatingWindow" showing a view.
    /// </summary>
    public class MultiWindowCommandData
    {
        public string MultiWindowCommand { get; set; }

        public FQID Screen { get; set; }

        public FQID Window { get; set; }

        public FQID View { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }
}
