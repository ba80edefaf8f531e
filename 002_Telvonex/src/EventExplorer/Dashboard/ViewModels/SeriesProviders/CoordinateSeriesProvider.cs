/*
 * Builds a chart series of numeric x/y points from data rows. The series class is chosen by the
 * caller as an open generic type. The axes derive only from column properties: the y axis starts
 * at zero for positive-only metrics.
 */
using System;
using System.Data;
using System.Linq;

using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using System.Collections.Generic;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.SeriesProviders
{
    using LiveChartsCore.SkiaSharpView;

    class CoordinateSeriesProvider : ISeriesProvider
    {
        private readonly Type seriesType;

        private TransformedColumn y, x;

        public CoordinateSeriesProvider(TransformedColumn x, TransformedColumn y, Type seriesType)
        {
            this.x = x;
            this.y = y;
            // Closes the open generic series type over ObservablePoint, for example LineSeries<>
            // becomes LineSeries<ObservablePoint>.
            this.seriesType = seriesType.MakeGenericType(typeof(ObservablePoint));
        }

        public Axis GetXAxis()
        {
            return new Axis()
            {
                ShowSeparatorLines = false
            };
        }

        public Axis GetYAxis()
        {
            return new Axis()
            {
                MinLimit = y.Properties.IsPositive ? 0 : (double?)null,
                ShowSeparatorLines = true,
                ForceStepToMin = false
            };
        }

        public ISeries GetSeries(IEnumerable<DataRow> rows)
        {
            // Rows are sorted by x so points are added in x order, which keeps line series from
            // doubling back.
            rows = rows.OrderBy(row => row[x.Key]);

            // The closed series type must have a public parameterless constructor.
            ISeries result = seriesType.GetConstructor(Type.EmptyTypes).Invoke(null) as ISeries;
            result.Values = rows.Select(row => new ObservablePoint(row.Field<double>(x.Key), row.Field<double>(y.Key))).ToList();

            return result;
        }
    }
}
