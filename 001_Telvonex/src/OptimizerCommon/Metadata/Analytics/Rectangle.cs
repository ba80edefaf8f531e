/*
 * Axis-aligned box given by its four edge coordinates, stored as XML attributes, with width and
 * height derived from them.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class Rectangle
    {
        public Rectangle()
        {
        }

        [XmlAttribute(AttributeName = "left")]
        public double Left { get; set; }

        [XmlAttribute(AttributeName = "top")]
        public double Top { get; set; }

        [XmlAttribute(AttributeName = "right")]
        public double Right { get; set; }

        [XmlAttribute(AttributeName = "bottom")]
        public double Bottom { get; set; }

        /// <summary>
        /// Absolute distance between the horizontal edges, so swapped edges still give a positive
        /// size: Left 0.7 and Right 0.2 give 0.5, and equal edges give 0. XmlIgnore keeps it out of
        /// the XML.
        /// </summary>
        [XmlIgnore]
        internal double Width 
        {
            get
            {
                if (Right > Left)
                {
                    return Right - Left;
                }

                return Left - Right;
            }
        }

        [XmlIgnore]
        internal double Height
        {
            get
            {
                if (Bottom > Top)
                {
                    return Bottom - Top;
                }

                return Top - Bottom;
            }
        }
    }
}
