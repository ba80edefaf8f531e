using System;
using VideoOS.Platform.Search;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// An abstract class for custom search filters. Provides basic logic and common parameters.
    /// </summary>
    public abstract class CustomSearchFilter : SearchFilter
    {
        /// <summary>
        /// The type of search filter. Mainly used for creating acap filter definitions in Event Query.
        /// </summary> 
        public SearchFilterType FilterType { get; set; }

        /// <summary>
        /// When true, the filter searches for all given values in case filter has multiple values selected.
        /// Currently only works unless redefined by custom filter implementation.
        /// </summary>
        public bool AllowMultipleValues { get; set; }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // Equality uses the Id only. Null or a non-CustomSearchFilter gives false.
            var otherId = (obj as CustomSearchFilter)?.Id;
            var currentId = base.Id;
            if (!otherId.HasValue)
            {
                return false;
            }
            else if(!otherId.HasValue)
            {
                return true;
            }
            return otherId.Value.Equals(currentId);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // The hash uses FilterType and AllowMultipleValues, so changing either while the
            // filter sits in a hashed collection moves its bucket.
            var hashCode = 1453363595;
            hashCode = hashCode * -1521134295 + FilterType.GetHashCode();
            hashCode = hashCode * -1521134295 + AllowMultipleValues.GetHashCode();
            return hashCode;
        }
    }
}
