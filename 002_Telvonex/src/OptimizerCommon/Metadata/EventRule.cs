/*
 * Decides whether a deserialized event belongs to a named rule: the event's topic must equal the
 * rule's topic exactly, and every source and data condition must hold against the event's Source
 * and Data item lists.
 */
using System.Collections.Generic;
using System.Linq;

namespace Telvonex.OptimizerCommon.Metadata
{
    internal class EventRule
    {
        private readonly string name;
        private readonly string eventTopic;

        public EventRule(string name, string eventTopic, IEnumerable<Condition> sourceConditions, IEnumerable<Condition> dataConditions)
        {
            this.name = name;
            this.eventTopic = eventTopic;
            SourceConditions = sourceConditions;
            DataConditions = dataConditions;
        }

        internal IEnumerable<Condition> SourceConditions { get; private set; }
        internal IEnumerable<Condition> DataConditions { get; private set; }


        public bool Match(SimpleEvent simpleEvent)
        {
            // Events whose PropertyOperation is "Initialized" never match. A null condition list
            // skips that check. Conditions within one list are combined with AND, while each
            // Condition ORs its own values.
            if (simpleEvent.PropertyOperation != "Initialized" &&
                simpleEvent.Topic == eventTopic &&
                (SourceConditions == null || SourceConditions.All(s => s.MatchAny(simpleEvent.Source))) &&
                (DataConditions == null || DataConditions.All(d => d.MatchAny(simpleEvent.Data))))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The rule's short name, as passed to the constructor, is its text form; several rules can
        /// share one name.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }
}
