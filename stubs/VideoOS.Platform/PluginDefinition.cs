// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Collections.Generic;
using VideoOS.Platform.Client;
using VideoOS.Platform.Search;

namespace VideoOS.Platform
{
    /// <summary>
    /// A plug-in's start: the host creates it, calls Init, and takes the plug-ins it lists.
    /// </summary>
    public abstract class PluginDefinition
    {
        public abstract Guid Id { get; }

        public abstract string Name { get; }

        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }

        public virtual List<WorkSpacePlugin> WorkSpacePlugins => new List<WorkSpacePlugin>();

        public virtual List<ViewItemPlugin> ViewItemPlugins => new List<ViewItemPlugin>();

        public virtual List<WorkSpaceToolbarPlugin> WorkSpaceToolbarPlugins => new List<WorkSpaceToolbarPlugin>();

        public virtual List<OptionsDialogPlugin> OptionsDialogPlugins => new List<OptionsDialogPlugin>();

        public virtual List<SearchAgentPlugin> SearchAgentPlugins => new List<SearchAgentPlugin>();

        public virtual List<SearchUserControlsPlugin> SearchUserControlsPlugins => new List<SearchUserControlsPlugin>();

        public virtual List<SearchToolbarPlugin> SearchToolbarPlugins => new List<SearchToolbarPlugin>();
    }
}
