using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telvonex.EventExplorer.Client {
    /// <summary>
    /// Per-user settings, serialized to XML.
    /// </summary>
    public class LPRConfigUserSpecific {

        public LPRConfigUserSpecific () {
            // Until the user changes them: the tab is shown, with the welcome screen first.
            EnableLprPlugin = true;
            ShowWellcomeScreen = true;
        }

        [XmlAttribute("EnableLprPlugin")]
        public bool EnableLprPlugin { get; set; }

        /// <summary>
        /// The XML attribute name differs from the property name. Renaming the attribute stops
        /// existing saved values from being read.
        /// </summary>
        [XmlAttribute("FirstTime")]
        public bool ShowWellcomeScreen { get; set; }

        /// <summary>
        /// These have no attribute mapping, so they serialize as elements named after the property.
        /// </summary>
        public bool ShowSpeedSearch { get; set; }
        public bool IncludePluginsInExports
        {
            get; set;
        }

        public bool HasShownDashboardWelcomeScreen { get; set; }

        /// <summary>
        /// The shared dashboards the user chose to see.
        /// </summary>
        public List<Guid> SharedDashboardsVisible { get; set; } = new List<Guid>();
    }
}
