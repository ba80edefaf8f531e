/*
 * Registers the plug-in with the host. Init reads the user's flags through SearchOptionsStore and
 * fills the plug-in lists, which the host then reads through the overrides. The flag properties
 * read the options, which are loaded on first use, and each set saves the whole options object.
 * The search agents depend on the speed-search flag and the explorer workspace on the LPR flag.
 * The dashboard plug-ins are added regardless of the flags, and the dashboard repository is seeded
 * with the stored shared-dashboard choice and writes each change back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Telvonex.EventExplorer.Client;
using Telvonex.EventExplorer.Dashboard;
using Telvonex.EventExplorer.Dashboard.Services;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Persistence;
using Telvonex.SearchAgents;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Search;

namespace Telvonex.EventExplorer
{
    /// <summary>
    /// The plug-in's start: the host creates it, calls Init and takes the plug-ins it lists. The
    /// user's flags are kept as LPRConfigUserSpecific in the options configuration under
    /// MyTelvonexEventExplorerId, per user; a changed flag takes effect at the next start.
    /// </summary>
    [Localizable(false)]
    public class TelvonexEventExplorerDefinition : PluginDefinition
    {
        /// <summary>
        /// Returned by Id, so the host knows the plug-in by this value.
        /// </summary>
        public static readonly Guid TelvonexEventExplorerPluginId = new Guid("b90cdf22-d683-4c4f-bd93-dd0af8bdc6b0");
        /// <summary>
        /// Taken from Definitions, so both names give the same id.
        /// </summary>
        public static readonly Guid TelvonexEventExplorerWorkSpacePluginId = Definitions.TelvonexEventExplorerWorkSpacePluginId;
        public static readonly Guid TelvonexEventExplorerWorkSpaceViewItemPluginId = new Guid("1a377d14-4477-415f-a120-729e1799cb76");
        public static readonly Guid TelvonexEventExplorerOptionsDialog = new Guid("15bbdbe8-5f84-42f3-a1f4-2fef6308ce24");
        /// <summary>
        /// The key under which SearchOptionsStore keeps the user's options.
        /// </summary>
        public static readonly Guid MyTelvonexEventExplorerId = new Guid("795c311e-549a-4616-bfc0-a1488b42a1d9");
        public static readonly Guid DashboardWorkSpacePluginId = new Guid("5676efd4-d8d4-408a-b2fe-b945ff70558a");
        public static readonly Guid DashboardWorkSpaceToolbarPluginId = new Guid("ab6dcfe5-2ba2-47cf-8326-76d0cc0405f0");
        public static readonly Guid DashboardViewItemPluginId = new Guid("fc48d3b1-5e09-4701-85f7-8816f49df7cb");
        public static readonly Guid LpTabWorkSpacePluginId = new Guid("76dab48b-566f-4c85-9bb5-91e1a18b3734");
        public static readonly Guid LpTabViewItemPluginId = new Guid("c32beb65-3be9-43da-a033-1112b786bf02");
        public static readonly Guid LpTabGlobalConfigurationId = new Guid("fa4a5512-f5c6-4916-9803-4bc3a29aeacd");

        /// <summary>
        /// These lists are non-null from the start, so the overrides return empty lists if they are
        /// read before Init. Init replaces the two search lists and appends to the others.
        /// </summary>
        private List<SearchAgentPlugin> searchAgentPlugins = new List<SearchAgentPlugin>();
        private List<SearchToolbarPlugin> searchToolbarPlugins = new List<SearchToolbarPlugin>();
        private List<WorkSpacePlugin> workSpacePlugins = new List<WorkSpacePlugin>();
        private List<ViewItemPlugin> viewItemPlugins = new List<ViewItemPlugin>();
        private List<OptionsDialogPlugin> optionsDialogPlugins = new List<OptionsDialogPlugin>();
        private List<WorkSpaceToolbarPlugin> workSpaceToolbarPlugins = new List<WorkSpaceToolbarPlugin>();

        /// <summary>
        /// A per-user store (userPrivate is true). Its Options is read from the host on first
        /// access and is a new LPRConfigUserSpecific when nothing is stored.
        /// </summary>
        internal static MilestoneUserOptionsStore<LPRConfigUserSpecific> SearchOptionsStore { get; } =
            new MilestoneUserOptionsStore<LPRConfigUserSpecific>(MyTelvonexEventExplorerId, true);

        public static bool GlobaEnableLprPlugin
        {
            get => SearchOptionsStore.Options.EnableLprPlugin;
            // Each set writes all the options back to the host configuration, not just this flag.
            set { SearchOptionsStore.Options.EnableLprPlugin = value; SearchOptionsStore.Save(); }
        }

        public static bool GlobaShowWellcomeScreen
        {
            get => SearchOptionsStore.Options.ShowWellcomeScreen;
            set { SearchOptionsStore.Options.ShowWellcomeScreen = value; SearchOptionsStore.Save(); }
        }

        public static bool GlobalShowSpeedSearch
        {
            get => SearchOptionsStore.Options.ShowSpeedSearch;
            set { SearchOptionsStore.Options.ShowSpeedSearch = value; SearchOptionsStore.Save(); }
        }

        public static bool GlobalIncludePluginsInExports
        {
            get => SearchOptionsStore.Options.IncludePluginsInExports;
            set { SearchOptionsStore.Options.IncludePluginsInExports = value; SearchOptionsStore.Save(); }
        }

        public override Guid Id => TelvonexEventExplorerPluginId;

        public override string Name => "TELVONEX Event Explorer";

        public override void Init()
        {
            // The speed-search flag is handed to the factory here, so the agents reflect its value
            // at the time Init runs.
            searchAgentPlugins = SearchAgentFactory.CreateSearchAgentPlugins(GlobalShowSpeedSearch).ToList();
            searchToolbarPlugins = SearchAgentFactory.CreateSearchToolbarPlugin().ToList();
            // Without the LPR flag the explorer workspace is left out, but its view item below is
            // still registered.
            if (GlobaEnableLprPlugin)
            {
                workSpacePlugins.Add(new ExplorerWorkSpacePlugin());
            }
            viewItemPlugins.Add(new ExplorerWorkSpaceViewItemPlugin());
            optionsDialogPlugins.Add(new TelvonexOptionsDialogPlugin());

            // The dashboard: its workspace, the insights button of the Live and Playback
            // workspaces, and its view item. The shared dashboards shown are the user's choice.
            DashboardRepository.Init(SearchOptionsStore.Options.SharedDashboardsVisible);
            // The handler stores a new List made by ToList from the repository's visible
            // dashboards and then saves, so each visibility change is persisted for the user.
            DashboardRepository.Instance.VisibilityChanged += (s, e) =>
            {
                SearchOptionsStore.Options.SharedDashboardsVisible = DashboardRepository.Instance.SharedDashboardsVisible.ToList();
                SearchOptionsStore.Save();
            };
            // The dashboard workspace, toolbar button and view item are added whatever the flags
            // say.
            workSpacePlugins.Add(new DashboardWorkSpacePlugin());
            workSpaceToolbarPlugins.Add(new DashboardWorkSpaceToolbarPlugin());
            viewItemPlugins.Add(new DashboardViewItemPlugin());
        }

        /// <summary>
        /// Each override returns the field itself, so the host sees the lists as Init left them.
        /// </summary>
        public override List<WorkSpacePlugin> WorkSpacePlugins => workSpacePlugins;

        public override List<ViewItemPlugin> ViewItemPlugins => viewItemPlugins;

        public override List<OptionsDialogPlugin> OptionsDialogPlugins => optionsDialogPlugins;

        public override List<WorkSpaceToolbarPlugin> WorkSpaceToolbarPlugins => workSpaceToolbarPlugins;

        public override List<SearchAgentPlugin> SearchAgentPlugins => searchAgentPlugins;

        /// <summary>
        /// The filter-edit controls are WPF: they are made when the host asks for them.
        /// </summary>
        public override List<SearchUserControlsPlugin> SearchUserControlsPlugins => SearchAgentFactory.CreateSearchUserControlsPlugin().ToList();

        public override List<SearchToolbarPlugin> SearchToolbarPlugins => searchToolbarPlugins;
    }
}
