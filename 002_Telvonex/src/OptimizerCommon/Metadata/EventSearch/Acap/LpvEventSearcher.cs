/*
 * Extends event search to license plate events from several ACAP types, sending one match per car
 * rather than one per event. Events whose topic matches no AcapDefinition are dropped; the rest
 * are sent at once or, in a recorded search, held per device in a look-ahead queue. StartAsync
 * gives each device an empty queue and best-guess table before the base search runs and drains
 * every queue after it, so HandleSimpleEvent only works while StartAsync runs. For a car id, the
 * best guess is sent when that car's last queued event leaves the queue; queued events without an
 * id are deduplicated by their text item.
 */
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Metadata.Source;
using Telvonex.OptimizerCommon.Tracking;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
    internal class LpvEventSearcher : EventSearcher
    {
        /// <summary>
        /// Number of events held per device before the oldest is released; events of the same car
        /// within this window are merged.
        /// </summary>
        public const int LookAheadBufferCount = 50;

        private readonly bool isLive;
        private List<AcapDefinition> acapList;
        /// <summary>
        /// Per device and car id, the queued event chosen to stand for that car; its DeviceUtcTime
        /// is kept at the earliest time seen for the car.
        /// </summary>
        private Dictionary<FQID, Dictionary<int, EventQueueItem>> bestGuesses =
            new Dictionary<FQID, Dictionary<int, EventQueueItem>>();
        /// <summary>
        /// Per-device FIFO of events waiting for later events of the same car or plate.
        /// </summary>
        private Dictionary<FQID, Queue<EventQueueItem>> eventQueue =
            new Dictionary<FQID, Queue<EventQueueItem>>();

        /// <summary>
        /// ACAP types seen in handled events, without duplicates and in order of first sighting;
        /// the list is never cleared, so it spans every search of this instance.
        /// </summary>
        public List<AcapType> AcapsFound { get; } = new List<AcapType>();

        /// <summary>
        /// The search counts as live when the reader is a MetadataLiveReader.
        /// </summary>
        public LpvEventSearcher(IMetadataReader metadataReader, List<AcapDefinition> acapList)
            : this(metadataReader, metadataReader is MetadataLiveReader, acapList)
        {
        }

        public LpvEventSearcher(IMetadataReader metadataReader, bool isLive, List<AcapDefinition> acapList)
            : base(metadataReader)
        {
            this.acapList = acapList;
            this.isLive = isLive;
        }

        public override async Task<SearchReport> StartAsync(SearchParameters searchParameters, CancellationToken ct = default(CancellationToken))
        {
            // Each device in the parameters gets an empty queue and best-guess table; QueueItem
            // and UpdateBestGuesses index these tables without checking.
            eventQueue.Clear();
            bestGuesses.Clear();

            foreach (var device in searchParameters.DeviceParameters.Select(d => d.Device))
            {
                eventQueue[device.FQID] = new Queue<EventQueueItem>();
                bestGuesses[device.FQID] = new Dictionary<int, EventQueueItem>();
            }

            // The base search parses metadata and calls HandleSimpleEvent for each event, which
            // fills the queues as it goes.
            var report = await base.StartAsync(searchParameters, ct);

            foreach (var device in searchParameters.DeviceParameters.Select(d => d.Device))
            {
                // Drains what the look-ahead window still holds, so each device's last events are
                // sent before the report is returned.
                while (eventQueue[device.FQID].Any())
                    DequeueEvent(device.FQID);
            }

            return report;
        }

        protected override void HandleSimpleEvent(SimpleEvent simpleEvent, Item source, object cookie)
        {
            EventQueueItem item = new EventQueueItem(simpleEvent, source, cookie);
            // The ACAP type comes from the event topic; unlisted topics are ignored and not added
            // to AcapsFound.
            AcapType newAcapType = GetAcap(simpleEvent);
            if (newAcapType == AcapType.Unknown)
            {
                return;
            }

            if (!AcapsFound.Contains(newAcapType))
                AcapsFound.Add(newAcapType);

            // -1 when the event has no carID item or its value does not parse as an integer.
            int carId = GetCarId(simpleEvent);
            switch (newAcapType)
            {
                // Vaxtor events are never queued; at send time their plate comes from the plate
                // item.
                case AcapType.Vaxtor:
                    SendIfMatch(item);
                    break;
                case AcapType.Alpv:
                    // ALPV events go through the queue only when they carry a car id.
                    if (carId > -1)
                        QueueItem(item, carId);
                    else
                        SendIfMatch(item);

                    break;
                case AcapType.FfGroup:
                case AcapType.FfGroupCammra:
                    // FfGroup events are queued even without a car id; QueueItem then falls back
                    // to their text item as the plate.
                    QueueItem(item, carId);
                    break;
            }
        }

        /// <summary>
        /// Holds a recorded event in its device's queue so later events of the same car or plate
        /// can merge with it; a live search has no future events to wait for, so it sends at once.
        /// </summary>
        private void QueueItem(EventQueueItem item, int carId)
        {
            //if event is live, we can't have a queue
            if (isLive)
                SendIfMatch(item);
            else
            {
                SimpleEvent simpleEvent = item.SimpleEvent;
                FQID fqid = item.Device.FQID;
                string lp = GetFfGroupLp(simpleEvent);
                bool hasId = carId > -1;
                // An event with neither a car id nor text falls through both branches and is
                // neither queued nor sent.
                bool hasLp = !string.IsNullOrEmpty(lp);

                // With a car id every event is queued, and the best-guess table decides which one
                // is sent.
                if (hasId) //ByID
                {
                    eventQueue[fqid].Enqueue(item);
                    UpdateBestGuesses(item, carId);
                }
                else if (hasLp) //ByLP
                {
                    //if LP exists in the queue, this event is already a duplicate of the previous one (either a new FF or ALPV)
                    if (!IsLpInQueue(simpleEvent, fqid))
                        eventQueue[fqid].Enqueue(item);
                }

                //if the queue is full, start dequeueing
                while (eventQueue[fqid].Count > LookAheadBufferCount)
                    DequeueEvent(fqid);
            }
        }

        /// <summary>
        /// Keeps one representative event per car. If the stored event is dated after the new one,
        /// it stays and takes the new, earlier time; otherwise the new event replaces it and
        /// inherits the stored time. Example: stored at t=5 s, new at t=2 s, stored kept with t=2
        /// s; new at t=7 s instead, new kept with t=5 s. Either way the entry ends with the
        /// earliest time seen, written into the SimpleEvent objects themselves.
        /// </summary>
        private void UpdateBestGuesses(EventQueueItem queueItem, int carId)
        {
            SimpleEvent simpleEvent = queueItem.SimpleEvent;
            FQID fqid = queueItem.Device.FQID;

            if (bestGuesses[fqid].ContainsKey(carId) &&
                bestGuesses[fqid][carId].SimpleEvent.DeviceUtcTime > simpleEvent.DeviceUtcTime)
                bestGuesses[fqid][carId].SimpleEvent.DeviceUtcTime = simpleEvent.DeviceUtcTime;
            else
            {
                if (bestGuesses[fqid].ContainsKey(carId))
                    simpleEvent.DeviceUtcTime = bestGuesses[fqid][carId].SimpleEvent.DeviceUtcTime;
                bestGuesses[fqid][carId] = queueItem;
            }

        }

        /// <summary>
        /// Releases the oldest queued event. For a car id, nothing is sent while another event of
        /// that car is still queued; after the last one, the car's best guess is sent once and
        /// dropped. Without an id, the event is sent only if no still-queued event has the same
        /// text item.
        /// </summary>
        private void DequeueEvent(FQID fqid)
        {
            EventQueueItem item = eventQueue[fqid].Dequeue();
            int firstId = GetCarId(item.SimpleEvent);
            if (firstId > -1)
            {
                if (!eventQueue[fqid].Any(e => GetCarId(e.SimpleEvent) == firstId))
                {
                    // The entry exists because every queued event with an id passed through
                    // UpdateBestGuesses.
                    SendIfMatch(bestGuesses[fqid][firstId]);
                    bestGuesses[fqid].Remove(firstId);
                }
            }
            else
            {
                if (!IsLpInQueue(item.SimpleEvent, fqid))
                    SendIfMatch(item);
            }
        }

        /// <summary>
        /// Sends the event with the first rule that matches it, or not at all; unlike the base
        /// class, an empty EventRules sends nothing.
        /// </summary>
        private void SendIfMatch(EventQueueItem item)
        {
            foreach (var rule in EventRules)
            {
                if (rule.Match(item.SimpleEvent, item.Device))
                {
                    // Builds a match id by multiply-and-add hashing of device, topic and car id or
                    // plate, so repeated reports of one car or plate on one device share an id.
                    long id = -1566858642L;
                    id = id * -1521134295 + item.Device.GetHashCode();
                    id = id * -1521134295 + item.SimpleEvent.Topic.GetHashCode();
                    int carId = GetCarId(item.SimpleEvent);
                    if (carId > -1)
                        id = id * -1521134295 + carId;
                    else
                    {
                        string ffLp = GetFfGroupLp(item.SimpleEvent);
                        string vxLp = GetVaxtorLp(item.SimpleEvent);
                        // The FfGroup text item is preferred; the Vaxtor plate item is used when
                        // the text is empty.
                        string lp = !string.IsNullOrEmpty(ffLp) ? ffLp : vxLp;
                        id = id * -1521134295 + lp.GetHashCode();
                    }

                    SendMatch(item.SimpleEvent, item.Device, rule, item.Cookie, id);
                    return;
                }
            }

        }

        /// <summary>
        /// True when any event still queued on the device has the same text item value as this one.
        /// </summary>
        private bool IsLpInQueue(SimpleEvent simpleEvent, FQID fqid)
        {
            return eventQueue[fqid].Any(e => GetFfGroupLp(e.SimpleEvent) == GetFfGroupLp(simpleEvent));
        }

        private AcapType GetAcap(SimpleEvent simpleEvent)
        {
            // The first definition whose topic equals the event topic wins; no match gives
            // Unknown.
            var newAcap = this.acapList.FirstOrDefault(a => a.EventTopic.Equals(simpleEvent.Topic))?.AcapType;
            return newAcap ?? AcapType.Unknown;
        }

        [Localizable(false)]
        private int GetCarId(SimpleEvent simpleEvent)
        {
            // Reads the first item named carID; a missing item gives -1, and so does a non-integer
            // value, which is also logged.
            SimpleItem carIdItem = simpleEvent?.Data?.Items?.FirstOrDefault(i => i.Name == "carID");
            if (carIdItem != null)
            {
                if (int.TryParse(carIdItem.Value, out int id))
                    return id;
                else
                {
                    Tracker.Instance.TrackError("FF group carID could not be parsed: " + carIdItem.Value);
                }
            }

            return -1;
        }

        [Localizable(false)]
        private string GetFfGroupLp(SimpleEvent ffGroupEvent)
        {
            // Value of the first text item, or empty when the event, its data or the item is
            // missing.
            return ffGroupEvent?.Data?.Items?.FirstOrDefault(i => i.Name == "text")?.Value ??
                   string.Empty;
        }

        [Localizable(false)]
        private string GetVaxtorLp(SimpleEvent vaxtorEvent)
        {
            // Value of the first plate item, or empty when the event, its data or the item is
            // missing.
            return vaxtorEvent?.Data?.Items?.FirstOrDefault(i => i.Name == "plate")?.Value ??
                   string.Empty;
        }
    }
}
