/*
 * Holds the SimpleItem elements that sit directly inside a Source, Key or Data element, with no
 * wrapper element.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Metadata
{
    [Localizable(false)]
    public class SimpleItemList
    {
        [XmlElement("SimpleItem", typeof(SimpleItem))]
        public List<SimpleItem> Items
        {
            get;
            set;
        }
    }
}
