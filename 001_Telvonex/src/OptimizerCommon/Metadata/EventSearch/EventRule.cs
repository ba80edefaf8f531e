/*
 * Decides whether a parsed simple event belongs to one named rule by checking its topic and two
 * sets of conditions against the event's source and data item lists.
 */
using System.Collections.Generic;
using System.Linq;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    [System.ComponentModel.Localizable(false)]
    internal class EventRule
    {
        private string name;
        private string eventTopic;

        public EventRule(string name, string eventTopic, IEnumerable<ICondition> sourceConditions, IEnumerable<ICondition> dataConditions)
        {
            this.name = name;
            this.eventTopic = eventTopic;
            SourceConditions = sourceConditions;
            DataConditions = dataConditions;
        }

        internal IEnumerable<ICondition> SourceConditions { get; private set; }
        internal IEnumerable<ICondition> DataConditions { get; private set; }

        public bool Match(SimpleEvent simpleEvent)
        {
            // Every test must pass: the property operation must not be "Initialized", the topic
            // must equal the rule's topic exactly, and each condition in both sets must match some
            // item. A null set skips its check, and an empty set also passes because All is true
            // when there are no elements.
            if (simpleEvent.PropertyOperation != "Initialized" && simpleEvent.Topic == eventTopic
                && (SourceConditions == null ||
                    SourceConditions.All(s => s.MatchAny(simpleEvent.Source)))
                && (DataConditions == null ||
                    DataConditions.All(d => d.MatchAny(simpleEvent.Data))))
            {
                return true;
            }

            return false;
        }

        public override string ToString() => name;
    }
}
