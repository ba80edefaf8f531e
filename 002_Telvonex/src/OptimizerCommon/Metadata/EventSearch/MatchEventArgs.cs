/*
 * Carries one match to OnMatch subscribers: id, event time, device item, topic, data and source
 * items, the matched rule and the caller's cookie.
 */
using System;
using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    internal class MatchEventArgs : EventArgs
    {
        /// <summary>
        /// Timestamp is the event's DeviceUtcTime. Id is 0 from the base searcher and a hash of
        /// device, topic and car or plate from LpvEventSearcher. MatchedRule is null when no rules
        /// were set.
        /// </summary>
        public MatchEventArgs(long id, DateTime timestamp, VideoOS.Platform.Item metadataItem, 
                               string eventTopic, List<SimpleItem> simpleItems, 
                               EventRule matchedRule, object cookie, List<SimpleItem> sourceItems)
        {
            Id = id;
            Timestamp = timestamp;
            MetadataItem = metadataItem;
            EventTopic = eventTopic;
            SimpleItems = simpleItems;
            MatchedRule = matchedRule;
            Cookie = cookie;
            SourceItems = sourceItems;
        }

        public long Id { get; }
        public DateTime Timestamp { get; }
        public VideoOS.Platform.Item MetadataItem { get; }
        public string EventTopic { get; }
        public List<SimpleItem> SimpleItems { get; }
        public List<SimpleItem> SourceItems { get; }
        public EventRule MatchedRule { get; }
        public object Cookie { get; }
    }
}
