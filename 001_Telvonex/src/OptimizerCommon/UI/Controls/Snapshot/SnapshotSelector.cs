/*
 * Loads frames through a JPEGVideoSource in LoadSnapshots, lays them out as a near-square grid of
 * PictureBoxes in ShowSnapshots and colours the cells of selected indices in ShowSelection. Only
 * the MinStepSizeMs setter triggers a load, so Init sets Camera and Timestamp first. Changing
 * Camera, Timestamp or SnapshotCount alone shows nothing new. Selection is kept as indices into
 * the frame list and survives a reload unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.UI.Util;
using VideoOS.Platform;
using VideoOS.Platform.Data;

namespace Telvonex.OptimizerCommon.UI.Controls.Snapshot
{
    /// <summary>
    /// Shows SnapshotCount frames of a camera's recording with Timestamp's frame in the middle,
    /// MinStepSizeMs apart (consecutive frames when it is 0 or less). Clicking a frame selects it;
    /// with IsSingleSelection it replaces the selection, otherwise it toggles. The images are not
    /// disposed here, since the selected ones are handed on.
    /// </summary>
    internal class SnapshotSelector : UserControl
    {
        private readonly TableLayoutPanel grid = new TableLayoutPanel { Dock = DockStyle.Fill };
        private List<SnapshotItem> snapshots = new List<SnapshotItem>();
        private List<int> selectedIndices = new List<int>();
        private double minStepSizeMs;

        public SnapshotSelector()
        {
            this.Controls.Add(this.grid);
        }

        public FQID Camera { get; set; }

        public DateTime Timestamp { get; set; }

        public int SnapshotCount { get; set; } = 9;

        public bool IsSingleSelection { get; set; }

        public List<int> SelectedIndices
        {
            get => this.selectedIndices;
            set
            {
                // A null list becomes empty. The getter hands out this same list, so a change made
                // to it elsewhere is not redrawn until a setter or a click calls ShowSelection.
                this.selectedIndices = value ?? new List<int>();
                this.ShowSelection();
            }
        }

        /// <summary>
        /// Setting it loads the frames again.
        /// </summary>
        public double MinStepSizeMs
        {
            get => this.minStepSizeMs;
            set
            {
                this.minStepSizeMs = value;
                this.LoadSnapshots();
            }
        }

        /// <summary>
        /// Indices outside the loaded frames are skipped; the order follows the index list, which
        /// in toggle mode is click order.
        /// </summary>
        public List<SnapshotItem> SelectedSnapshots =>
            this.selectedIndices.Where(i => i >= 0 && i < this.snapshots.Count).Select(i => this.snapshots[i]).ToList();

        public void Init(FQID camera, DateTime timestamp, double stepSizeMs)
        {
            this.Camera = camera;
            this.Timestamp = timestamp;
            this.MinStepSizeMs = stepSizeMs;
        }

        private void LoadSnapshots()
        {
            this.snapshots = new List<SnapshotItem>();
            if (this.Camera != null)
            {
                var source = new JPEGVideoSource(Configuration.Instance.GetItem(this.Camera));
                source.Init();
                // With 9 frames, middle is 4, so offsets run from -4 to +4 steps; at 500 ms that
                // spans two seconds either side of Timestamp. With 8 frames they run from -4 to
                // +3.
                var middle = this.SnapshotCount / 2;
                var frames = new List<JPEGData>();
                if (this.minStepSizeMs > 0)
                {
                    for (int i = 0; i < this.SnapshotCount; i++)
                    {
                        frames.Add(source.GetAtOrBefore(this.Timestamp.AddMilliseconds((i - middle) * this.minStepSizeMs)));
                    }
                }
                else
                {
                    var frame = source.GetAtOrBefore(this.Timestamp);
                    frames.Add(frame);
                    for (int i = 0; i < middle && frame != null; i++)
                    {
                        // Stepping one tick before the current frame's time fetches the frame just
                        // before it. The walk goes back until middle frames are found or the
                        // recording's start is reached, where a null is inserted and later
                        // dropped.
                        frame = source.GetAtOrBefore(frame.DateTime.AddTicks(-1));
                        frames.Insert(0, frame);
                    }
                    // Re-seeks to the centre frame so GetNext continues forward from it rather
                    // than from the earliest frame fetched.
                    source.GetAtOrBefore(this.Timestamp);
                    while (frames.Count < this.SnapshotCount && frames.Last() != null)
                    {
                        frames.Add(source.GetNext());
                    }
                }
                source.Close();
                // Null frames are dropped and each JPEG is decoded from its bytes; the stream
                // stays open because the decoded image keeps reading from it.
                this.snapshots = frames.Where(f => f != null)
                    .Select(f => new SnapshotItem(f.DateTime, System.Drawing.Image.FromStream(new MemoryStream(f.Bytes))))
                    .ToList();
            }
            this.ShowSnapshots();
        }

        private void ShowSnapshots()
        {
            this.grid.SuspendLayout();
            this.grid.Controls.Clear();
            // Columns are the rounded-up square root and rows hold the rest: 9 frames give 3 by 3,
            // 7 give 3 columns and 3 rows, and none give 1 column and 0 rows.
            var columns = (int)Math.Ceiling(Math.Sqrt(Math.Max(1, this.snapshots.Count)));
            var rows = (this.snapshots.Count + columns - 1) / columns;
            this.grid.ColumnStyles.Clear();
            this.grid.RowStyles.Clear();
            this.grid.ColumnCount = columns;
            this.grid.RowCount = rows;
            for (int i = 0; i < columns; i++)
            {
                this.grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / columns));
            }
            for (int i = 0; i < rows; i++)
            {
                this.grid.RowStyles.Add(new RowStyle(SizeType.Percent, 100f / rows));
            }
            for (int i = 0; i < this.snapshots.Count; i++)
            {
                // Copied so that each click handler keeps its own frame index.
                var index = i;
                var pictureBox = new PictureBox
                {
                    Dock = DockStyle.Fill,
                    Image = this.snapshots[i].Image,
                    SizeMode = PictureBoxSizeMode.Zoom,
                    Padding = new Padding(3)
                };
                pictureBox.Click += (s, e) => this.Select(index);
                this.grid.Controls.Add(pictureBox, i % columns, i / columns);
            }
            this.grid.ResumeLayout();
            this.ShowSelection();
        }

        private void Select(int index)
        {
            if (this.IsSingleSelection)
            {
                this.selectedIndices = new List<int> { index };
            }
            else if (!this.selectedIndices.Remove(index))
            {
                this.selectedIndices.Add(index);
            }
            this.ShowSelection();
        }

        private void ShowSelection()
        {
            for (int i = 0; i < this.grid.Controls.Count; i++)
            {
                // Grid controls were added in frame order after Clear, so control i shows frame i;
                // the selected colour shows through the 3-pixel padding.
                this.grid.Controls[i].BackColor = this.selectedIndices.Contains(i) ? TelvonexColors.Blue4 : this.BackColor;
            }
        }
    }
}
