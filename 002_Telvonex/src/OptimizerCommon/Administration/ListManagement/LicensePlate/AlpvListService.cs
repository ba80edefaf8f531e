using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using Telvonex.OptimizerCommon.DriverCommands;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate
{
    /// <summary>
    /// The plate lists kept by the plate-reader app on the cameras. Each camera answers
    /// GET local/alpv/lists.json with its lists:
    /// <code>
    /// { "lists": [ { "id": "&lt;guid&gt;", "name": "Staff", "type": "Allow",
    ///                "plates": [ { "plate": "ABC123", "owner": "...", "comment": "..." } ] } ] }
    /// </code>
    /// A list with the same id on several cameras is one list held by all of them. A camera
    /// without the app (the request fails) holds no lists.
    /// </summary>
    internal class AlpvListService : ISynchronizableListService<LicensePlateElement>
    {
        [Localizable(false)]
        private const string ListsPath = "local/alpv/lists.json";

        private List<LicensePlateList> cache = new List<LicensePlateList>();

        public void RefreshCache()
        {
            var lists = new Dictionary<Guid, LicensePlateList>();
            foreach (var camera in Configuration.Instance.GetItemsByKind(Kind.Camera))
            {
                string answer;
                try
                {
                    answer = new DriverCommandSender(camera.FQID).SendGetCommandAsync(ListsPath, string.Empty).GetAwaiter().GetResult();
                }
                catch (DeviceDriverException)
                {
                    continue;
                }

                foreach (var deviceList in JsonConvert.DeserializeObject<DeviceLists>(answer).Lists)
                {
                    if (!lists.TryGetValue(deviceList.Id, out var list))
                    {
                        list = new LicensePlateList { Id = deviceList.Id, Name = deviceList.Name };
                        list.Elements.AddRange(deviceList.Plates.Select(p => new LicensePlateElement
                        {
                            LicensePlate = p.Plate,
                            ListType = deviceList.Type,
                            Owner = p.Owner,
                            Comment = p.Comment
                        }));
                        lists.Add(list.Id, list);
                    }

                    list.Devices.Add(camera.FQID);
                }
            }

            cache = lists.Values.ToList();
        }

        public IEnumerable GetLists(bool fromCache)
        {
            if (!fromCache)
            {
                RefreshCache();
            }

            return cache;
        }

        private class DeviceLists
        {
            public List<DeviceList> Lists { get; set; } = new List<DeviceList>();
        }

        private class DeviceList
        {
            public Guid Id { get; set; }

            public string Name { get; set; }

            public LicensePlateListType Type { get; set; }

            public List<DevicePlate> Plates { get; set; } = new List<DevicePlate>();
        }

        private class DevicePlate
        {
            public string Plate { get; set; }

            public string Owner { get; set; }

            public string Comment { get; set; }
        }
    }
}
