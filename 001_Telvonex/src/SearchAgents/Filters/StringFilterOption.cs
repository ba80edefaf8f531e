using System;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// A search filter option to use as selection for string based search filters.
    /// </summary>
    public class StringFilterOption : FilterOption
    {
        /// <summary>
        /// Value is what the query uses for every acap. Description is only shown to the user.
        /// </summary>
        public StringFilterOption(Guid id, string description, string value) : base(id, description)
        {
            Value = value;
        }

        /// <summary>
        /// The display name that is used in search parameter.
        /// </summary>
        public string Value { get; private set; }
    }
}
