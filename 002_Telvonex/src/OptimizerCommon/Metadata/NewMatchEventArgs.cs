/*
 * Event data for a metadata match, holding a timestamp, the metadata item, its simple items and a
 * caller-supplied cookie, passed to handlers of the NewMatchEventHandler delegate.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata
{
    class NewMatchEventArgs : EventArgs
    {
        public NewMatchEventArgs(
            DateTime timestamp, Item metadataItem,
            List<SimpleItem> simpleItems, object cookie)
        {
            Timestamp = timestamp;
            MetadataItem = metadataItem;
            // The list reference is stored as given, so later changes to that list show through
            // this property.
            SimpleItems = simpleItems;
            Cookie = cookie;
        }

        public DateTime Timestamp { get; }
        public Item MetadataItem { get; }
        public List<SimpleItem> SimpleItems { get; }
        public object Cookie { get; }
    }

    delegate void NewMatchEventHandler(object sender, NewMatchEventArgs e);
}
