/*
 * A two-dimensional x and y pair, read from lower-case attributes.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class Vector
    {
        /// <summary>
        /// XmlSerializer needs the parameterless constructor; code can use the other one to set
        /// both values at once.
        /// </summary>
        public Vector()
        {
        }

        public Vector(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }

        [XmlAttribute(AttributeName = "x")]
        public double X { get; set; }

        [XmlAttribute(AttributeName = "y")]
        public double Y { get; set; }
    }
}
