/*
 * Holds one colour as three coordinates plus a colour-space name, and can pack RGB values into one
 * integer.
 */
using System;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class Color
    {
        [XmlAttribute(AttributeName = "X")]
        public double X { get; set; }

        [XmlAttribute(AttributeName = "Y")]
        public double Y { get; set; }

        [XmlAttribute(AttributeName = "Z")]
        public double Z { get; set; }

        [XmlAttribute(AttributeName = "Colorspace")]
        public string Colorspace
        {
            get;
            set;
        }

        /// <summary>
        /// A null or empty Colorspace counts as RGB; any other name throws. Each coordinate is
        /// truncated to int and shifted into place, so X=255, Y=128, Z=0 gives 0xFF8000, which is
        /// 16744448.
        /// </summary>
        public int ToRgbHexValue()
        {
            if (!string.IsNullOrEmpty(this.Colorspace) &&
                this.Colorspace != "RGB")
            {
                throw new NotImplementedException($"Colorspace \"{this.Colorspace}\" not supported");
            }

            var r = (int)X;
            var g = (int)Y;
            var b = (int)Z;
            var rgbHex = (r << 16 | g << 8 | b);
            return rgbHex;
        }
    }
}
