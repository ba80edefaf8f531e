/*
 * A process-wide cache, created on first access through Instance, that maps each camera's object
 * id to the camera item plus its related device items. InitAsync or the AllCameras setter must
 * fill it before any lookup. Until then, every lookup returns an empty list or null. GetCamera and
 * GetMetadata both go through GetAllDevices and then narrow its result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Camera
{
    internal class CameraDataCache
    {
        private static CameraDataCache instance;

        private Dictionary<Guid, IEnumerable<Item>> allCamerasAndSiblings = new Dictionary<Guid, IEnumerable<Item>>();

        public static CameraDataCache Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CameraDataCache();
                }

                return instance;
            }
        }

        public IEnumerable<Item> AllCameras
        {
            get
            {
                // Each value is searched for the item whose id equals its key, so a value that
                // lacks that item makes First throw.
                return this.allCamerasAndSiblings.Keys.Select(k => this.allCamerasAndSiblings[k].First(r => r.FQID.ObjectId == k));
            }

            set
            {
                // Replaces the whole map. Duplicate object ids make ToDictionary throw.
                this.allCamerasAndSiblings = value.ToDictionary(i => i.FQID.ObjectId, i => new List<Item> { i }.Concat(i.GetRelated()));
            }
        }

        public async Task InitAsync()
        {
            this.allCamerasAndSiblings = await this.GetAllCamerasAsync();
        }

        public Item GetCamera(IDataSource cameraDataSource)
        {
            // The match compares the Guid's string form, which is also how CameraDataSource builds
            // its Id.
            return this.GetAllDevices(cameraDataSource).FirstOrDefault(d => d.FQID.ObjectId.ToString() == cameraDataSource.Id);
        }

        public Item GetMetadata(IDataSource cameraDataSource)
        {
            var camera = this.GetCamera(cameraDataSource);
            if (camera == null)
            {
                return null;
            }

            var related = camera.GetRelated();
            if (related == null)
            {
                return null;
            }

            // Null and disabled related items are skipped, and the first enabled item of the
            // Metadata kind is returned.
            return related.FirstOrDefault(r => r != null && r.Enabled && r.FQID.Kind == Kind.Metadata);
        }

        public IEnumerable<Item> GetAllDevices(IDataSource cameraDataSource)
        {
            // Devices come back only for a Camera-typed source whose id parses as a Guid that is
            // already in the map. Any other source gets a new empty list.
            if (cameraDataSource.Type == DataSourceTypeIds.Camera && Guid.TryParse(cameraDataSource.Id, out Guid camId) && this.allCamerasAndSiblings.TryGetValue(camId, out IEnumerable<Item> allItems))
            {
                return allItems;
            }

            return new List<Item>();
        }

        private async Task<Dictionary<Guid, IEnumerable<Item>>> GetAllCamerasAsync()
        {
            if (EnvironmentManager.Instance.SmartClientInOfflineMode)
            {
                return new Dictionary<Guid, IEnumerable<Item>>();
            }

            // Entries with an empty object id are dropped before the map is built. Offline mode
            // returns an empty map.
            return (await new AllDeviceItemsFinder().LoadAllAsync(Kind.Camera, default))
                    .Where(m => m.Key.FQID.ObjectId != default)
                    .ToDictionary(m => m.Key.FQID.ObjectId, m => m.Value);
        }
    }
}
