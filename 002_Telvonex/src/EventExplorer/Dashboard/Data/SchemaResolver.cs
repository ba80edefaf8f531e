using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Transforms;

namespace Telvonex.EventExplorer.Dashboard.Data
{
	[System.ComponentModel.Localizable(false)]
	internal static class SchemaResolver
	{
		/// <summary>
		/// Walk every column in every pass and fail on the first column that sums a state
		/// without a temporal group column or can't resolve its result type - so misconfigured
		/// pipelines surface as SchemaExceptions before the data is transformed.
		/// </summary>
		/// <param name="passes">The transform passes of the resulting chart.</param>
		public static void Resolve(IEnumerable<TransformPass> passes)
		{
			foreach (var pass in passes)
			{
				// Summing a state is only lossless when every row still holds one level,
				// which is the case once a time column is part of the pass's group columns.
				var timed = pass.GroupColumns.Any(c => c.Properties.IsTemporal);

				foreach (var column in pass.SummaryColumns)
				{
					// Checked before the result types, so a state aggregation error is reported
					// ahead of a type error.
					if (SumsAStateWithoutTime(column, timed))
					{
						throw new SchemaException("Cannot additively aggregate state column '"
							+ column.OriginalColumn.Name
							+ "' without a temporal group column (would double-count a level over time).");
					}
				}

				foreach (var column in pass.AllColumns)
				{
					try
					{
						// Accessing ResultColumn walks the transform chain and
						// validates the types along the way.
						var c = column.ResultColumn;
					}
					catch (System.Exception ex)
					{
						throw new SchemaException(ex);
					}
				}
			}
		}


		/// <summary>
		/// Would this column apply an extensive window function to a state column
		/// while no temporal group column splits the partitions?
		/// </summary>
		private static bool SumsAStateWithoutTime(TransformedColumn column, bool passHasTemporalGroup)
		{
			var lostTimeGroup = !passHasTemporalGroup;
			ColumnDefinition current = column.OriginalColumn;

			foreach (ITransform transform in column.Transforms)
			{
				// Only window transforms are checked.
				if (transform is WindowTransform window)
				{
					// Is a state level ever summed?
					if (window.Function.IsExtensive && current.Properties.IsState && lostTimeGroup)
					{
						return true;
					}

					// Only passes without a time group reach this. Once a window reduces rows,
					// each row again holds one level, so later sums are allowed.
					if (window.ReducesRows && !passHasTemporalGroup)
					{
						lostTimeGroup = false;
					}
				}

				// Project through the transform so a later sum sees the renamed column. A state
				// column is renamed intact, so the walk still reaches it.
				current = transform.Project(current);
			}

			return false;
		}
	}
}
