// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System.Drawing;

namespace VideoOS.Platform.Search.FilterValues
{
    /// <summary>
    /// A region drawn on a camera's image: Size cells across and down, Mask one '0' or '1' per
    /// cell, row by row.
    /// </summary>
    public class RegionSelection
    {
        public Item Item { get; set; }

        public Size Size { get; set; }

        public string Mask { get; set; }
    }
}
