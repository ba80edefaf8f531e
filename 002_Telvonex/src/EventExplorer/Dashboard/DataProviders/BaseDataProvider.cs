/*
 * Keeps a provider's rows in one DataTable guarded by a lock and hands out copies, filtered or
 * whole, to readers. Writers call AddNewRow or AddOrUpdateRow; when the lock is free the row is
 * written at once, and when it is busy the row is snapshotted into a queue so the writer need not
 * wait. Every path that later takes the lock first drains that queue in arrival order, so queued
 * rows always land before the row or read that follows. Each table starts with index, source and
 * timestamp columns ahead of the derived class's own columns, and events report new data,
 * completion and live errors.
 */
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Filters;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Properties;
using Telvonex.LoggerRegistryConfig;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;

namespace Telvonex.EventExplorer.Dashboard.DataProviders
{
    /// <summary>
    /// Snapshot of one write that could not take the lock; FlushPendingRows replays it later with
    /// the same update rule.
    /// </summary>
    internal class CachedRowData
    {
        public CachedRowData(DateTime timestamp, IDataSource source, List<RowCellValue> cellValues, bool allowRowUpdate)
        {
            Timestamp = timestamp;
            Source = source;
            // A null list becomes empty, and the list and its RowCellValue objects are rebuilt so
            // the caller can reuse its list after the call; the Value objects themselves are
            // shared.
            CellValues = (cellValues ?? new List<RowCellValue>()).Select(cellValue => new RowCellValue(cellValue.ColumnDefinition, cellValue.Value)).ToList();
            AllowRowUpdate = allowRowUpdate;
        }

        public DateTime Timestamp { get; }
        public IDataSource Source { get; }
        public List<RowCellValue> CellValues { get; }
        public bool AllowRowUpdate { get; }
    }

    [Localizable(false)]
    internal abstract class BaseDataProvider : IFilteredDataProvider
    {
        /// <summary>
        /// Queue size at which writers stop queueing and block on the lock instead.
        /// </summary>
        private const int MaxPendingRowCount = 10000;

        [Localizable(false)] private const string TimestampKey = "timestamp";
        [Localizable(false)] private const string SourceKey = "source";
        [Localizable(false)] private const string IndexKey = "index";

        /// <summary>
        /// Guards data and currentRowIndex; Monitor is reentrant, so FlushPendingRows can lock
        /// again while a caller already holds it.
        /// </summary>
        private readonly object dataLock = new object();
        private readonly DataTable data;
        private readonly ConcurrentQueue<CachedRowData> pendingRows = new ConcurrentQueue<CachedRowData>();

        /// <summary>
        /// Last index handed out; the first new row gets 1 and ResetData starts the count again.
        /// </summary>
        private int currentRowIndex = 0;

        public BaseDataProvider(Guid id, string name, IList<ColumnDefinition> columnDefinitions)
        {
            Id = id;
            Name = name;
            // The three built-in columns always come first, so a derived column reusing one of
            // their keys makes Columns.Add throw.
            ColumnDefinitions = new List<ColumnDefinition> { IndexColumn, SourceColumn, TimestampColumn }.Concat(columnDefinitions).ToList();

            if (ColumnDefinitions.Count(c => c.Properties.IsPrimaryKey) > 1)
            {
                throw new NotSupportedException("Multiple primary key columns are not supported");
            }

            data = new DataTable(name);

            List<DataColumn> primaryKeys = new List<DataColumn>();

            foreach (ColumnDefinition columnDefinition in ColumnDefinitions)
            {
                DataColumn column = new DataColumn(columnDefinition.Key, columnDefinition.Type);

                // DateTime columns store UTC, matching SetCellValue, which rejects any other Kind.
                if (column.DataType == typeof(DateTime))
                {
                    column.DateTimeMode = DataSetDateTime.Utc;
                }

                if (columnDefinition.Properties.IsPrimaryKey)
                {
                    primaryKeys.Add(column);
                }

                data.Columns.Add(column);
            }

            // Empty when no column is a primary key; AddOrUpdateRow then cannot look up rows.
            data.PrimaryKey = primaryKeys.ToArray();
        }

        public event EventHandler<NewDataEventArgs> NewData;
        public event EventHandler<CompleteEventArgs> Complete;
        public event EventHandler<DataErrorEventArgs> LiveDataError;

        /// <summary>
        /// Each access builds a new ColumnDefinition; the code only uses its Key to find the
        /// matching DataColumn.
        /// </summary>
        public static ColumnDefinition TimestampColumn => new ColumnDefinition(TimestampKey, typeof(DateTime), Resources.DataProviderColumnTimestamp);
        public static ColumnDefinition SourceColumn => new ColumnDefinition(SourceKey, typeof(IDataSource), Resources.DataProviderColumnDataSource);
        public static ColumnDefinition IndexColumn => new ColumnDefinition(IndexKey, typeof(int), Resources.DataProviderColumnIndex);

        public Guid Id { get; }
        public string Name { get; }

        public abstract IList<Guid> SupportedDataSourceTypes { get; }
        public abstract DataProviderCapabilities Capabilities { get; }

        public IList<ColumnDefinition> ColumnDefinitions { get; }

        public DataTable GetDataCopy() => GetFilteredData(null);

        /// <summary>
        /// Returns a detached table, so the caller can read it without holding the lock. A null or
        /// empty filter list copies every row. Otherwise a row is kept only if every filter
        /// matches, for example a row matching two of three filters is dropped.
        /// </summary>
        public DataTable GetFilteredData(IList<IFilter> filters)
        {
            lock (dataLock)
            {
                // Queued rows are applied first so the copy includes writes that arrived while the
                // lock was busy.
                FlushPendingRows();

                if (filters != null && filters.Count > 0)
                {
                    // Clone copies only the schema, including the primary key, so matching rows
                    // can be imported into it.
                    DataTable result = data.Clone();

                    foreach (DataRow row in data.Rows)
                    {
                        bool all = true;

                        foreach (IFilter filter in filters)
                        {
                            if (!filter.IsMatch(row))
                            {
                                all = false;
                                break;
                            }
                        }

                        if (all)
                        {
                            result.ImportRow(row);
                        }
                    }

                    return result;
                }
                else
                {
                    return data.Copy();
                }
            }
        }

        /// <summary>
        /// Clears rows and queued writes under the lock; queued rows written before the reset are
        /// discarded, and the next new row gets index 1 again.
        /// </summary>
        public virtual void ResetData()
        {
            lock (dataLock)
            {
                data.Rows.Clear();
                currentRowIndex = 0;

                while (pendingRows.TryDequeue(out _)) { }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                data.Dispose();
            }
        }

        protected void AddNewRow(DateTime timestamp, IDataSource source, List<RowCellValue> cellValues)
        {
            SafeAddOrUpdateRow(timestamp, source, cellValues, allowRowUpdate: false);
        }

        protected void AddOrUpdateRow(DateTime timestamp, IDataSource source, List<RowCellValue> cellValues)
        {
            SafeAddOrUpdateRow(timestamp, source, cellValues, allowRowUpdate: true);
        }

        /// <summary>
        /// Never waits for the lock while the queue has room. If a reader such as GetFilteredData
        /// holds the lock, the row goes to the queue and is applied at the next flush. At 10000
        /// queued rows the writer waits, flushes the backlog and then writes its own row, so order
        /// is kept.
        /// </summary>
        private void SafeAddOrUpdateRow(DateTime timestamp, IDataSource source, List<RowCellValue> cellValues, bool allowRowUpdate)
        {
            if (Monitor.TryEnter(dataLock))
            {
                // We got the lock now

                try
                {
                    // Earlier queued rows go in before this one so rows arrive in the order they
                    // were written.
                    FlushPendingRows();
                    AddOrUpdateRowInLock(timestamp, source, cellValues, allowRowUpdate);
                }
                finally
                {
                    Monitor.Exit(dataLock);
                }
            }
            else
            {
                // We need to be non-blocking, so we'll queue the request for later

                if (pendingRows.Count < MaxPendingRowCount)
                {
                    pendingRows.Enqueue(new CachedRowData(timestamp, source, cellValues, allowRowUpdate));
                }
                else
                {
                    lock (dataLock)
                    {
                        FlushPendingRows();
                        AddOrUpdateRowInLock(timestamp, source, cellValues, allowRowUpdate);
                    }
                }
            }
        }

        /// <summary>
        /// Must run with dataLock held. With allowRowUpdate the cell list must carry a primary key
        /// value; a row with that key is overwritten, otherwise a new row is added. A new row gets
        /// the next index, while an updated row keeps its first index but takes the new timestamp,
        /// source and values.
        /// </summary>
        private void AddOrUpdateRowInLock(DateTime timestamp, IDataSource source, List<RowCellValue> cellValues, bool allowRowUpdate)
        {
            DataRow row = null;

            if (allowRowUpdate)
            {
                RowCellValue primaryKeyCellValue = cellValues.FirstOrDefault(c => c.ColumnDefinition.Properties.IsPrimaryKey);

                if (primaryKeyCellValue == null)
                {
                    throw new InvalidOperationException($"Primary key required");
                }

                // Rows.Find searches the table's primary key column for this value.
                row = data.Rows.Find(primaryKeyCellValue.Value);
            }

            if (row == null)
            {
                // Only new rows use up an index, so indexes run 1, 2, 3 in insertion order with no
                // gaps from updates.
                int index = Interlocked.Increment(ref currentRowIndex);

                row = data.NewRow();

                SetCellValue(row, data.Columns[IndexColumn.Key], index);
                UpdateRowValues(row, timestamp, source, cellValues);

                // A duplicate primary key with allowRowUpdate false makes Rows.Add throw a
                // constraint exception.
                data.Rows.Add(row);
            }
            else
            {
                UpdateRowValues(row, timestamp, source, cellValues);
            }
        }

        private void UpdateRowValues(DataRow row, DateTime timestamp, IDataSource source, List<RowCellValue> cellValues)
        {
            SetCellValue(row, data.Columns[TimestampColumn.Key], timestamp);
            SetCellValue(row, data.Columns[SourceColumn.Key], source);

            // Every cell key must name a column of this table; an unknown key throws, leaving
            // cells set earlier in this row already changed.
            foreach (RowCellValue cellValue in cellValues)
            {
                string key = cellValue.ColumnDefinition.Key;

                if (!data.Columns.Contains(key))
                {
                    throw new InvalidOperationException($"No column with key {key}");
                }

                SetCellValue(row, data.Columns[key], cellValue.Value);
            }
        }

        /// <summary>
        /// Null is skipped: a new row keeps DBNull there and an updated row keeps its old value.
        /// </summary>
        private void SetCellValue(DataRow row, DataColumn column, object value)
        {
            if (value == null) return;

            // Check that the value is of the expected type
            if (!column.DataType.IsAssignableFrom(value.GetType()))
            {
                // IsAssignableFrom accepts subclasses and interface implementations, such as any
                // IDataSource for the source column, but no numeric widening: an int for a long
                // column throws.
                throw new ArgumentException($"Value of type {value.GetType()} is not compatible with " +
                    $"column {column.ColumnName} which requires type {column.DataType}");
            }

            if (column.DataType == typeof(DateTime))
            {
                // We only allow UTC dates
                if (((DateTime)value).Kind != DateTimeKind.Utc)
                {
                    throw new InvalidOperationException($"DateTime values must be using Kind.Utc");
                }
            }

            row[column.ColumnName] = value;
        }

        /// <summary>
        /// Replays queued rows in FIFO order. An exception from one queued row stops the replay,
        /// surfaces in whichever call is flushing, and leaves later rows queued.
        /// </summary>
        private void FlushPendingRows()
        {
            lock (dataLock)
            {
                while (pendingRows.TryDequeue(out CachedRowData rowData))
                {
                    AddOrUpdateRowInLock(rowData.Timestamp, rowData.Source, rowData.CellValues, rowData.AllowRowUpdate);
                }
            }
        }

        /// <summary>
        /// Events are raised on the calling thread with no lock held.
        /// </summary>
        protected void NotifyNewData(bool isLive) => NewData?.Invoke(this, new NewDataEventArgs(isLive));

        protected void NotifyComplete(Exception ex = null) => Complete?.Invoke(this, new CompleteEventArgs(ex));

        protected void NotifyLiveDataError(Exception ex) => NotifyLiveDataError(ex.Message);

        /// <summary>
        /// Logs the error before notifying subscribers.
        /// </summary>
        protected void NotifyLiveDataError(string error)
        {
            Log.Error($"Live data error from '{Name}'. {error}");
            LiveDataError?.Invoke(this, new DataErrorEventArgs(error));
        }
    }
}
