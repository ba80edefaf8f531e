using System;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// A search filter option to use as selection for search filters.
    /// </summary>
    public class FilterOption
    {
        /// <summary>
        /// The Id must be unique within a filter, since selection values store only Ids.
        /// </summary>
        public FilterOption(Guid id, string description)
        {
            Id = id;
            Description = description;
        }

        /// <summary>
        /// Identifier for the option. needs to be unique.
        /// </summary>
        public Guid Id { get; private set; }
        
        /// <summary>
        /// The display name for the option that is visible in search filter.
        /// </summary>
        public string Description { get; private set; }
    }
}
