/*
 * A test provider that stores rows handed to it directly rather than fetching them, used by the
 * transformation tests. Each row gets a timestamp and a source, plus the three columns declared in
 * the base constructor.
 */
using System;
using System.Collections.Generic;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.DataProviders;
using Telvonex.EventExplorer.Dashboard.DataSources;

namespace Telvonex.Tests.Dashboard
{
    /// <summary>
    /// A provider whose table the test fills directly: object type, speed and a relative count.
    /// </summary>
    internal class TableProvider : BaseDataProvider
    {
        public TableProvider() : base(Guid.NewGuid(), "Table", new List<ColumnDefinition> { TypeColumn, SpeedColumn, DeltaColumn })
        {
        }

        /// <summary>
        /// Each column property returns a new definition on every read; the base constructor and
        /// Add both use these properties.
        /// </summary>
        public static ColumnDefinition TypeColumn => new ColumnDefinition("type", typeof(string), "Type");

        public static ColumnDefinition SpeedColumn => new ColumnDefinition("speed", typeof(double), "Speed");

        public static ColumnDefinition DeltaColumn => new ColumnDefinition("delta", typeof(double), "Delta");

        public override IList<Guid> SupportedDataSourceTypes => new List<Guid> { DataSourceTypeIds.Camera };

        /// <summary>
        /// Only historical data is declared, so this provider offers no live data.
        /// </summary>
        public override DataProviderCapabilities Capabilities => DataProviderCapabilities.HistoricalData;

        /// <summary>
        /// delta defaults to 0, so rows that only need type and speed can leave it out; the
        /// rolling-sum test sets it to +1 or -1.
        /// </summary>
        public void Add(DateTime timestamp, IDataSource source, string type, double speed, double delta = 0)
        {
            // Hands the row to the base class's AddNewRow with one cell for each declared column.
            AddNewRow(timestamp, source, new List<RowCellValue>
            {
                new RowCellValue(TypeColumn, type),
                new RowCellValue(SpeedColumn, speed),
                new RowCellValue(DeltaColumn, delta),
            });
        }
    }
}
