/*
 * Base for chart template collections: a subclass passes its data provider, whose Id is kept as
 * DataProviderId for its templates, and implements GetTemplates. It also gives shared column
 * definitions. Each column property builds a new TransformedColumn and transform list on every
 * read.
 */
using System;
using System.Collections.Generic;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Transforms;
using Telvonex.EventExplorer.Dashboard.DataProviders;

namespace Telvonex.EventExplorer.Dashboard.Templates.Collections
{
	internal abstract class BaseTemplateCollection : ITemplateCollection
	{
		protected BaseTemplateCollection(IDataProvider dataProvider)
		{
			// Only the provider's Id is kept; the provider instance itself is not retained.
			DataProviderId = dataProvider.Id;
		}

		public abstract IList<ChartTemplate> GetTemplates();

		protected Guid DataProviderId { get; }

		protected TransformedColumn SourceColumn => new(BaseDataProvider.SourceColumn);

		/// <summary>
		/// Counts rows through the index column; NormalizedCountColumn differs only by normalize:
		/// true.
		/// </summary>
		protected TransformedColumn CountColumn =>
			new(BaseDataProvider.IndexColumn, new List<ITransform>
			{
				new SummaryTransform(SummaryFunction.Count),
			});

		protected TransformedColumn NormalizedCountColumn =>
			new(BaseDataProvider.IndexColumn, new List<ITransform>
			{
				new SummaryTransform(SummaryFunction.Count, normalize: true),
			});

		protected TransformedColumn Minutes5Column => new(BaseDataProvider.TimestampColumn, new List<ITransform>
		{
			new TimeBinTransform(TimeBin.Minutes5),
		});

		protected TransformedColumn HoursColumn => new(BaseDataProvider.TimestampColumn, new List<ITransform>
		{
			new TimeBinTransform(TimeBin.Hour),
		});

		/// <summary>
		/// Differs from HoursColumn only by the isPeriodic flag on the same hourly bin.
		/// </summary>
		protected TransformedColumn HoursInADayColumn => new(BaseDataProvider.TimestampColumn, new List<ITransform>
		{
			new TimeBinTransform(TimeBin.Hour, isPeriodic: true),
		});
	}
}
