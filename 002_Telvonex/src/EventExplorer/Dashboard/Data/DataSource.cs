/*
 * A chart that defaults to small size and holds two optional nested charts, one for the current
 * value and one for the last value.
 */
using System;

namespace Telvonex.EventExplorer.Dashboard.Data
{
    public class DataSource : IEquatable<DataSource>, IComparable
    {
        public DataSource(string displayName, string id, object userData)
        {
            DisplayName = displayName;
            Id = id;
            UserData = userData;
        }
        public String DisplayName { get; }
        public String Id { get; }
        public Object UserData { get; }

        /// <summary>
        /// A null argument or one that is not a DataSource compares as a null id, which sorts
        /// before any id.
        /// </summary>
        public int CompareTo(object obj) // for sorting
        {
            return Id.CompareTo((obj as DataSource)?.Id);
        }
        public override bool Equals(object obj)
        {
            return (obj as DataSource)?.Id?.Equals(Id) ?? false;
        }
        public bool Equals(DataSource other)
        {
            return other?.Id?.Equals(Id) ?? false;
        }
        public override int GetHashCode()
        {
            // Hashes the id alone so the hash stays consistent with both Equals overloads.
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
