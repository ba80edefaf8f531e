using System;
using System.Collections.Generic;
using System.ComponentModel;
using Telvonex.EventExplorer.Dashboard.Data.Transforms;

namespace Telvonex.EventExplorer.Dashboard.Data
{
    /// <summary>
    /// Describes a column that will exist in a transformed data table.
    /// </summary>
    [Localizable(false)]
    public class ColumnDefinition
    {
        public ColumnDefinition(string key, Type type, string name, List<KnownValueInfo> knownValues = null, DataProperties properties = null)
        {
            // Key is stored without dashes, so "event-source-kind" becomes "eventsourcekind". Keys
            // that differ only by dashes collide.
            Key = key.Replace("-", string.Empty); // HACK: "event-source-kind" can't be used as a key in expression statements, so replace any dashes and use as is
            Type = type;
            Name = name;
            // When no properties are given, they are derived from Type. Known values default to an
            // empty list, never null.
            Properties = properties ?? DataProperties.FromType(Type);
            KnownValues = knownValues ?? new List<KnownValueInfo>();
        }

        /// <summary>
        /// The unique key that describes the property/column name in the raw data.
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// The type of the data values for this property.
        /// </summary>
        public Type Type { get; }

        /// <summary>
        /// The human-readable name describing the property as it is displayed on UI.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// An object describing the properties of the data in the column.
        /// </summary>
        public DataProperties Properties { get; }

        /// <summary>
        /// A collection of known values for the data.
        /// </summary>
        public IReadOnlyList<KnownValueInfo> KnownValues { get; }
    }

    /// <summary>
    /// Used to inform the UI about existing values before transforms are being applied, allows to provide hints how to display values including
    /// icons and colors.
    /// </summary>
    public class KnownValueInfo
    {
        private readonly Guid id;

        /// <summary>
        /// The default id is Guid.Empty, which marks a value that carries no id.
        /// </summary>
        public KnownValueInfo(string value, ColorHint colorHint = ColorHint.None, Guid id = default)
        {
            this.Value = value;
            this.ColorHint = colorHint;
            this.id = id;
        }

        public string Value { get; }

        public ColorHint ColorHint { get; }

        /// <summary>
        /// Optional ID that the values may have, e.g. super groups need an ID to be able to fetch metadata such as thumbnails for the objects in the group.
        /// </summary>
        public Guid Id => id;
    }
}
