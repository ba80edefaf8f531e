/*
 * Describes one ACAP type: the event topic its events carry and the filter definitions that apply
 * to it. LpvEventSearcher finds an event's type by comparing its topic with EventTopic.
 */
using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
    public class AcapDefinition
    {
        /// <summary>
        /// Copies the fields; the filter list reference is shared with the source, not cloned.
        /// </summary>
        public AcapDefinition(AcapDefinition acapDefinition)
        {
            AcapType = acapDefinition.AcapType;
            EventTopic = acapDefinition.EventTopic;
            FilterDefinitions = acapDefinition.FilterDefinitions;
        }

        public AcapDefinition(AcapType acapType, string eventTopic,
            List<IAcapFilterDefinition> filterDefinitions)
        {
            AcapType = acapType;
            EventTopic = eventTopic;
            FilterDefinitions = filterDefinitions;
        }

        public AcapType AcapType { get; }
        public string EventTopic { get; }
        public List<IAcapFilterDefinition> FilterDefinitions { get; }
    }
}
