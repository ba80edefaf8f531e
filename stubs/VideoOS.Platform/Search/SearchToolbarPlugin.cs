// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using VideoOS.Platform.Client;

namespace VideoOS.Platform.Search
{
    /// <summary>
    /// A button over the results of the search agents it supports. The host calls Init and makes
    /// one instance per results list.
    /// </summary>
    public abstract class SearchToolbarPlugin
    {
        public virtual Guid Id { get; protected set; }

        public virtual string Name { get; protected set; }

        public IEnumerable<Guid> SupportedSearchAgentPluginIds { get; set; }

        public ToolbarPluginOverflowMode ToolbarPluginOverflowMode { get; set; }

        public virtual void Init()
        {
        }

        public abstract SearchToolbarPluginInstance GenerateSearchToolbarPluginInstance();
    }

    /// <summary>
    /// The button shown with Title, Tooltip and Icon; Activate gets the selected results.
    /// </summary>
    public abstract class SearchToolbarPluginInstance
    {
        public string Title { get; set; }

        public string Tooltip { get; set; }

        public Icon Icon { get; set; }

        public virtual void Init()
        {
        }

        public abstract ActivateResult Activate(IEnumerable<SearchResultData> searchResults);
    }

    public class ActivateResult
    {
        private ActivateResult()
        {
        }

        public static ActivateResult Default { get; } = new ActivateResult();
    }
}
