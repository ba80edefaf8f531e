/*
 * Holds the stored dashboards and a list of owner identities as one data contract that is
 * serialized and deserialized as a whole.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telvonex.EventExplorer.Dashboard.Templates
{
    [DataContract]
    internal class DashboardDescriptionCollection
    {
        public DashboardDescriptionCollection()
        {
            Dashboards = new List<DashboardDescription>();
            OwnerIdentities = new List<string>();
        }

        [DataMember]
        public List<DashboardDescription> Dashboards { get; private set; }

        [DataMember]
        public List<string> OwnerIdentities { get; private set; }

        /// <summary>
        /// Data contract deserialization skips constructors, so a payload without OwnerIdentities
        /// would leave the list null; this puts an empty list in its place.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (OwnerIdentities == null)
            {
                OwnerIdentities = new List<string>();
            }
        }
    }
}
