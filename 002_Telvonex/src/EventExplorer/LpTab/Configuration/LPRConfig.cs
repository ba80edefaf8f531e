/*
 * Holds device items that XML serialization maps to an items element of item children.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace Telvonex.EventExplorer.LpTab.Configuration
{
	public class LPRConfig
	{
		public LPRConfig()
		{
			// The list starts empty rather than null.
			DeviceItems = new List<XmlDeviceItem>();
		}

		[XmlArray("items")]
		[XmlArrayItem("item")]
		public List<XmlDeviceItem> DeviceItems { get; set; }
	}
}
