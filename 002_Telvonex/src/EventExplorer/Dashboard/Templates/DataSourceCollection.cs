/*
 * A serializable wrapper around a list of data source descriptions, which stays null until set.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Telvonex.EventExplorer.Dashboard.Templates
{
    [DataContract]
    internal class DataSourceCollection
    {
        [DataMember]
        public List<DataSourceDescription> DataSources { get; set; }
    }
}
