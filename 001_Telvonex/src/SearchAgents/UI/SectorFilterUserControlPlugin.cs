/*
 * Registers the sector range slider as the edit control for SectorFilterConfiguration filters. Any
 * other configuration is passed to the base plugin.
 */
namespace Telvonex.SearchAgents.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using VideoOS.Platform.Search;
    using VideoOS.Platform.Search.FilterConfigurations;

    using Telvonex.SearchAgents.Filters;

    public class SectorFilterUserControlPlugin : SearchUserControlsPlugin
    {
        public override Guid Id { get; protected set; } = new Guid("E20B109C-32DD-4B73-9515-0915BECA7F5A");

        [Localizable(false)]
        public override string Name { get; protected set; } = nameof(SectorFilterUserControlPlugin);

        public override IEnumerable<Guid> SearchResultUserControlTypes { get; protected set; }

        public override IEnumerable<Type> SearchFilterConfigurationTypes { get; protected set; } = new[]
        {
            typeof(SectorFilterConfiguration)
        };

        /// <summary>
        /// The configuration's Minimum, Maximum and StepSize define the slider's bounds and tick
        /// grid.
        /// </summary>
        public override SearchFilterEditControl CreateSearchFilterEditControl(FilterConfigurationBase filterConfiguration)
        {
            SectorFilterConfiguration sectorFilterConfiguration = filterConfiguration as SectorFilterConfiguration;
            if (sectorFilterConfiguration != null)
            {
                return new SectorFilterRangeSliderWrapper(sectorFilterConfiguration);
            }

            return base.CreateSearchFilterEditControl(filterConfiguration);
        }
    }
}
