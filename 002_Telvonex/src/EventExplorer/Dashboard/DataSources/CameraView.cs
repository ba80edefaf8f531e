/*
 * Holds a named, typed set of devices and derives per-kind views from it on every read, so
 * Cameras, MetadataDevices and their counts always reflect the list's current contents. Non-camera
 * devices are linked to a camera through a map handed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Dashboard.DataSources
{
    internal class CameraView
    {
        private readonly Dictionary<Item, Item> deviceToCameraMap;

        public List<Item> AllDevices { get; } = new List<Item>();

        /// <summary>
        /// Leaves Id, Name and Type at their defaults and the device map unset; AllDevices starts
        /// empty.
        /// </summary>
        public CameraView()
        {

        }

        public CameraView(Guid id, string name, CameraViewType type, List<Item> allDevices, Dictionary<Item, Item> deviceToCameraMap)
        {
            this.Id = id;
            this.Name = name;
            this.Type = type;
            // Stored by reference, so later changes the caller makes to the list show up in the
            // derived properties.
            this.AllDevices = allDevices;
            this.deviceToCameraMap = deviceToCameraMap;
        }

        public Guid Id { get; }
        public string Name { get; }
        public CameraViewType Type { get; }
        public List<Item> Cameras => AllDevices.Where(d => d.FQID.Kind == VideoOS.Platform.Kind.Camera).ToList();
        public List<Item> MetadataDevices => AllDevices.Where(d => d.FQID.Kind == VideoOS.Platform.Kind.Metadata).ToList();

        /// <summary>
        /// Gets reduced cameras containing only primary cameras (cameras with channel 0). 
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        public IEnumerable<Item> ChannelOneCameras
        {
            get
            {
                // Groups by the "Channel" property and keeps only the group whose key is "0";
                // cameras with no such property land in a null-key group that is never chosen, and
                // with no match the result is empty.
                var group = Cameras.GroupBy(c =>
                {
                    c.Properties.TryGetValue("Channel", out var channel);
                    return channel;
                }).FirstOrDefault(g => g.Key == "0");
                return group?.ToList() ?? new List<Item>();
            }
        }

        public int CameraCount => Cameras.Count;

        public int MetadataDeviceCount => MetadataDevices.Count;

        /// <summary>
        /// Cameras map to themselves; other devices are looked up in the map.
        /// </summary>
        public Item GetRelatedCamera(Item device)
        {
            if (device.FQID.Kind != VideoOS.Platform.Kind.Camera)
            {
                if (deviceToCameraMap.ContainsKey(device))
                {
                    return deviceToCameraMap[device];
                }

                // Should never happen since device is supposed to have a related camera an otherwise shouldn't be in the list at all
                throw new InvalidOperationException(device.Name + " doesn't have a related camera");
            }
            return device;
        }
    }
}
