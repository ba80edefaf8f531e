/*
 * Serializable record of a scenario chosen for the dashboard: camera name and id, device and
 * scenario ids, type, and the negative flag. Each field is a data member with an explicit name, so
 * persisted data keeps stable keys. The readonly fields are filled by the constructor or by the
 * data contract serializer when the record is loaded. The type is stored as an int and mapped back
 * to the enum when read.
 */
using System;
using System.Runtime.Serialization;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Aoa
{
    [DataContract]
    internal class AoaScenarioDescription {
        [DataMember(Name = "Name")]
        private readonly string name; 

        [DataMember(Name = "CameraName")]
        private readonly string cameraName;

        [DataMember(Name = "CameraId")]
        private readonly string cameraId;

        [DataMember(Name = "ScenarioId")]
        private readonly int scenarioId;

        [DataMember(Name = "DeviceId")]
        private readonly int deviceId;

        /// <summary>
        /// Stored as an int rather than the enum, and the ScenarioType getter maps any value with
        /// no enum member to None.
        /// </summary>
        [DataMember(Name = "ScenarioType")]
        private readonly int scenarioType;

        [DataMember(Name = "IsNegative")]
        private readonly bool isNegative;

        public AoaScenarioDescription(string name, string cameraName, string cameraId, int deviceId, int scenarioId,
            ScenarioType scenarioType, bool isNegative) {
            this.name = name;
            this.cameraName = cameraName;
            this.cameraId = cameraId;
            this.deviceId = deviceId;
            this.scenarioId = scenarioId;
            this.scenarioType = (int) scenarioType;
            this.isNegative = isNegative;
        }

        public string Name {
            get { return name; }
        }

        public string CameraName {
            get { return cameraName; }
        }

        public string CameraId {
            get { return cameraId; }
        }

        public int ScenarioId {
            get { return scenarioId; }
        }

        public int DeviceId {
            get { return deviceId; }
        }

        public ScenarioType ScenarioType {
            get {
                // Example: a stored 99 with no matching member reads back as ScenarioType.None
                // rather than an undefined enum value.
                if (Enum.IsDefined(typeof(ScenarioType), scenarioType))
                    return (ScenarioType) scenarioType;
                return ScenarioType.None;
            }
        }

        public bool IsNegative {
            get { return isNegative; }
        }
    }
}
