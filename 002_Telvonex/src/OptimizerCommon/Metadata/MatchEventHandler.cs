/*
 * Defines the callback signature and the payload raised when a searched event matches a rule,
 * bundling the event time, the source item, the event's data items, the matching rule and the
 * caller's cookie.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata
{
    internal delegate void MatchEventHandler(object sender, MatchEventArgs e);

    internal class MatchEventArgs : EventArgs
    {
        public MatchEventArgs(DateTime timestamp, Item metadataItem, List<SimpleItem> simpleItems, EventRule matchedRule, object cookie)
        {
            Timestamp = timestamp;
            MetadataItem = metadataItem;
            SimpleItems = simpleItems;
            MatchedRule = matchedRule;
            // Cookie is the object given to HandleMetadata, passed through SendMatch unchanged.
            Cookie = cookie;
        }

        public DateTime Timestamp { get; }
        public Item MetadataItem { get; }
        public List<SimpleItem> SimpleItems { get; }
        public EventRule MatchedRule { get; }
        public object Cookie { get; }
    }
}
