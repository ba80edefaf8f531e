using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using System;
using System.Collections.Generic;

namespace Telvonex.SearchAgents.Filters
{
    /// <summary>
    /// A search filter option to use as selection for search filters with <see cref="AcapDefinition"/> search capability.
    /// </summary>
    public class MultiAcapFilterOption : FilterOption
    {
        /// <summary>
        /// Every acap that this option can be queried with needs an entry in searchValues, or the
        /// string lookup throws.
        /// </summary>
        public MultiAcapFilterOption(Guid id, string description, Dictionary<AcapType, string> searchValues) : base(id, description)
        {
            Values = searchValues;
        }

        /// <summary>
        /// The display name that is used in search parameter. This one is context sensitive depending on which acap is combined to search.
        /// For example, for <see cref="SearchFilterType.Direction"/> <see cref="AcapType.AOA"/> uses in and out, while
        /// <see cref="AcapType.CrossLine"/> uses left and right.
        /// </summary>
        public Dictionary<AcapType, string> Values { get; private set; }
    }
}
