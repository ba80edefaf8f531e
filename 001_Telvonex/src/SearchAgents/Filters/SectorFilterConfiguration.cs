using System.ComponentModel;
using VideoOS.Platform.Search.FilterConfigurations;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// A configuration for sector filters. Configures minimum, maximum and step-size parameters.
    /// </summary>
    public class SectorFilterConfiguration : FilterConfigurationBase
    {
        /// <summary>
        /// The check reads the runtime type, so the property is only set when the loaded SDK has
        /// it.
        /// </summary>
        [Localizable(false)] private readonly string displayModeProperty = "DisplayMode";

        /// <summary>
        /// Creates new SectorFilterConfiguration with default EditControlDisplayMode Win7UI.
        /// </summary>
        public SectorFilterConfiguration()
        {
            // Because DisplayMode property may not be supported in the current version of VMS SDK,
            // we want to check if the property is available first. The connection to VMS is anyway optional
            // soSDK might not be required.
            if (GetType().GetProperty(displayModeProperty) != null)
            {
                SetDisplayMode();
            }
        }

        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public double StepSize { get; set; }

        /// <summary>
        /// Kept as a separate method so DisplayMode is touched only after the reflection check has
        /// passed.
        /// </summary>
        private void SetDisplayMode()
        {
            DisplayMode = EditControlDisplayMode.Win7UI;
        }
    }
}
