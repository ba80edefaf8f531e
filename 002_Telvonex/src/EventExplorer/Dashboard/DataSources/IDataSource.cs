using System;

namespace Telvonex.EventExplorer.Dashboard.DataSources
{
    /// <summary>
    /// A source of data, typically this would be a device like a camera.
    /// </summary>
    internal interface IDataSource : IEquatable<IDataSource>, IComparable
    {
        /// <summary>
        /// The type of data source, i.e. a data source must be of some type.
        /// </summary>
        Guid Type { get; }

        /// <summary>
        /// The id of the data source, this should be unique.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// The name of the data source.
        /// </summary>
        string Name { get; }
    }
}
