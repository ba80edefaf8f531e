using System;
using System.Drawing;

namespace Telvonex.OptimizerCommon.UI.Controls.Snapshot
{
    /// <summary>
    /// One frame of a camera's recording; Timestamp is the frame's UTC time.
    /// </summary>
    internal class SnapshotItem
    {
        public SnapshotItem(DateTime timestamp, Image image)
        {
            Timestamp = timestamp;
            Image = image;
        }

        public DateTime Timestamp { get; }

        public Image Image { get; }
    }
}
