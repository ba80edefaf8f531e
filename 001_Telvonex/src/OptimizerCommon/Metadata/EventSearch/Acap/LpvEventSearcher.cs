/*
 * Matches plate-reader events against event rules. Some event types are sent at once; others are
 * held in a per-device look-ahead queue so that repeated reports of the same car or plate are
 * merged before rules are checked. HandleSimpleEvent sorts each event by its acap type and either
 * calls SendIfMatch or queues the event. QueueItem trims the queue through DequeueEvent, and
 * StartAsync drains what is left after the base search. UpdateBestGuesses keeps one event per car
 * id, and DequeueEvent sends that event once no other queued event has the same id.
 */
using Telvonex.OptimizerCommon.Metadata.Source;
using Telvonex.OptimizerCommon.Tracking;
using System;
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
        private List<AcapDefinition> acapList;
        /// <summary>
        /// The most events held per device before the oldest is taken out and judged.
        /// </summary>
        public int LookAhead { get; set; } = 20;
        /// <summary>
        /// Per-device queues of events waiting for look-ahead, keyed by device FQID.
        /// </summary>
        private Dictionary<FQID, Queue<EventQueueItem>> eventQueue = new Dictionary<FQID, Queue<EventQueueItem>>();
        /// <summary>
        /// For each device and car id, the event to send when that car is finished, carrying the
        /// earliest device time seen for that car.
        /// </summary>
        private Dictionary<FQID, Dictionary<int, EventQueueItem>> bestGuesses = new Dictionary<FQID, Dictionary<int, EventQueueItem>>();

        /// <summary>
        /// Each acap type seen during a search, listed once, in the order first seen.
        /// </summary>
        public List<AcapType> AcapsFound { get; } = new List<AcapType>();
        public LpvEventSearcher(IMetadataReader metadataReader, List<AcapDefinition> acapList) : base(metadataReader)
        {
            this.acapList = acapList;
        }

        /// <summary>
        /// Both maps are reset and given an entry for each searched device, because the later steps
        /// index them by FQID without a check. Once the base search returns, every queue is emptied
        /// through DequeueEvent so held events are still judged.
        /// </summary>
        public override async Task<SearchReport> StartAsync(SearchParameters searchParameters, CancellationToken ct = default)
        {
            this.eventQueue.Clear();
            this.bestGuesses.Clear();
            foreach (var device in searchParameters.DeviceParameters.Select(d => d.Device))
            {
                this.eventQueue[device.FQID] = new Queue<EventQueueItem>();
                this.bestGuesses[device.FQID] = new Dictionary<int, EventQueueItem>();
            }

            var searchReport = await base.StartAsync(searchParameters, ct);

            foreach (var device in searchParameters.DeviceParameters.Select(d => d.Device))
            {
                while (this.eventQueue[device.FQID].Any())
                {
                    this.DequeueEvent(device.FQID);
                }
            }

            return searchReport;
        }

        protected override void HandleSimpleEvent(SimpleEvent simpleEvent, Item source, object cookie)
        {
            // An event whose topic matches no acap definition is dropped before anything else uses
            // it.
            var item = new EventQueueItem(simpleEvent, source, cookie);

            var acapType = GetAcap(simpleEvent);
            if (acapType == AcapType.Unknown)
            {
                return;
            }

            if (!this.AcapsFound.Contains(acapType))
            {
                this.AcapsFound.Add(acapType);
            }

            // -1 means the event has no carID item, or one that does not parse.
            var carId = GetCarId(simpleEvent);

            // The first listed type is always sent at once. Alpv events with a car id are queued
            // and those without are sent. Both FfGroup types are always queued. Any other type is
            // ignored.
            switch (acapType)
            {
                case AcapType.Vaxtor:
                    this.SendIfMatch(item);
                    break;
                case AcapType.Alpv:
                    if (carId > -1)
                    {
                        this.QueueItem(item, carId);
                    }
                    else
                    {
                        // ALPV hit
                        this.SendIfMatch(item);
                    }
                    break;
                case AcapType.FfGroup:
                case AcapType.FfGroupCammra:
                    this.QueueItem(item, carId);
                    break;
            }
        }

        private void QueueItem(EventQueueItem item, int carId)
        {
            var simpleEvent = item.SimpleEvent;
            var fqid = item.Device.FQID;
            var lp = GetFfGroupLp(simpleEvent);
            // An event with a car id counts as idle, and one without counts as a hit.
            var idle = carId > -1;
            var hasKnownLp = !string.IsNullOrEmpty(lp);

            // Idle events are always queued. A hit is queued only when it has plate text that no
            // queued event already carries, so duplicates are dropped here.
            if (idle)
            {
                // FF Group idle event
                this.eventQueue[fqid].Enqueue(item);
                this.UpdateBestGuesses(item, carId);
            }
            else if (hasKnownLp && !IsLpInQueue(simpleEvent, fqid))
            {
                // FF Group hit event
                this.eventQueue[fqid].Enqueue(item);
            }

            // With LookAhead 20, a 21st queued event causes the oldest one to be taken out and
            // judged.
            while (eventQueue[fqid].Count > LookAhead)
            {
                DequeueEvent(fqid);
            }
        }
        
        /// <summary>
        /// The stored event stays the latest one for the car but takes the earliest time. With a
        /// stored time of 5 and a new time of 7, the new event gets time 5 and replaces the stored
        /// one. With a new time of 3, the stored event's time becomes 3 and it is kept. The event
        /// objects are changed in place, so queued copies see the new times.
        /// </summary>
        private void UpdateBestGuesses(EventQueueItem queueItem, int carId)
        {
            var simpleEvent = queueItem.SimpleEvent;
            var fqid = queueItem.Device.FQID;

            if (bestGuesses[fqid].ContainsKey(carId) &&
                bestGuesses[fqid][carId].SimpleEvent.DeviceUtcTime > simpleEvent.DeviceUtcTime)
            {
                bestGuesses[fqid][carId].SimpleEvent.DeviceUtcTime = simpleEvent.DeviceUtcTime;
            }
            else
            {
                if (bestGuesses[fqid].ContainsKey(carId))
                    simpleEvent.DeviceUtcTime = bestGuesses[fqid][carId].SimpleEvent.DeviceUtcTime;
                bestGuesses[fqid][carId] = queueItem;
            }
        }

        /// <summary>
        /// For an idle event, the stored best guess for its car is sent and removed only when no
        /// queued event still has that car id; otherwise a later event handles it. A hit is dropped
        /// when another queued event carries the same plate text.
        /// </summary>
        private void DequeueEvent(FQID fqid)
        {
            var firstEvent = this.eventQueue[fqid].Dequeue();
            int firstId = GetCarId(firstEvent.SimpleEvent);

            if (firstId > -1) // Item is idle
            {
                var idIsUnique = !this.eventQueue[fqid].Any(e => GetCarId(e.SimpleEvent) == firstId);
                if (idIsUnique)
                {
                    this.SendIfMatch(this.bestGuesses[fqid][firstId]);
                    this.bestGuesses[fqid].Remove(firstId);
                }
            }
            else // Item is hit
            {
                var lpIsUnique = !this.IsLpInQueue(firstEvent.SimpleEvent, fqid);

                if (lpIsUnique)
                {
                    this.SendIfMatch(firstEvent);
                }
            }
        }

        /// <summary>
        /// Only the first matching rule is reported, so an event produces at most one match.
        /// </summary>
        private void SendIfMatch(EventQueueItem item)
        {
            foreach (var rule in EventRules)
            {
                if (rule.Match(item.SimpleEvent))
                {
                    SendMatch(item.SimpleEvent, item.Device, rule, item.Cookie);
                    break;
                }
            }
        }

        /// <summary>
        /// Compares plate text with every queued event, idle ones included.
        /// </summary>
        private bool IsLpInQueue(SimpleEvent item, FQID fqid)
        {
            return eventQueue[fqid].Any(e => GetFfGroupLp(e.SimpleEvent) == GetFfGroupLp(item));
        }

        /// <summary>
        /// Uses the first definition whose topic equals the event topic, or Unknown if there is
        /// none.
        /// </summary>
        private AcapType GetAcap(SimpleEvent simpleEvent)
        {
            var acap = acapList.FirstOrDefault(a => a.EventTopic.Equals(simpleEvent.Topic));
            return acap?.AcapType ?? AcapType.Unknown;
        }

        [Localizable(false)]
        private int GetCarId(SimpleEvent simpleEvent)
        {
            var carIdSimpleEvent = simpleEvent?.Data?.Items?.FirstOrDefault(i => i.Name == "carID");
            if (carIdSimpleEvent != null)
            {
                if (int.TryParse(carIdSimpleEvent.Value, out int id))
                {
                    return id;
                }

                // A carID that does not parse is logged and treated like a missing one.
                Tracker.Instance.TrackError($"FF group carID could not be parsed: {carIdSimpleEvent.Value}");
            }

            return -1;
        }

        [Localizable(false)]
        private string GetFfGroupLp(SimpleEvent ffGroupEvent)
        {
            // The value of the first item named text, or an empty string if there is none.
            var textSimpleEvent = ffGroupEvent?.Data?.Items?.FirstOrDefault(i => i.Name == "text");
            if (textSimpleEvent != null)
            {
                return textSimpleEvent.Value;
            }

            return string.Empty;
        }
    }
}
