/*
 * Holds a named group of camera items with its id, folder-style path and kind. The number of
 * metadata devices is counted once, in the full constructor, from the items related to the
 * cameras. The parameterless constructor leaves the camera list empty and both counts at zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.CameraViews
{
    internal class CameraView
    {
        private readonly int metadataDeviceCount;

        public List<Item> Cameras { get; } = new List<Item>();

        public CameraView()
        {
        }

        public CameraView(Guid id, string name, string path, CameraViewType type, List<Item> cameras)
        {
            Id = id;
            Name = name;
            Path = path;
            Type = type;
            Cameras = cameras;
            // Counts distinct enabled metadata devices across all cameras, skipping null related
            // items. Because devices are grouped by object id, a device shared by two cameras
            // counts once. For example, camera A relates to M1 and a disabled M2, and camera B
            // relates to M1, which gives 1.
            this.metadataDeviceCount = cameras.SelectMany(c => c.GetRelated()).Where(r => r is object && r.Enabled && r.FQID.Kind == Kind.Metadata).GroupBy(m => m.FQID.ObjectId).Count();
        }

        public Guid Id { get; }

        public string Name { get; }

        public string Path { get; }

        public CameraViewType Type { get; }

        public int CameraCount
        {
            get
            {
                return this.Cameras.Count;
            }
        }

        /// <summary>
        /// This value is fixed at construction, so adding items to Cameras later changes
        /// CameraCount but not this count.
        /// </summary>
        public int MetadataDeviceCount
        {
            get
            {
                return this.metadataDeviceCount;
            }
        }
    }
}
