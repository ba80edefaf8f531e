/*
 * Lazily produces the properties of an ACAP search result. It walks the ACAP's filter definitions,
 * finds the metadata item whose name matches each definition's key, converts the raw value and
 * labels it with the filter type's display string. Definitions without a matching item add
 * nothing.
 */
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.SearchAgents.Filters;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.Results;

namespace Telvonex.SearchAgents.Metadata
{
    /// <summary>
    /// Represents a Search Result for an Telvonex Acap event candidate.
    /// </summary>
    public class AcapSearchResultData : SearchResultData
    {
        /// <summary>
        /// These fields hold only references to the list and the definition passed to the
        /// constructor, and are read later when properties are requested.
        /// </summary>
        private List<SimpleItem> simpleItems;
        private AcapDefinition acap;

        /// <summary>
        /// Create new search result data.
        /// </summary>
        /// <param name="id">Object search result Id.</param>
        /// <param name="simpleItems">Simple items to populate result properties.</param>
        /// <param name="acap">Acap Definition that was used in search.</param>
        public AcapSearchResultData(System.Guid id, List<SimpleItem> simpleItems, AcapDefinition acap) : base(id)
        {
            this.simpleItems = simpleItems;
            this.acap = acap;
        }

        /// <inheritdoc/>
        protected override Task<ICollection<ResultProperty>> GetPropertiesAsync(CancellationToken token)
        {
            var properties = new Collection<ResultProperty>();
            // A null ACAP or null definition list leaves the result with no properties. OfType
            // skips any definition that is not an ExtendedAcapFilterDefinition.
            var filters = acap?.FilterDefinitions?.OfType<ExtendedAcapFilterDefinition>();
            if (filters != null)
            {
                foreach (var filter in filters)
                {
                    // Names are compared by exact, case-sensitive string equality, and only the
                    // first matching item is used.
                    var simpleItem = simpleItems.FirstOrDefault(i => i.Name.Equals(filter.MetadataKey));
                    if(simpleItem != null)
                    {
                        string unit = null;
                        // A unit is taken only from a UnitConverter. AsDisplayString uses it for
                        // the ZoneMaxSpeed label.
                        if(filter.Converter is UnitConverter unitConverter)
                        {
                            unit = unitConverter.DisplayUnit;
                        }

                        var propertyKey = filter.FilterType.AsDisplayString(unit);
                        var propertyValue = filter.GetValue(simpleItem.Value);
                        properties.Add(new ResultProperty(propertyKey, propertyValue));
                    }
                }
            }

            // The work is synchronous, so the task is already completed when it is returned.
            return Task.FromResult((ICollection<ResultProperty>)properties);
        }
    }
}
