/*
 * Registers the tag selection control as the edit control for TagFilterConfiguration filters,
 * building it from the configuration's option list and display settings. Any other configuration
 * is passed to the base plugin.
 */
namespace Telvonex.SearchAgents.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using VideoOS.Platform.Search;
    using VideoOS.Platform.Search.FilterConfigurations;

    using Telvonex.SearchAgents.Filters;

    public class TagUserControlPlugin : SearchUserControlsPlugin
    {
        public override Guid Id { get; protected set; } = new Guid("76D4D91D-0675-4557-AEF9-76F8799C3F19");

        [Localizable(false)]
        public override string Name { get; protected set; } = nameof(TagUserControlPlugin);

        public override IEnumerable<Guid> SearchResultUserControlTypes { get; protected set; }

        public override IEnumerable<Type> SearchFilterConfigurationTypes { get; protected set; } = new[]
                                                                                                       {
                                                                                                           typeof(TagFilterConfiguration)
                                                                                                       };

        public override SearchFilterEditControl CreateSearchFilterEditControl(FilterConfigurationBase filterConfiguration)
        {
            TagFilterConfiguration tagFilterConfiguration = filterConfiguration as TagFilterConfiguration;
            if (tagFilterConfiguration != null)
            {
                // The object initializer runs after the constructor, so the configuration's
                // DropDownButtonEnabled replaces the false value set there, and Watermark sets the
                // inner control's search box text.
                return new TagControlWrapper(tagFilterConfiguration.Items)
                {
                    Watermark = tagFilterConfiguration.Watermark,
                    DropDownButtonEnabled = tagFilterConfiguration.DropDownButtonEnabled
                };
            }

            return base.CreateSearchFilterEditControl(filterConfiguration);
        }
    }
}
