/*
 * Helpers that find metadata and camera items through the platform configuration and the links
 * between items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;

namespace Telvonex.SearchAgents
{
    public static class DeviceItem
    {
        public static Item GetMetaDataItem(string id)
        {
            // A string that is not a valid GUID makes the Guid constructor throw FormatException.
            return Configuration.Instance.GetItem(new Guid(id), Kind.Metadata);
        }

        public static Item GetFirstRelatedCamera(Item metaData)
        {
            // Returns null when no related item is a camera.
            return metaData.GetRelated().FirstOrDefault(r => r.FQID.Kind == Kind.Camera);
        }

        public static Item GetFirstRelatedMetadataDevice(Item camera)
        {
            return camera.GetRelated().FirstOrDefault(r => r.FQID.Kind == Kind.Metadata);
        }

        /// <summary>
        /// Cameras with no related metadata device are skipped, so the result can be shorter than
        /// the input and its positions need not match it.
        /// </summary>
        public static List<Item> GetMetadataDevices(IEnumerable<Item> cameraItems)
        {
            var resultItems = new List<Item>();
            foreach (var camera in cameraItems)
            {
                var item = GetFirstRelatedMetadataDevice(camera);
                if (item != null)
                {
                    resultItems.Add(item);
                }
            }

            return resultItems;
        }
    }
}
