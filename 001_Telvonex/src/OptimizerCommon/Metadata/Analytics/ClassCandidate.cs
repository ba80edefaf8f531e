/*
 * Holds one class guess for an object, with its type and a likelihood.
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata.Analytics
{
    public class ClassCandidate
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor; ClassType stays Other unless a Type
        /// element gives another value.
        /// </summary>
        public ClassCandidate() : this(ClassType.Other)
        {
        }

        public ClassCandidate(ClassType type)
        {
            this.ClassType = type;
        }

        [XmlElement("Type")]
        public ClassType ClassType { get; set; }

        public float Likelihood { get; set; }
    }
}
