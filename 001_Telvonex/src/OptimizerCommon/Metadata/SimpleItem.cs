/*
 * Name/value pair read from XML attributes and displayed as "Name=Value".
 */
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata
{
    public class SimpleItem
    {
        [XmlAttribute("Name")]
        public string Name
        {
            get;
            set;
        }

        [XmlAttribute("Value")]
        public string Value
        {
            get;
            set;
        }

        public override string ToString()
        {
            // A Value longer than 72 characters is cut to 69 characters plus "...", so the shown
            // value is exactly 72 characters long. A null Value throws.
            return (Value.Length > maxTextDisplayLength) ? Name + "=" + Value.Substring(0, maxTextDisplayLength - 3) + "..." : Name + "=" + Value;
        }

        private readonly int maxTextDisplayLength = 72;
    }
}
