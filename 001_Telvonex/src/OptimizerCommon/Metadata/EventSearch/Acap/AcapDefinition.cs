/*
 * Holds an immutable pairing of an AcapType, an event topic and a list of filter definitions; the
 * copying constructor takes over the source's references, so both instances share the same filter
 * list object.
 */
using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
    public class AcapDefinition
    {
        public AcapDefinition(AcapDefinition acapDefinition)
        {
            AcapType = acapDefinition.AcapType;
            EventTopic = acapDefinition.EventTopic;
            FilterDefinitions = acapDefinition.FilterDefinitions;
        }

        public AcapDefinition(AcapType acapType, string eventTopic, List<IAcapFilterDefinition> filterDefinitions)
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
