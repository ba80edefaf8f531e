using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using Telvonex.EventExplorer.Dashboard.Data.Filters;
using Telvonex.EventExplorer.Dashboard.Data.Transforms;
using Telvonex.EventExplorer.Dashboard.DataProviders;
using Telvonex.EventExplorer.Dashboard.DataSources;

namespace Telvonex.EventExplorer.Dashboard.Services
{
	/// <summary>
	/// The data transformation service.
	/// 
	/// Dashboard charts never directly request data from the data store. Instead, they
	/// construct an <see cref="FilteredChartComponent"/> and pass it to an instance of
	/// this service, along with the current time range and a collection of data sources from
	/// the dashboard's event filter.
	/// </summary>
	/// <remarks>
	/// To describe the process from the bottom up:
	///
	/// (1) The data provider returns rows, filtered by the pre filters, the time range
	///     and the data sources.
	/// (2) The transform passes are resolved and unused columns are removed.
	/// (3) For each pass, optionally sort the entries along the temporal dimension.
	///     See <see cref="TransformedColumn.Properties"/>
	/// (4) Iterate over each group column in the pass and apply its transforms
	/// (5) Iterate over each summary column in the pass and apply its transforms
	/// (6) Fill gaps in state time series
	/// (7) Apply the post filters
	/// </remarks>
	internal class DataTransformationService : IDataTransformationService
	{
		/// <summary>
		/// The instance of data provider which will actually return the data
		/// </summary>
		private readonly IFilteredDataProvider dataProvider;


		/// <summary>
		/// Construct a new data transformation service which wraps the given
		/// <paramref name="dataProvider"/> and applies local transformations.
		/// </summary>
		/// <param name="dataProvider">The instance of the data provider to wrap providing data</param>
		public DataTransformationService(IFilteredDataProvider dataProvider)
		{
			// Provider events are forwarded with their original sender. The lambdas read the
			// service's own events at raise time, so handlers added later still get them.
			dataProvider.Complete += (o, e) => Complete?.Invoke(o, e);
			dataProvider.NewData += (o, e) => NewData?.Invoke(o, e);
			dataProvider.LiveDataError += (o, e) => LiveDataError?.Invoke(o, e);
			this.dataProvider = dataProvider;
		}
		
		
		/// <inheritdoc />
		public event EventHandler<CompleteEventArgs> Complete;

		
		/// <inheritdoc />
		public event EventHandler<NewDataEventArgs> NewData;

		
		/// <inheritdoc />
		public event EventHandler<DataErrorEventArgs> LiveDataError;


		/// <inheritdoc />
		public DataProviderCapabilities DataProviderCapabilities => dataProvider.Capabilities;


		/// <inheritdoc />
		public Guid DataProviderId => dataProvider.Id;


		/// <inheritdoc />
		public DataTable GetTransformedData(FilteredChartComponent filteredChartComponent, TimeInfo timeInfo, IList<IDataSource> dataSources)
		{
			// Translate eligible filters into DataTable filters
			var filters = filteredChartComponent.Filters
				.Where(f => f.FilterType == FilterType.Pre)
				.ToList();
			
			// The time range and data sources always become pre filters, even when the chart
			// defines no filters of its own.
			filters.Add(new TimeRangeFilter(timeInfo.TimeRanges));
			filters.Add(new DataSourceFilter(dataSources));

			var chart = filteredChartComponent.Component;
			var data = dataProvider.GetFilteredData(filters);
			
			// The default pass is built from the chart's own group, coordinate and metric columns
			// and always runs last, after any explicit passes.
			var passes = chart.TransformPasses.ToList();
			passes.Add(CreateDefaultPass(chart));
			// Throws SchemaException on a misconfigured pass before any rows are touched.
			SchemaResolver.Resolve(passes);

			// Must follow Resolve and see every pass. A column needed only by a later pass would
			// otherwise be dropped.
			data = RemoveUnusedColumns(data, passes);
			
			foreach (var pass in passes)
			{
				data = SortRowsIfRequired(data, pass);

				foreach (var groupColumn in pass.GroupColumns)
				{
					groupColumn.ApplyTransforms(ref data);
				}

				foreach (var summaryColumn in pass.SummaryColumns)
				{
					summaryColumn.ApplyTransforms(ref data);
				}
				
				// Runs after the summaries, because gap filling reads the aggregated summary
				// values.
				FillGapsInTimeSeries(pass, ref data);

				if (data.Columns.Contains(BaseTransform.GroupColumn.Key))
				{
					// The helper group column is removed after each pass, so the next pass and the
					// caller never see it.
					data.Columns.Remove(data.Columns[BaseTransform.GroupColumn.Key]);
				}
			}
			
			// Post filters
			var postFilters = filteredChartComponent.Filters
				.Where(f => f.FilterType == FilterType.Post);

			return FilterData(data, postFilters);
		}


		/// <summary>
		/// Companion to <see cref="DataProperties.RequiresTemporalSorting"/>, which
		/// sorts data by timestamp if required.  This should be invoked before transforms are used
		/// on the data.
		/// <see cref="DataTable"/> is documented to preserve order internally.
		/// </summary>
		private DataTable SortRowsIfRequired(DataTable data, TransformPass transformPass)
		{
			if (!transformPass.AllColumns.Any(c => c.Properties.RequiresTemporalSorting))
			{
				return data;
			}

			// An empty filter expression selects all rows, sorted ascending by the timestamp
			// column. That column must survive RemoveUnusedColumns, which is why DateTime columns
			// are kept.
			var importRows = data.Select(string.Empty, BaseDataProvider.TimestampColumn.Key);
			
			// Clone copies only the schema. Importing in sorted order gives a table whose row
			// order is the time order.
			var clone = data.Clone();
			foreach (var row in importRows)
			{
				clone.ImportRow(row);
			}

			return clone;
		}

		 
		/// <summary>
		/// Removes any columns which are not used by a transform pass.  This is 
		/// noteworthy because the source database may possibly include extension columns
		/// which are not applicable to a particular data source type (i.e, columns for
		/// access control events in camera archives).  Timestamp columns are kept when
		/// a column requires temporal sorting.
		/// </summary>
		/// <param name="data">The query filtered dataset</param>
		/// <param name="transformPasses">The transform pass, to which the input data columns are mapped</param>
		/// <returns>The input <paramref name="data"/> but with columns removed.</returns>
		private DataTable RemoveUnusedColumns(DataTable data, List<TransformPass> transformPasses)
		{
			// Clear the primary key so that its columns can be removed.
			data.PrimaryKey = null;

			var columns = transformPasses
				.SelectMany(tp => tp.AllColumns)
				.Select(c => c.OriginalColumn.Key)
				.Distinct();

			var needsTemporalColumn = transformPasses
				.SelectMany(tp => tp.AllColumns)
				.Any(c => c.Properties.RequiresTemporalSorting);

			// Turn this into a list so we have a copy of the collection
			// while enumerating it.
			var dataColumns = data.Columns
				.Cast<DataColumn>()
				.ToList();

			foreach (var col in dataColumns)
			{
				// When any column needs temporal sorting, every DateTime column is kept, not only
				// the timestamp column.
				if (columns.Contains(col.ColumnName) ||
				    needsTemporalColumn && col.DataType == typeof(DateTime))
				{
					continue;
				}
				
				data.Columns.Remove(col);
			}

			return data;
		}


		/// <summary>
		/// Applies filters to data.
		/// </summary>
		/// <param name="data">The query filtered dataset</param>
		/// <param name="filters">Post-transform pass filters</param>
		/// <returns>The input <paramref name="data"/> but with rows removed.</returns>
		private DataTable FilterData(DataTable data, IEnumerable<IFilter> filters)
		{
			if (filters == null || !filters.Any())
			{
				return data;
			}

			// A row is removed if any one filter rejects it, so all post filters must match for a
			// row to stay.
			var denyRows = data.AsEnumerable()
				.Where(row => filters.Any(f => !f.IsMatch(row)))
				.ToList(); // Force evaluation so the enumerator doesn't break...
			
			foreach (var row in denyRows)
			{
				data.Rows.Remove(row);
			}

			return data;
		}


		// Many of the charts don't need partial aggregation passes per-data-provider,
		// so this method constructs a default transform pass from the group, coordinate
		// and metric columns of the chart.
		private TransformPass CreateDefaultPass(ChartComponent chart)
		{
			var pass = new TransformPass();
			
			var group = (chart as IHasGroups)?.Group;
			var x = (chart as IHasXCoordinate)?.X;
			var y = (chart as IHasYCoordinate)?.Y;
			var metric = (chart as IHasMetric)?.Metric;
			
			// The group column comes before x and y. Transforms run in this order, so changing it
			// changes the output.
			if (group != null)   pass.GroupColumns.Add(group);
			if (x != null)       pass.GroupColumns.Add(x);
			if (y != null)       pass.GroupColumns.Add(y);
			if (metric != null)  pass.SummaryColumns.Add(metric); 

			return pass;
		}


		/// <summary>
		/// Fills gaps in state time series.  For every combination of the non-temporal group
		/// values that is missing at a time step but was present at the preceding time step,
		/// a synthetic row is added.  State columns carry over the preceding value, other
		/// summary columns get zero if they have a true zero and no value otherwise.
		/// </summary>
		/// <param name="data">Filtered and transformed data.</param>
		/// <param name="pass">The transform pass we're using to get this data.</param>
		private void FillGapsInTimeSeries(TransformPass pass, ref DataTable data)
		{
			// If this isn't time series data, don't bother.
			var temporalColumn = pass.GroupColumns.FirstOrDefault(col => col.Properties.IsTemporal);
			if (temporalColumn == null)
			{
				return;
			}
			
			// If we're filling gaps in a stat chart, don't bother.
			if (pass.SummaryColumns.All(c => !c.Properties.IsState))
			{
				return;
			}

			var temporalKey = temporalColumn.Key;
			
			var rows = data.AsEnumerable();
			var nonTemporalGroupColumns = pass.GroupColumns
				.Select(c => c.Key)
				.Where(key => key != temporalKey)
				.ToList();

			var combinations = GetAllGroupCombinations(rows, nonTemporalGroupColumns);

			// Time steps are ordered by their own values, so date values follow time order.
			// Steps are also only those that appear in the data, so a fully empty step is never
			// added.
			var timeGroups = rows
				.GroupBy(r => r[temporalKey])
				.OrderBy(g => g.Key);

			IList<DataRow> precedingTimeStep = null;
			IList<DataRow> currentTimeStep = null;

			foreach (var grouping in timeGroups)
			{
				precedingTimeStep = currentTimeStep;
				currentTimeStep = grouping.ToList();
				
				foreach (var combo in combinations)
				{
					// Find a matching group key
					var preceding = precedingTimeStep?.FirstOrDefault(row => combo.All(kvp => row[kvp.Key].Equals(kvp.Value)));
					var current = currentTimeStep.FirstOrDefault(row => combo.All(kvp => row[kvp.Key].Equals(kvp.Value)));

					// Only combinations present in the step just before are filled. A synthetic
					// row counts as preceding for the next step, so a missing combination is
					// carried forward until it shows up again.
					if (current == null && preceding != null)
					{
						var syntheticState = data.NewRow();
						
						// Copy over or assign default synthetic values.
						//
						foreach (var summaryColumn in pass.SummaryColumns)
						{
							// Example: a state of 3 at 10:00 and no row at 10:05 gives 3 at 10:05.
							// A count column with a true zero gets 0.0; any other column gets
							// DBNull.
							syntheticState[summaryColumn.Key] = summaryColumn.Properties.IsState
								? preceding[summaryColumn.Key]
								: summaryColumn.Properties.HasTrueZero
									? (object)0.0
									: DBNull.Value;
						}

						// Group columns.
						//
						foreach (var groupColumn in nonTemporalGroupColumns)
						{
							syntheticState[groupColumn] = combo[groupColumn];
						}
						
						// Uses the first row's time value, so the synthetic row joins the same
						// time step.
						syntheticState[temporalKey] = currentTimeStep.First()[temporalKey];

						data.Rows.Add(syntheticState);
						// Added to the current step so that the next step sees it as its preceding
						// row.
						currentTimeStep.Add(syntheticState);
					}
				}
			}
		}


		#pragma warning disable CA1502
		
		
		/// <summary>
		/// Helper method to find all combinations of the distinct values of the given
		/// group columns.
		/// </summary>
		/// <param name="rows">Incoming rows to search</param>
		/// <param name="groupColumnKeys">Which dimensional columns to group-by.</param>
		/// <returns>A collection of group key dimensions, and their respective concrete values.  Each collection is a possible partition, given 'rows'.</returns>
		private IEnumerable<Dictionary<string, object>> GetAllGroupCombinations(IEnumerable<DataRow> rows, IEnumerable<string> groupColumnKeys)
		{
			// Starts from one empty dictionary so the first key multiplies out from a single seed.
			// With no keys, the result is one empty combination.
			IEnumerable<Dictionary<string, object>> combinations = new List<Dictionary<string, object>>
			{
				new Dictionary<string, object>()
			};

			foreach (var groupKey in groupColumnKeys)
			{
				var groupValues = rows.Select(r => r[groupKey]).Distinct();
				// Builds a cartesian product. For example, 2 cameras and 3 states give 6
				// combinations, including pairs never seen together in the data.
				combinations = combinations.SelectMany(cg => groupValues.Select(val => new Dictionary<string, object>(cg)
					{
						[groupKey] = val
					}));
			}

			// Materialised here because the deferred query would otherwise be rebuilt on each pass
			// over the combinations.
			return combinations.ToList();
		}


	#pragma warning restore CA1502
	}
}
