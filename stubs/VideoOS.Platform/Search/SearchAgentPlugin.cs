// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using VideoOS.Platform.Search.FilterCategories;

namespace VideoOS.Platform.Search
{
    /// <summary>
    /// A kind of search. The host calls Init, offers the filters of SearchFilterCategory, and per
    /// search makes a definition with CreateSearchDefinition.
    /// </summary>
    public abstract class SearchAgentPlugin
    {
        public virtual Guid Id { get; protected set; }

        public virtual string Name { get; protected set; }

        public virtual SearchFilterCategory SearchFilterCategory { get; protected set; }

        public virtual void Init()
        {
        }

        public abstract SearchDefinition CreateSearchDefinition(SearchScope searchScope);
    }

    /// <summary>
    /// Where a search runs; the plug-in passes it on unread.
    /// </summary>
    public class SearchScope
    {
        internal SearchScope()
        {
        }
    }
}
