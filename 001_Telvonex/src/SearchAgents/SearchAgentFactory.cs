/*
 * Builds the plugins that the search framework registers: search agents, user-control filters and
 * toolbar items. Every call creates new instances.
 */
using System.Collections.Generic;
using Telvonex.OptimizerCommon;
using Telvonex.SearchAgents.Container;
using Telvonex.SearchAgents.ForensicSearch;
using Telvonex.SearchAgents.Lpv;
using Telvonex.SearchAgents.SpeedSearch;
using Telvonex.SearchAgents.Toolbar;
using Telvonex.SearchAgents.UI;
using VideoOS.Platform.Search;

namespace Telvonex.SearchAgents
{
    public class SearchAgentFactory
    {
        /// <summary>
        /// The LPV and container agents are always included. The forensic agent is added only when
        /// its feature flag is on, and the zone speed agent only when showSpeedSearch is true, in
        /// that order.
        /// </summary>
        public static IEnumerable<SearchAgentPlugin> CreateSearchAgentPlugins(bool showSpeedSearch)
        {
            var agents = new List<SearchAgentPlugin>()
            {
                new LpvSearchAgentPlugin(),
                new ContainerSearchAgentPlugin()
            };

            if (FeatureFlags.ForensicSearch)
            {
                agents.Add(new ForensicSearchAgentPlugin());
            }

            if (showSpeedSearch)
            {
                agents.Add(new ZoneSpeedSearchAgentPlugin());
            }

            return agents;
        }

        /// <summary>
        /// Adds the tag and sector filter controls, in that order.
        /// </summary>
        public static IEnumerable<SearchUserControlsPlugin> CreateSearchUserControlsPlugin()
        {
            return new List<SearchUserControlsPlugin>()
            {
                new TagUserControlPlugin(),
                new SectorFilterUserControlPlugin()
            };
        }

        /// <summary>
        /// The only toolbar plugin is the report-creating one.
        /// </summary>
        public static IEnumerable<SearchToolbarPlugin> CreateSearchToolbarPlugin()
        {
            return new List<SearchToolbarPlugin>()
            {
                new CreateReportToolbarPlugin()
            };
        }
    }
}
