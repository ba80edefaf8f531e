/*
 * Lists the site's metadata devices from the host configuration, wrapping each item's object id as
 * a Device.
 */
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Devices
{
    internal class DeviceFinder
    {
        /// <summary>
        /// One shared finder; it keeps no state, so every call reads the configuration afresh.
        /// </summary>
        public static DeviceFinder Instance { get; } = new DeviceFinder();

        /// <summary>
        /// Every metadata device in the configuration.
        /// </summary>
        public IList<Device> FindAllMetadataDevices()
        {
            // Each id is the item's FQID.ObjectId as a string, in the order the configuration
            // returns the items.
            return Configuration.Instance.GetItemsByKind(Kind.Metadata).Select(i => new Device(i.FQID.ObjectId.ToString())).ToList();
        }
    }
}
