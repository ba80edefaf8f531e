/*
 * Keeps the type, id and name of a data source as a data contract, and rebuilds a data source
 * object from these three values on demand.
 */
using Telvonex.EventExplorer.Dashboard.DataSources;
using System;
using System.Runtime.Serialization;

namespace Telvonex.EventExplorer.Dashboard.Templates
{
    [DataContract]
    internal class DataSourceDescription
    {
        [DataMember(Name = "Type")]
        private Guid type;

        [DataMember(Name = "Id")]
        private string id;

        [DataMember(Name = "Name")]
        private string name;

        public DataSourceDescription(IDataSource dataSource)
        {
            this.type = dataSource.Type;
            this.id = dataSource.Id;
            this.name = dataSource.Name;
        }

        private DataSourceDescription()
        {
        }

        /// <summary>
        /// Builds a new DataSource on every read, so two reads give distinct objects that carry the
        /// same stored values.
        /// </summary>
        public IDataSource DataSource => new DataSource(this.type, this.id, this.name);

        public Guid Type => this.type;

        public string Id => this.id;

        public string Name => this.name;
    }
}
