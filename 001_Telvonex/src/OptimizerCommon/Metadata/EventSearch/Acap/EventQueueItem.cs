/*
 * Bundles a parsed simple event with the device it came from and the caller's cookie, so the three
 * can be held together as one read-only unit.
 */
using Telvonex.OptimizerCommon.Metadata.Source;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch.Acap
{
    internal class EventQueueItem
    {
        public EventQueueItem(SimpleEvent simpleEvent, Item device, object cookie)
        {
            SimpleEvent = simpleEvent;
            Device = device;
            Cookie = cookie;
        }

        public SimpleEvent SimpleEvent { get; }
        public Item Device { get; }
        public object Cookie { get; }
    }
}
