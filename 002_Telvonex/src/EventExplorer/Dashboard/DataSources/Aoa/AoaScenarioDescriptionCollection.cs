/*
 * Persisted map from data source Id to scenario description. AddOrUpdateDescription builds the
 * AoaScenarioDataSource to obtain its composite Id, then stores the description under that Id,
 * replacing any earlier entry. It returns the new source. TryGetDescription looks a source up by
 * the same Id.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Aoa
{
    [DataContract]
    internal class AoaScenarioDescriptionCollection
    {
        [DataMember]
        private Dictionary<string, AoaScenarioDescription> descriptions;

        public AoaScenarioDescriptionCollection() {
            descriptions = new Dictionary<string, AoaScenarioDescription>();
        }

        public IDataSource AddOrUpdateDescription(AoaScenarioDescription description) {
            var dataSource = new AoaScenarioDataSource(description.Name, description.CameraId, description.DeviceId,
                description.ScenarioId, description.IsNegative);
            descriptions[dataSource.Id] = description;
            return dataSource;
        }

        public bool TryGetDescription(IDataSource dataSource, out AoaScenarioDescription description) {
            return descriptions.TryGetValue(dataSource.Id, out description);
        }
    }
}
