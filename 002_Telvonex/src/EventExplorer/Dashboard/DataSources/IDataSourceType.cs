using System;

namespace Telvonex.EventExplorer.Dashboard.DataSources
{
    /// <summary>
    /// Describes a type of data source, typically this could be a camera.
    /// </summary>
    internal interface IDataSourceType
    {
        /// <summary>
        /// The id of this data source type, this must always be unique.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// The name is used for managing the object which is the original design purpose.
        /// </summary>
        string NameTitle { get; }

        /// <summary>
        /// The name is used for in line summaries i.e. read-only descriptions.
        /// </summary>
        string NameInline { get; }
    }
}
