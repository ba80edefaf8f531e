/*
 * Parses each metadata packet as XML, turns every notification inside it into a SimpleEvent and
 * tests that event against EventRules in list order, raising OnMatch for the first rule that
 * matches. StartAsync clears the counters for packets, events, parse errors, analytics packets and
 * matches, and GetSearchInfo summarises them. EventRules must be set before packets arrive,
 * because an unset list throws. Subclasses can override HandleSimpleEvent to change how events are
 * matched and call SendMatch to report a result.
 */
using Telvonex.LoggerRegistryConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata
{
    internal class MetadataSearcher : MetadataReader
    {
        public virtual event MatchEventHandler OnMatch;
        public virtual IList<EventRule> EventRules { get; set; }
        public int MatchCount { get; private set; }


        public int PacketCount { get; private set; }
        public int EventCount { get; private set; }
        public int ErrorCount { get; private set; }
        public int AnalyticsCount { get; private set; }

        /// <summary>
        /// Counters are zeroed before the base search starts, so each run reports only its own
        /// totals and the parse warning below can fire once per run.
        /// </summary>
        public override System.Threading.Tasks.Task StartAsync(IEnumerable<Item> deviceItemList, SearchParameters searchParameters, System.Threading.CancellationToken ct = default)
        {
            MatchCount = 0;
            PacketCount = 0;
            EventCount = 0;
            ErrorCount = 0;
            AnalyticsCount = 0;

            return base.StartAsync(deviceItemList, searchParameters, ct);
        }

        /// <summary>
        /// For example: "3 matches (Packets: 10 Events: 12 Errors: 1 Analytics: 0)".
        /// </summary>
        public string GetSearchInfo()
        {
            return $"{MatchCount} matches (Packets: {PacketCount} Events: {EventCount} " +
                $"Errors: {ErrorCount} Analytics: {AnalyticsCount})";

        }

        protected override void HandleMetadata(string metadata, DateTime timestamp, Item source, object cookie)
        {
            PacketCount++;

            // This check sits outside the try block, so the exception reaches the caller instead
            // of being counted as a parse error.
            if (EventRules == null)
            {
                throw new Exception("No event rules set");
            }

            var xmlData = metadata;
            try
            {
                XNamespace ns = "http://docs.oasis-open.org/wsn/b-2";
                XNamespace ns2 = "http://www.onvif.org/ver10/schema";

                XElement doc = XElement.Load(new System.IO.StringReader(xmlData));

                // Camera apps might produce more than one pair of Topic and Value, so look for them all.
                var eventsInMetadata = from el in doc.Descendants(ns + "NotificationMessage")
                                       select el;
                foreach (var eventInMetadata in eventsInMetadata)
                {
                    // Only the first Topic and the first ONVIF Message under each notification are
                    // used.
                    var topic = eventInMetadata.Descendants(ns + "Topic").First().Value;
                    var messageElement = eventInMetadata.Descendants(ns2 + "Message").First();
                    var serializer = new XmlSerializer(typeof(SimpleEvent));
                    SimpleEvent simpleEvent = (SimpleEvent)serializer.Deserialize(messageElement.CreateReader());

                    // The topic comes from the notification rather than from the deserialized
                    // message, and EventRule.Match compares against it, so it must be set before
                    // matching.
                    simpleEvent.Topic = topic;

                    EventCount++;
                    HandleSimpleEvent(simpleEvent, source, cookie);
                }

                // Counted once per packet however many VideoAnalytics elements it holds, whether
                // or not the packet held any notification.
                if (doc.Descendants(ns2 + "VideoAnalytics").Any())
                {
                    AnalyticsCount++;
                }
            }
            catch (XmlException xe)
            {
                ErrorCount++;
                // This actually covers a lot of scenarios where there still is nothing to warry about. XML can be a bit picky.
                if (ErrorCount == 1)
                {
                    // Only the first parse error since StartAsync is logged, with at most 100
                    // characters of the packet: a 250-character packet shows its first 100
                    // characters followed by "...".
                    Log.Warn($"At least one parse error occurred: {xe.Message} (data: \"{xmlData.Substring(0, Math.Min(100, xmlData.Length))}...\")");
                }
            }

        }

        protected virtual void HandleSimpleEvent(SimpleEvent simpleEvent, Item source, object cookie)
        {
            // Rules are tried in list order and the first match wins, so each event raises at most
            // one OnMatch even when several rules would accept it.
            foreach (var rule in EventRules)
            {
                if (rule.Match(simpleEvent))
                {
                    SendMatch(simpleEvent, source, rule, cookie);
                    return;
                }
            }
        }

        protected void SendMatch(SimpleEvent simpleEvent, Item source, EventRule matchedRule, object cookie)
        {
            // MatchCount rises even when no handler is attached. The timestamp passed on is the
            // event's own, not the packet timestamp given to HandleMetadata.
            MatchCount++;
            OnMatch?.Invoke(this, new MatchEventArgs(simpleEvent.Timestamp, source, simpleEvent.Data.Items, matchedRule, cookie));
        }
    }
}
