/*
 * One color value with three components and a colorspace name, all read from XML attributes.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    [Localizable(false)]
    public class Color
    {
        [XmlAttribute(AttributeName = "X")]
        public double X { get; set; }

        [XmlAttribute(AttributeName = "Y")]
        public double Y { get; set; }

        [XmlAttribute(AttributeName = "Z")]
        public double Z { get; set; }

        [XmlAttribute(AttributeName = "Colorspace")]
        public string Colorspace { get; set; }

        public int ToRgbHexValue()
        {
            // A missing or empty colorspace counts as RGB; any other name throws.
            if (!string.IsNullOrEmpty(Colorspace) && Colorspace != "RGB")
                throw new NotImplementedException("Colorspace \"" + Colorspace + "\" not supported");
            // Each component is truncated to int and packed as 0xXXYYZZ; e.g. 255, 128, 0 gives
            // 0xFF8000.
            return ((int)X << 16) | ((int)Y << 8) | (int)Z;
        }

    }
}
