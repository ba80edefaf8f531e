/*
 * Base data source identified by type, id and name. Equality, hashing and ordering use only the id
 * string, so two sources of different types with the same id are equal.
 */
using System;

namespace Telvonex.EventExplorer.Dashboard.DataSources
{
    internal class DataSource : IDataSource, IEquatable<IDataSource>, IComparable
    {
        public DataSource(Guid type, string id, string name)
        {
            // A null or empty id is rejected because equality and hashing depend on it.
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("Id cannot be empty");
            }

            this.Id = id;
            this.Name = name;
            this.Type = type;
        }

        public Guid Type { get; }

        public string Id { get; }

        public string Name { get; }

        public int CompareTo(object obj)
        {
            var other = obj as IDataSource;
            // A null argument or one that is not a source is compared with null, which places this
            // source after it.
            return other != null ? this.Id.CompareTo(other.Id) : this.Id.CompareTo(null);
        }

        public override bool Equals(object obj)
        {
            return (obj as IDataSource)?.Id?.Equals(this.Id) == true;
        }

        public bool Equals(IDataSource other)
        {
            return other?.Id?.Equals(this.Id) == true;
        }

        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
