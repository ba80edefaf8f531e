/*
 * Data-contract shapes for a tracked object's path in normalized coordinates. ObjectTrackingInfo
 * holds the area the object moved within, its travel distance and a time-keyed Sequence of
 * bounding boxes. It lazily builds a MotionMask from the center of each box. Rectangle and Point
 * carry the geometry, and Rectangle caches its center in the same lazy way.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    [DataContract, Localizable(false)]
    internal class ObjectTrackingInfo
    {
        /// <summary>
        /// Has no DataMember, so it is not serialized. It is built on the first read of MotionMask.
        /// </summary>
        private MotionMask motionMask = null;

        [JsonConstructor]
        public ObjectTrackingInfo(Rectangle habitat, double travelDistance,
                                  Sequence<Rectangle> boundingBoxSequence)
        {
            this.Habitat = habitat;
            this.TravelDistance = travelDistance;
            this.BoundingBoxSequence = boundingBoxSequence;
        }

        [DataMember(Name = "Habitat")]
        public Rectangle Habitat { get; }

        [DataMember(Name = "Distance")]
        public double TravelDistance { get; }

        [DataMember(Name = "BoundingBoxes")]
        public Sequence<Rectangle> BoundingBoxSequence { get; }

        public MotionMask MotionMask
        {
            get
            {
                // Only box centers are marked, one cell each, so the mask records the object's
                // path rather than the area its boxes covered. BoundingBoxSequence must be
                // non-null on the first read.
                if (this.motionMask == null)
                {
                    this.motionMask = new MotionMask();

                    foreach (var boundingBox in BoundingBoxSequence.GetEnumerable())
                    {
                        this.motionMask.AddMotionPoint(boundingBox.CenterOfGravity);
                    }
                }

                return this.motionMask;
            }
        }
    }

    [DataContract, Localizable(false)]
    internal class Point
    {
        [JsonConstructor]
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        [DataMember(Name = "X")]
        public double X { get; set; }

        [DataMember(Name = "Y")]
        public double Y { get; set; }

        public override string ToString()
        {
#pragma warning disable CA1305
            // Three decimals in the current culture, for example "X: 0.250, Y: 0.500", or with
            // comma decimal separators in cultures that use them.
            return string.Format("X: {0:0.000}, Y: {1:0.000}", X, Y);
#pragma warning restore CA1305
        }
    }

    /// <summary>
    /// Axis-aligned box in normalised coordinates. The constructor swaps the edges so that Left
    /// is never more than Right and Top never more than Bottom.
    /// </summary>
    [DataContract, Localizable(false)]
    internal class Rectangle
    {
        private Point centerOfGravity = null;

        /// <summary>
        /// Leaves all edges at 0 and does no reordering.
        /// </summary>
        public Rectangle() { }

        [JsonConstructor]
        /// <summary>
        /// Create a new rectangle, using normalized coordinates
        /// </summary>
        /// <param name="left">Left edge</param>
        /// <param name="top">Top edge</param>
        /// <param name="right">Right edge</param>
        /// <param name="bottom">Bottom edge</param>
        public Rectangle(double left, double top, double right, double bottom)
        {
            // For example, left 0.8 and right 0.2 give Left 0.2 and Right 0.8, so Width and Height
            // are not negative when a rectangle is built through this constructor. The public
            // setters can still break that ordering.
            if (left > right)
            {
                Left = right;
                Right = left;
            }
            else
            {
                Left = left;
                Right = right;
            }

            if (top > bottom)
            {
                Top = bottom;
                Bottom = top;
            }
            else
            {
                Top = top;
                Bottom = bottom;
            }
        }

        [DataMember(Name = "L")]
        public double Left { get; set; }

        [DataMember(Name = "T")]
        public double Top { get; set; }

        [DataMember(Name = "R")]
        public double Right { get; set; }

        [DataMember(Name = "B")]
        public double Bottom { get; set; }

        public double Width => Right - Left;

        public double Height => Bottom - Top;

        public Point CenterOfGravity
        {
            get
            {
                // The center is computed once and then cached, so setting an edge later does not
                // move it. A box spanning 0.2..0.6 horizontally and 0.1..0.3 vertically gives
                // (0.4, 0.2).
                if (centerOfGravity == null)
                {
                    centerOfGravity = new Point(
                        Left + (Width / 2), Top + (Height / 2));
                }

                return centerOfGravity;
            }
        }

        public bool IsPointInside(Point point)
        {
            // Edges count as inside, so a point exactly on the border returns true.
            if (point.X < Left || point.X > Right)
            {
                return false;
            }

            if (point.Y < Top || point.Y > Bottom)
            {
                return false;
            }

            return true;
        }

        public override string ToString()
        {
#pragma warning disable CA1305
            // Reports the size as Width and Height rather than as Right and Bottom.
            return string.Format("Left: {0:0.000}, Top: {1:0.000}, Width: {2:0.000}, Height: {3:0.000}",
                                 Left, Top, Width, Height);
#pragma warning restore CA1305
        }

        internal Rectangle Inflate(double value)
        {
            // Moves each edge out by value, so Width and Height grow by twice value. A negative
            // value shrinks the box, and once the edges cross the constructor reorders them: Left
            // 0.4 and Right 0.5 with -0.1 give 0.5 and 0.4, which are stored as 0.4 and 0.5.
            return new Rectangle(Left - value, Top - value, Right + value, Bottom + value);
        }
    }

}
