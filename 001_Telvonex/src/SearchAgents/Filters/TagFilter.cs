/*
 * Selection filter whose configuration is a TagFilterConfiguration holding the same options
 * together with a watermark and a drop-down setting.
 */
using System.Collections.Generic;
using VideoOS.Platform.Search.FilterConfigurations;

namespace Telvonex.SearchAgents.Filters
{
    public class TagFilter : SelectionFilter
    {
        public TagFilter(List<FilterOption> options) : base(options)
        {
        }

        public string Watermark { get; set; }

        public bool DropDownButtonEnabled { get; set; }

        /// <summary>
        /// A new configuration is built on every call from the current property values, so
        /// Watermark or DropDownButtonEnabled set after construction take effect.
        /// </summary>
        public override FilterConfigurationBase GetFilterConfiguration()
        {
            return new TagFilterConfiguration(Options)
            {
                Watermark = Watermark,
                DropDownButtonEnabled = DropDownButtonEnabled
            };
        }
    }
}
