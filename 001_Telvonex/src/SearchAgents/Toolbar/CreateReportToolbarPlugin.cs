using System;
using System.Collections.Generic;
using System.ComponentModel;

using Telvonex.OptimizerCommon.Tracking;

using VideoOS.Platform.Search;

namespace Telvonex.SearchAgents.Toolbar
{
    using VideoOS.Platform.Client;

    using Telvonex.SearchAgents.Container;
    using Telvonex.SearchAgents.ForensicSearch;
    using Telvonex.SearchAgents.Lpv;

    /// <summary>
    /// Search toolbar plugin exposing functionality that can be invoked on the supported search agents
    /// </summary>
    public class CreateReportToolbarPlugin : SearchToolbarPlugin
    {
        public override Guid Id { get; protected set; } = new Guid("C7D72C80-B4F2-4C8B-B0F9-8561DA135208");

        /// <summary>
        /// The name of the plugin
        /// </summary>
        [Localizable(false)]
        public override string Name { get; protected set; } = nameof(CreateReportToolbarPlugin);

        /// <summary>
        /// Init is called on plugin initialization
        /// </summary>
        public override void Init()
        {
            try
            {
                // Throwaway plugin instances are created only to read their Ids. If any
                // constructor throws, the exception is tracked and neither the supported list nor
                // the overflow mode is set.
                this.SupportedSearchAgentPluginIds = new List<Guid>
                {
                    new LpvSearchAgentPlugin().Id,
                    new ContainerSearchAgentPlugin().Id,
                    new ForensicSearchAgentPlugin().Id
                };
                // Places this action in the toolbar's overflow menu.
                this.ToolbarPluginOverflowMode = ToolbarPluginOverflowMode.OverflowMenuToolbarPlugin;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Generates the search toolbar plugin instance
        /// </summary>
        public override SearchToolbarPluginInstance GenerateSearchToolbarPluginInstance()
        {
            // Failures are tracked and then rethrown, so the caller still sees the exception.
            try
            {
                return new CreateReportToolbarPluginInstance();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
                throw;
            }
        }
    }
}
