/*
 * Narrows a metadata search to three camera application event topics by rebuilding the inherited
 * rule list from one text filter whenever that filter is set, so each rule then requires the
 * filter text, in any case, somewhere in one data item.
 */
using Telvonex.OptimizerCommon.Metadata;
using System.Collections.Generic;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Client
{
    internal class LpvMetadataSearcher : MetadataSearcher
    {
        public LpvMetadataSearcher()
        {
            // Going through the property rather than the field builds EventRules at construction,
            // so HandleMetadata does not find the rule list null on a fresh instance.
            TextFilter = string.Empty;
        }

        private string textFilter;
        public string TextFilter
        {
            get
            {
                return textFilter;
            }

            set
            {
                // Any rule list assigned to EventRules earlier is replaced here. The ALPRv2 topic
                // is checked on its "plate" item and the other two topics on "text"; source
                // conditions are null, so events from any source pass that part.
                textFilter = value;

                // Since Rules are used to harvest metadata and each event surfaced are uniquely identified by their topic
                // the event catchment can be manipulated by editing these rules.

                // Shortname, EventTopic, SourceConditions, DataConditions
                EventRules = new List<EventRule>
                {
                    new EventRule("LPR", "tnsaxis:CameraApplicationPlatform/ALPV.AllPlates",
                        null,
                        new List<Condition>
                        {
                            new Condition("text", textFilter, true, true)
                        }),
                    new EventRule("LPR", "tnsaxis:CameraApplicationPlatform/LPR",
                        null,
                        new List<Condition>
                        {
                            new Condition("text", textFilter, true, true)
                        }),
                    new EventRule("LPR", "tnsaxis:CameraApplicationPlatform/Analysis/ALPRv2",
                        null,
                        new List<Condition>
                        {
                            new Condition("plate", textFilter, true, true)
                        }),
                };
            }
        }
    }
}
