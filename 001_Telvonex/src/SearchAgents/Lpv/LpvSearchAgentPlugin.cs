/*
 * Registers the vehicle search agent with the platform's search framework: a fixed id and name, a
 * filter category built in Init, and a factory that creates an LpvAgentSearchDefinition per search
 * scope. Init sets up tracking first and then builds the category, offering the custom filters
 * only when the LpvSearch feature flag is on; a failure in either step is logged or tracked
 * without stopping the other. Creating a definition returns null if its constructor throws.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Properties;
using System;
using System.ComponentModel;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterCategories;
using ComponentId = System.Guid;

namespace Telvonex.SearchAgents.Lpv
{
    public class LpvSearchAgentPlugin : SearchAgentPlugin {

        /// <summary>
        /// Null until Init runs, and stays null if building the category throws.
        /// </summary>
        SearchFilterCategory searchFilterCategory;

        public override ComponentId Id {
            get => new ComponentId("99ACDCF6-547B-48B7-9E55-EB8E0736A4AD");
            // The setters discard assignments, so Id, Name and SearchFilterCategory always return
            // the values fixed here.
            protected set { }
        }

        [Localizable(false)]
        public override string Name {
            get => "TelvonexSearchAgentPlugin";
            protected set { }
        }

        public override SearchFilterCategory SearchFilterCategory { 
            get { return searchFilterCategory; } 
            protected set { } 
        }

        public override SearchDefinition CreateSearchDefinition(SearchScope searchScope) {
            try {
                return new LpvAgentSearchDefinition(searchScope);
            }
            catch (Exception ex) {
                Tracker.Instance.TrackException(ex);
                // Returns null rather than letting a constructor failure propagate to the caller.
                return null;
            }
        }

        public override void Init() {
            try {
                Tracker.Init("LPV");
            }
            catch (Exception ex) {
                Log.Error("Failed to init application tracking", ex);
            }

            try
            {
                // With the flag off, the category is built with null in place of the custom
                // filters.
                var customSearchFilters = OptimizerCommon.FeatureFlags.LpvSearch
                    ? CustomLpvSearchFilterList.GetList().ToArray()
                    : null;

                searchFilterCategory = new OtherSearchFilterCategory(
                    Resources.LpvAgentDisplayName, Resources.Optimizer, customSearchFilters);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
