/*
 * Coarse 32x32 occupancy grid over normalized coordinates. Areas and points set bits in it, and
 * IsMatchingRegionSelection reports whether any set bit overlaps the '0' cells of a region
 * selection's mask.
 */
using Telvonex.OptimizerCommon.Metadata.VideoObjectSearch;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using VideoOS.Platform.Search.FilterValues;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    [Localizable(false)]
    internal class MotionMask
    {
        /// <summary>
        /// Grid side length. Normalized values are scaled by it, so 0.5 maps to cell 16.
        /// </summary>
        static int dimension = 32;
        private BitArray mask = new BitArray(dimension * dimension);

        public void AddMotionArea(Rectangle boundingBox)
        {
            // The clamped Bottom and Right cells are excluded. For example, edges 0.1 and 0.2 give
            // cells 3 to 5 (3.2 becomes 3, 6.4 becomes 6). A box thinner than one cell sets
            // nothing, and an edge at 1.0 clamps to 31, so the last row or column is not set.
            for (int y = ToDimension(boundingBox.Top);
                 y < ToDimension(boundingBox.Bottom);
                 y++)
            {
                for (int x = ToDimension(boundingBox.Left);
                     x < ToDimension(boundingBox.Right);
                     x++)
                {
                    int i = dimension * y + x;
                    this.mask.Set(i, true);
                }
            }
        }

        public void AddMotionPoint(Point point)
        {
            // A point always sets exactly one cell, because clamping keeps both indices within
            // 0..31.
            int x = ToDimension(point.X);
            int y = ToDimension(point.Y);

            int i = dimension * y + x;
            this.mask.Set(i, true);
        }

        public bool IsMatchingRegionSelection(RegionSelection selection)
        {
            if ((selection.Size.Width != dimension)
             && (selection.Size.Height != dimension))
            {
                throw new ArgumentException("Selection size doesn't match");
            }

            var bits = new BitArray(dimension * dimension);
            int j = 0;
            foreach (var c in selection.Mask.ToCharArray())
            {
                // Each '0' character becomes a set bit. A mask string longer than 1024 characters
                // makes Set throw.
                bits.Set(j++, c == '0');
            }

            // And modifies bits in place and returns it, so this.mask is left unchanged. The
            // result is true when at least one cell is set in both.
            return bits.And(this.mask).Cast<bool>()
                                        .Any(x => x);
        }

        private int ToDimension(double normalizedValue)
        {
            // Scales a normalized value to a cell index and clamps it to 0..31. Negative values,
            // and values of 1 and above, land on the border cells.
            return Math.Max(0, Math.Min(dimension - 1, (int)(dimension * normalizedValue)));
        }
    }
}
