/*
 * Searches device metadata playback for messages that match the LPR rules and passes their text to
 * subscribers through events, newest first. A MetaDataReader opens one playback source per device
 * item on its own thread and reads each source's last record. It then keeps taking the newest
 * pending record across all sources, raises OnNewMetadata for LPR rows and steps that source one
 * record back. ParseMetadataRow turns a record's notification XML into a MetaData by deserializing
 * each message into a SimpleEvent and testing it against the EventRule list. The walk ends at the
 * time range, the row cap, the end of every source or a stop request through the static flag; the
 * sources are then closed and OnEndOfData is raised.
 */
using Telvonex.EventExplorer.Client;
using Telvonex.EventExplorer.Devices;
using Telvonex.OptimizerCommon.Tracking;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using VideoOS.Platform;
using VideoOS.Platform.Data;

namespace Telvonex.EventExplorer.MetaData
{
    /// <summary>
    /// Holds a name/value pair to look for among an event's SimpleItems; both parts must match
    /// exactly and case-sensitively.
    /// </summary>
    internal class Condition
    {
        private string name;
        private string value;

        public Condition(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        /// <summary>
        /// Returns true at the first item whose Name and Value both equal the stored pair; a null
        /// holder or no matching item gives false.
        /// </summary>
        public bool MatchAny(SimpleItemList itemHolder)
        {
            if (itemHolder != null)
            {
                foreach (SimpleItem item in itemHolder.Items)
                {
                    if (item.Name == this.name && item.Value == this.value)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Pairs a rule name with an event topic and optional conditions; ParseMetadataRow tries each
    /// rule against every deserialized message and builds an LPR row from the first match.
    /// </summary>
    internal class EventRule
    {
        private string name;
        private string eventTopic;
        private Condition sourceCondition;
        private Condition dataCondition;

        public EventRule(string name, string eventTopic, Condition sourceCondition, Condition dataCondition)
        {
            this.name = name;
            this.eventTopic = eventTopic;
            this.sourceCondition = sourceCondition;
            this.dataCondition = dataCondition;
        }

        /// <summary>
        /// A message matches when its topic equals eventTopic exactly, its PropertyOperation is
        /// anything other than "Initialized", and either no source condition is set or some Source
        /// item satisfies it.
        /// </summary>
        public bool Match(SimpleEvent simpleEvent)
        {
            if (simpleEvent.PropertyOperation != "Initialized" && simpleEvent.Topic == this.eventTopic)
            {
                if (this.sourceCondition == null || this.sourceCondition.MatchAny(simpleEvent.Source))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Both rules in MetaDataReader are named LPR, so this text does not tell them apart.
        /// </summary>
        public override string ToString()
        {
            return this.name;
        }
    }

    /// <summary>
    /// Lpr marks a row built from a matching rule; Unknown marks a record with no matching message,
    /// or the list-full notice.
    /// </summary>
    public enum MetaDataType
    {
        Lpr,
        Unknown
    }

    /// <summary>
    /// Immutable result of parsing one playback record. It does not override equality, so
    /// MetadataFetchThread's dictionary keys it by reference and two records with equal fields stay
    /// separate entries.
    /// </summary>
    public class MetaData
    {
        public MetaData(MetaDataType type, string lpr, DateTime timestamp, int consumedTimeMS, Item metaDataItem)
        {
            this.Type = type;
            this.Lpr = lpr;
            this.Timestamp = timestamp;
            this.ConsumedTimeMS = consumedTimeMS;
            this.MetaDataItem = metaDataItem;
        }

        public MetaDataType Type { get; private set; }
        public string Lpr { get; private set; }
        public DateTime Timestamp { get; private set; }
        public int ConsumedTimeMS { get; private set; }
        public Item MetaDataItem { get; private set; }
    }

    /// <summary>
    /// Each instance runs one search, because its thread can be started only once; build a new
    /// reader for each search.
    /// </summary>
    public class MetaDataReader
    {
        /// <summary>
        /// Static, so all readers share it: a new search waits here until the previous one has
        /// closed its sources.
        /// </summary>
        private static readonly object ThisLock = new object();
        /// <summary>
        /// Shared stop flag. The constructor and Stop set it to ask any running search to end; the
        /// fetch thread clears it only after taking ThisLock, so the previous search sees the
        /// request before it is reset.
        /// </summary>
        private static bool breakLoop = false;
        /// <summary>
        /// Cap on rows sent before the list-full notice replaces further output.
        /// </summary>
        private static int maxRowsShown = 5000;
        private Thread fetchThread;
        private IList<Device> deviceList;
        private IList<Item> deviceItemList;
        private SearchTimeRange timeRange = SearchTimeRange.Day;
        private string metaDataLprFilter = string.Empty;
        /// <summary>
        /// Both rules leave sourceCondition null, so any message that is not Initialized and is on
        /// either topic matches.
        /// </summary>
        private IList<EventRule> eventRules = new List<EventRule>() {
            new EventRule("LPR", "tnsaxis:CameraApplicationPlatform/ALPV.AllPlates", null, new Condition("actibe", "1")),
            new EventRule("LPR", "tnsaxis:CameraApplicationPlatform/LPR", null, new Condition("actibe","1"))
        };
        /// <summary>
        /// Counts only LPR rows actually raised; filtered-out rows and Unknown records are not
        /// counted.
        /// </summary>
        private int rowCounter;
        /// <summary>
        /// Raised on the fetch thread with a four-element array: plate text, local time string, the
        /// device Item and consumed milliseconds.
        /// </summary>
        internal event NewMetadataEventHandler OnNewMetadata;
        /// <summary>
        /// Raised once on the fetch thread at the start of each search, before any row.
        /// </summary>
        internal event EventHandler OnClear;
        /// <summary>
        /// Raised after the search ends for any reason, outside ThisLock.
        /// </summary>
        internal event EventHandler OnEndOfData;

        /// <summary>
        /// Sets the shared stop flag at once, so a search still running in another reader starts
        /// winding down; the thread is created here but not started.
        /// </summary>
        public MetaDataReader(IList<Item> deviceItemList, IList<Device> deviceList, SearchTimeRange range, string metaDataLprFilter)
        {
            MetaDataReader.breakLoop = true;
            this.rowCounter = 0;
            this.deviceList = deviceList;
            this.deviceItemList = deviceItemList;
            this.metaDataLprFilter = metaDataLprFilter;
            this.timeRange = range;
            this.fetchThread = new Thread(new ThreadStart(this.MetadataFetchThread));
        }

        public static string ListIsFullString
        {
            get
            {
                return "List full, refine search";
            }
        }

        public void Start()
        {
            this.fetchThread.Start();
        }

        /// <summary>
        /// Requests the stop and blocks until the fetch thread has closed its sources and raised
        /// OnEndOfData. Join on a thread that was never started throws ThreadStateException, so
        /// call this only after Start.
        /// </summary>
        public void Stop()
        {
            if (this.fetchThread != null)
            {
                MetaDataReader.breakLoop = true;
                this.fetchThread.Join();
            }
        }

        /// <summary>
        /// Runs the whole search as a merge over the sources, each read backwards from its end,
        /// always emitting the newest pending record next.
        /// </summary>
        private void MetadataFetchThread()
        {
            var stopwatch = Tracker.Instance.StartMeasureOperation("LPV Search");
            lock (ThisLock)
            {
                MetaDataReader.breakLoop = false;
                // Every source created is tracked here, even when Init later fails, so that the
                // finally block closes all of them.
                List<MetadataPlaybackSource> openedSources = new List<MetadataPlaybackSource>();
                try
                {
                    this.OnClear(this, EventArgs.Empty);

                    // Holds at most one pending record per source: the one most recently read and
                    // not yet consumed.
                    Dictionary<MetaData, MetadataPlaybackSource> metaDataAndSources = new Dictionary<MetaData, MetadataPlaybackSource>();

                    foreach (Item item in this.deviceItemList)
                    {
                        if (item != null)
                        {
                            MetadataPlaybackSource source = null;
                            source = new MetadataPlaybackSource(item);
                            openedSources.Add(source);
                            // A failure while opening or reading one source is logged and leaves
                            // out only that source; the others still take part.
                            try
                            {
                                source.Init();
                                // GetEnd gives the newest record; from there, GetPrevious later
                                // walks the source back in time.
                                MetadataPlaybackData metaDataStart = source.GetEnd();
                                if (metaDataStart != null)
                                {
                                    MetaData parsedData = ParseMetadataRow(metaDataStart, item);
                                    if (parsedData != null)
                                    {
                                        metaDataAndSources.Add(parsedData, source);
                                    }
                                }
                            }
                            catch (Exception exception)
                            {
                                Tracker.Instance.TrackError("Exception at MetadataFetchThread", exception);
                            }
                        }
                    }

                    // Captured once, so every record's age is measured against the same moment.
                    DateTime startTime = DateTime.Now;

                    while (metaDataAndSources.Count != 0 && !MetaDataReader.breakLoop)
                    {
                        // Selects the pending record with the latest Timestamp; on a tie the entry
                        // found first is kept.
                        KeyValuePair<MetaData, MetadataPlaybackSource> metaDataAndSource = metaDataAndSources.First();
                        foreach (KeyValuePair<MetaData, MetadataPlaybackSource> metaData in metaDataAndSources)
                        {
                            if (metaData.Key.Timestamp > metaDataAndSource.Key.Timestamp)
                            {
                                metaDataAndSource = metaData;
                            }
                        }

                        if (metaDataAndSource.Key != null)
                        {
                            // Ages are taken in local time against startTime; a record stamped
                            // after startTime gives a negative difference and always counts as
                            // inside the range.
                            DateTime time = metaDataAndSource.Key.Timestamp.ToLocalTime();
                            double diffMinutes = startTime.Subtract(time).TotalMinutes;

                            // The chosen record is the newest one pending, so no pending record is
                            // newer, and leaving the loop ends the whole search rather than one
                            // source.
                            if (!InsideTimeRange(diffMinutes, this.timeRange))
                            {
                                break; // time for this metadata is older than search range.
                                //Edge case: source has NO metadata for current timerange, but better accuracy when source has metadata for search range
                            }
                        }

                        // rowCounter rises after each row and the test is strictly greater than,
                        // so the notice is sent when the loop returns after the 5001st row.
                        if (this.rowCounter > MetaDataReader.maxRowsShown)
                        {
                            Item item = new Item() { Name = MetaDataReader.ListIsFullString };
                            MetaData metaData = new MetaData(MetaDataType.Unknown, "111111", System.DateTime.Now, 0, item);
                            // The notice row has an empty plate, no time string, a new Item named
                            // with ListIsFullString, and 0 ms.
                            this.OnNewMetadata(this, new NewMetadataEventArgs(new object[] { string.Empty, null, metaData.MetaDataItem, metaData.ConsumedTimeMS }));
                            break;
                        }

                        // Only rule-matched records are reported; Unknown records go straight to
                        // advancing their source.
                        if (metaDataAndSource.Key.Type == MetaDataType.Lpr)
                        {
                            // The filter is an ordinal, case-sensitive substring test on the plate
                            // text: filter "12" keeps "AB123" and drops "AB213". A null filter is
                            // not equal to string.Empty, so Contains(null) throws and the outer
                            // catch ends the search.
                            if (this.metaDataLprFilter != string.Empty)
                            {
                                if (metaDataAndSource.Key.Lpr.Contains(this.metaDataLprFilter))
                                {
                                    // The format uses FFF, which drops trailing zeros, so
                                    // 14:05:09.120 prints as 14:05:09:12.
                                    this.OnNewMetadata(this, new NewMetadataEventArgs(new object[] { metaDataAndSource.Key.Lpr, metaDataAndSource.Key.Timestamp.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss:FFF", CultureInfo.InvariantCulture), metaDataAndSource.Key.MetaDataItem, metaDataAndSource.Key.ConsumedTimeMS }));
                                    this.rowCounter++;
                                }
                            }
                            else
                            {
                                this.OnNewMetadata(this, new NewMetadataEventArgs(new object[] { metaDataAndSource.Key.Lpr, metaDataAndSource.Key.Timestamp.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss:FFF", CultureInfo.InvariantCulture), metaDataAndSource.Key.MetaDataItem, metaDataAndSource.Key.ConsumedTimeMS }));
                                this.rowCounter++;
                            }
                        }

                        // Steps the chosen source one record back; once it returns nothing, the
                        // source leaves the merge when its entry is removed below.
                        MetadataPlaybackData metaDataPrevious = metaDataAndSource.Value.GetPrevious();
                        if (metaDataPrevious != null && metaDataAndSource.Value != null)
                        {
                            MetaData parsedData = ParseMetadataRow(metaDataPrevious, metaDataAndSource.Value.Item);
                            // The new key is a different MetaData instance, so adding it before
                            // the old key is removed cannot collide. A read or parse failure here
                            // reaches the outer handler and ends the whole search, unlike failures
                            // while opening.
                            metaDataAndSources.Add(parsedData, metaDataAndSource.Value);
                        }

                        metaDataAndSources.Remove(metaDataAndSource.Key);
                    }
                }
                catch (Exception exception)
                {
                    Tracker.Instance.TrackError("Exception at MetadataFetchThread", exception);
                }
                finally
                {
                    // Runs however the loop ended; each Close is guarded, so one failing source
                    // does not keep the rest open.
                    foreach (MetadataPlaybackSource openedSource in openedSources)
                    {
                        try
                        {
                            openedSource.Close();
                        }
                        catch (Exception exception)
                        {
                            Tracker.Instance.TrackError("Exception at MetadataFetchThread", exception);
                        }
                    }
                }

            }

            // Runs after ThisLock is released, so the next search can already begin; OnEndOfData
            // also fires for stopped and failed searches.
            Tracker.Instance.StopMeasureOperation(stopwatch);
            if (this.OnEndOfData != null)
            {
                this.OnEndOfData.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns an Lpr row for the first notification message that matches a rule, and otherwise
        /// an Unknown row stamped with DateTime.Now and with no Item. Lpr rows are built only while
        /// OnNewMetadata has a subscriber, so with none every record comes back Unknown.
        /// </summary>
        private MetaData ParseMetadataRow(MetadataPlaybackData metadata, Item metaDataItem)
        {
            var metaDataString = metadata.Content.GetMetadataString();
            var nsMetadapping = (XNamespace)"http://docs.oasis-open.org/wsn/b-2";
            var nsNotification = (XNamespace)"http://www.onvif.org/ver10/schema";

            var xml = XElement.Load(new StringReader(metaDataString));
            var notificationMessages = xml.Descendants(nsMetadapping + "NotificationMessage").Select(el => el).ToList();

            foreach (var item in notificationMessages)
            {
                // A missing Topic or Message element makes First throw, and the exception goes up
                // to the caller's handler.
                var simpleTopicElement = item.Descendants(nsMetadapping + "Topic").First().Value;

                var messageContentElement = item.Descendants(nsNotification + "Message").First();
                var reader2 = messageContentElement.CreateReader();

                XmlSerializer ser = new XmlSerializer(typeof(SimpleEvent));
                SimpleEvent simpleEvent = (SimpleEvent)ser.Deserialize(reader2);
                // Topic sits outside the Message element, so it is copied from the surrounding
                // notification before the rules are tried.
                simpleEvent.Topic = simpleTopicElement;

                foreach (EventRule rule in eventRules)
                {
                    if (rule.Match(simpleEvent))
                    {
                        if (this.OnNewMetadata != null)
                        {
                            string lpr = string.Empty;
                            int consumedTimeMS = 0;

                            // A later item with the same name overwrites an earlier one;
                            // consumedTime must parse as an integer in the current culture, or
                            // int.Parse throws.
                            foreach (SimpleItem simpleItem in simpleEvent.Data.Items)
                            {
                                if (simpleItem.Name.Equals("text"))
                                {
                                    lpr = simpleItem.Value;
                                }
                                else if (simpleItem.Name.Equals("consumedTime"))
                                {
                                    consumedTimeMS = int.Parse(simpleItem.Value);
                                }
                            }
                            return new MetaData(MetaDataType.Lpr, lpr, simpleEvent.Timestamp, consumedTimeMS, metaDataItem);
                        }
                    }
                }
            }
            return new MetaData(MetaDataType.Unknown, string.Empty, DateTime.Now, 0, null);
        }

        /// <summary>
        /// Compares an age in minutes with the selected range: 60 for Hour, 1440 for Day, 10080 for
        /// Week, 43200 for a 30-day Month and 525600 for a 365-day Year. An age exactly at the
        /// limit is inside; a record 25 hours old under Day gives 1500 &gt; 1440 and is outside.
        /// Any other range value always counts as inside.
        /// </summary>
        private bool InsideTimeRange(double timeDiff, SearchTimeRange range)
        {
            if(range == SearchTimeRange.Hour && timeDiff > 60)
            {
                return false;
            }

            if (range == SearchTimeRange.Day && timeDiff > 24 * 60)
            {
                return false;
            }

            if (range == SearchTimeRange.Week && timeDiff > 7 * 24 * 60)
            {
                return false;
            }

            if (range == SearchTimeRange.Month && timeDiff > 30 * 24 * 60)
            {
                return false;
            }

            if (range == SearchTimeRange.Year && timeDiff > 365 * 24 * 60)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// XML shape of one message element. Source, Key and Data each hold a list of name/value items,
    /// and UtcTime and PropertyOperation are read from attributes.
    /// </summary>
    [XmlRoot(ElementName = "Message", Namespace = "http://www.onvif.org/ver10/schema")]
    public class SimpleEvent
    {
        [XmlElement("Source")]
        public SimpleItemList Source { get; set; }
        [XmlElement("Key")]
        public SimpleItemList Key { get; set; }
        [XmlElement("Data")]
        public SimpleItemList Data { get; set; }
        /// <summary>
        /// Set by ParseMetadataRow from the notification's Topic element, since the serializer
        /// skips it.
        /// </summary>
        [XmlIgnore]
        public string Topic { get; set; }
        [XmlAttribute("UtcTime")]
        public DateTime Timestamp { get; set; }
        [XmlAttribute("PropertyOperation")]
        public string PropertyOperation { get; set; }

        /// <summary>
        /// Builds a summary: the topic with every segment ending in a colon removed, so "ns:A/B"
        /// becomes "A/B", then a newline and each Source, Key and Data item followed by "; ".
        /// </summary>
        public override string ToString()
        {
            string result = (Regex.Replace(this.Topic, @"[^/:]+:", string.Empty) + "\n");

            if (this.Source != null)
            {
                foreach (SimpleItem simpleItem in this.Source.Items)
                {
                    result += simpleItem + "; ";
                }
            }

            if (this.Key != null)
            {
                foreach (SimpleItem simpleItem in this.Key.Items)
                {
                    result += simpleItem + "; ";
                }
            }

            if (this.Data != null)
            {
                foreach (SimpleItem simpleItem in this.Data.Items)
                {
                    result += simpleItem + "; ";
                }
            }

            return result;
        }
    }

    public class SimpleItem
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Value")]
        public string Value { get; set; }

        /// <summary>
        /// A value longer than 20 characters is cut to its first 19 plus "...", so a 25-character
        /// value shows as 22 characters; a value of exactly 20 characters is kept whole.
        /// </summary>
        public override string ToString()
        {
            if (Value.Length > 20)
            {
                return this.Name + "=" + this.Value.Substring(0, 19) + "...";
            }
            else
            {
                return this.Name + "=" + this.Value;
            }
        }
    }

    /// <summary>
    /// Collects the repeated SimpleItem child elements of a Source, Key or Data element.
    /// </summary>
    public class SimpleItemList
    {
        [XmlElement("SimpleItem", typeof(SimpleItem))]
        public List<SimpleItem> Items { get; set; }
    }
}
