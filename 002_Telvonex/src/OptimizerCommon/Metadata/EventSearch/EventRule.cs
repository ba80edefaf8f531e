using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Telvonex.OptimizerCommon.Util.Data;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    [Localizable(false)]
    internal class EventRule
    {
        /// <summary>
        /// Null condition lists mean "no constraint" in Match, unlike an empty list which also
        /// matches everything via All. Null devicesToSearch means events of every device.
        /// </summary>
        public EventRule(string name, string eventTopic,
            IEnumerable<ICondition> sourceConditions = null, IEnumerable<ICondition> dataConditions = null,
            IEnumerable<DeviceId> devicesToSearch = null)
        {
            Name = name;
            EventTopic = eventTopic;
            SourceConditions = sourceConditions;
            DataConditions = dataConditions;
            DevicesToSearch = devicesToSearch;
        }

        public string Name { get; private set; }
        public string EventTopic { get; private set; }
        internal IEnumerable<ICondition> SourceConditions { get; private set; }
        internal IEnumerable<ICondition> DataConditions { get; private set; }
        internal IEnumerable<DeviceId> DevicesToSearch { get; private set; }

        /// <summary>
        /// The caller's own object, handed back with each match of this rule.
        /// </summary>
        public object UserData { get; set; }

        /// <summary>
        /// Returns whether the simple event matches this rule or not.
        /// </summary>
        /// <param name="simpleEvent"></param>
        /// <returns>True for a match</returns>
        public bool Match(SimpleEvent simpleEvent)
        {
            // Events with PropertyOperation "Initialized" never match; the topic must equal
            // EventTopic exactly, and every condition must match at least one item.
            if (simpleEvent.PropertyOperation != "Initialized" &&
                simpleEvent.Topic == EventTopic &&
                (SourceConditions == null || SourceConditions.All(s => s.MatchAny(simpleEvent.Source))) &&
                (DataConditions == null || DataConditions.All(d => d.MatchAny(simpleEvent.Data))))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Whether the event of the source device matches this rule: the event as Match has it,
        /// from a device among DevicesToSearch when the rule names any.
        /// </summary>
        public bool Match(SimpleEvent simpleEvent, VideoOS.Platform.Item source)
        {
            return Match(simpleEvent) && (DevicesToSearch == null || DevicesToSearch.Contains(new DeviceId(source)));
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
