/*
 * Carries one deserialized simple event to MetadataParser.OnSimpleEvent subscribers, together with
 * the device item the packet came from and the cookie passed into Parse.
 */
using VideoOS.Platform;
using System;

namespace Telvonex.OptimizerCommon.Metadata.Source
{
    /// <summary>
    /// <see cref="EventArgs"/> for the <see cref="MetadataParser.OnSimpleEvent"/> event.
    /// </summary>
    public class SimpleEventDataEventArgs : EventArgs
    {
        public SimpleEventDataEventArgs(SimpleEvent simpleEvent, Item device, object cookie)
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
