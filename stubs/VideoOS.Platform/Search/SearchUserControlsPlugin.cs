// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Collections.Generic;
using VideoOS.Platform.Search.FilterConfigurations;

namespace VideoOS.Platform.Search
{
    /// <summary>
    /// Offers edit controls for the filter configuration types it lists.
    /// </summary>
    public abstract class SearchUserControlsPlugin
    {
        public virtual Guid Id { get; protected set; }

        public virtual string Name { get; protected set; }

        public virtual IEnumerable<Guid> SearchResultUserControlTypes { get; protected set; }

        public virtual IEnumerable<Type> SearchFilterConfigurationTypes { get; protected set; }

        /// <summary>
        /// The host has no edit control of its own for a configuration: null.
        /// </summary>
        public virtual SearchFilterEditControl CreateSearchFilterEditControl(FilterConfigurationBase filterConfiguration)
        {
            return null;
        }
    }
}
