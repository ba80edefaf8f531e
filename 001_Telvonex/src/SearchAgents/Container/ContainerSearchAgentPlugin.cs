/*
 * Plugs the container search into the platform's search. The platform calls Init to build the
 * filter category from the container filter list. It then calls CreateSearchDefinition once per
 * search scope. Failures in either step are tracked instead of being thrown.
 */
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.SearchAgents.Properties;
using System;
using System.ComponentModel;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterCategories;
using ComponentId = System.Guid;

namespace Telvonex.SearchAgents.Container
{
    /// <summary>
    /// Registers the container search agent with the platform's search.
    /// </summary>
    public class ContainerSearchAgentPlugin : SearchAgentPlugin {

        /// <summary>
        /// Stays null until Init succeeds, so SearchFilterCategory gives null if Init failed.
        /// </summary>
        SearchFilterCategory searchFilterCategory;

        public override ComponentId Id {
            // The Id must stay fixed: the report toolbar lists it as a supported agent.
            get => new ComponentId("2AF0FC81-1BA2-4F1F-956F-0DCA8DB49720");
            // An empty setter keeps the base class from changing the fixed Id; Name and
            // SearchFilterCategory work the same way.
            protected set { }
        }

        [Localizable(false)]
        public override string Name {
            get => "TelvonexContainerSearchAgentPlugin";
            protected set { }
        }

        public override SearchFilterCategory SearchFilterCategory {
            get { return searchFilterCategory; }
            protected set { }
        }

        public override SearchDefinition CreateSearchDefinition(SearchScope searchScope) {
            try {
                return new ContainerSearchDefinition(searchScope);
            }
            catch (Exception ex) {
                Tracker.Instance.TrackException(ex);
                // A definition that fails to construct gives null to the platform after it is
                // tracked.
                return null;
            }
        }

        public override void Init() {
            try
            {
                // The category takes a fresh filter list, converted to an array.
                searchFilterCategory = new OtherSearchFilterCategory(
                    Resources.ContainerAgentDisplayName, Resources.Container, ContainerSearchFilterList.GetList().ToArray());
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
