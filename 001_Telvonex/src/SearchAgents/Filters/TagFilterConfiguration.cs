using System.Collections.Generic;
using System.ComponentModel;
using VideoOS.Platform.Search.FilterConfigurations;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// Configuration for filter that have watermark or dropdown capabilities.
    /// </summary>
    public class TagFilterConfiguration : FilterConfigurationBase
    {
        [Localizable(false)] private readonly string displayModeProperty = "DisplayMode";

        /// <summary>
        /// All possible items to choose from.
        /// </summary>
        public List<FilterOption> Items { get; private set; } = new List<FilterOption>();

        /// <summary>
        /// Create new configuration for options.
        /// </summary>
        /// <param name="items">Items to choose from.</param>
        public TagFilterConfiguration(List<FilterOption> items)
        {
            // Items keeps the caller's list as given.
            Items = items;
            // Because DisplayMode property may not be supported in the current version of VMS SDK,
            // we want to check if the property is available first. The connection to VMS is anyway optional
            // so SDK might not be required.
            if (GetType().GetProperty(displayModeProperty) != null)
            {
                // The property is looked up on the runtime type, so an SDK without DisplayMode
                // keeps its default mode.
                SetDisplayMode();
            }
        }

        /// <summary>
        /// Watermark shows as placeholder in search filter.
        /// </summary>
        public string Watermark { get; set; }

        /// <summary>
        /// Allow dropdown menu for choosing optios from <see cref="Items"/>.
        /// </summary>
        public bool DropDownButtonEnabled { get; set; }

        /// <summary>
        /// Kept separate so DisplayMode is referenced only once the reflection check found it.
        /// </summary>
        private void SetDisplayMode()
        {
            DisplayMode = EditControlDisplayMode.Win7UI;
        }
    }
}
