/*
 * One classification guess with its likelihood; the Type element binds to ClassType.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class ClassCandidate
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor; the candidate starts as Other until
        /// a Type element overwrites it.
        /// </summary>
        public ClassCandidate() : this(ClassType.Other)
        {
        }

        public ClassCandidate(ClassType type)
        {
            ClassType = type;
        }

        [XmlElement("Type")]
        public ClassType ClassType { get; set; }

        public float Likelihood { get; set; }
    }
}
