/*
 * Builds category series where each distinct x value becomes a labeled slot on the axis. The
 * constructor collects the sorted distinct labels from the data. GetSeries maps each row's label
 * to its position in that list, and GetXAxis shows the same list with long names shortened. Rows
 * whose label was not seen at construction become default points.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

using System.Linq;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.SeriesProviders
{
    using Data;
    using Data.Charts;
    using LiveChartsCore;
    using LiveChartsCore.SkiaSharpView;

    [Localizable(false)]
    class LabeledPointSeriesProvider : ISeriesProvider
    {
        private readonly IList<string> labels   = new List<string>();

        private TransformedColumn x, y;
        private readonly Type seriesType;

        public LabeledPointSeriesProvider(TransformedColumn x, TransformedColumn y, Type seriesType, List<DataRow> data)
        {
            this.x = x;
            this.y = y;
            this.seriesType = seriesType.MakeGenericType(typeof(LabeledPoint));

            // Labels are x values converted to strings, ordered by the default string comparer and
            // de-duplicated. A label's index in this list is its x position.
            labels = data.Select(row => row[x.Key].ToString()).OrderBy(label => label).Distinct().ToList();
        }

        public Axis GetXAxis()
        {
            return new Axis()
            {
                Labels          = labels.Select(l => l.Length > 30 ? l.Substring(0, 28) + "..." : l).ToList(),
                LabelsRotation  = 0,
                ForceStepToMin  = true,
                MinStep         = 1,
                ShowSeparatorLines = false,
                MinLimit        = -0.5,
                MaxLimit        = labels.Count - 0.5
            };
        }

        public Axis GetYAxis()
        {
            return new Axis()
            {
                MinLimit        = y.Properties.IsPositive ? 0 : (double?)null,
                ShowSeparatorLines = true,
                ForceStepToMin  = false
            };
        }

        public ISeries GetSeries(IEnumerable<DataRow> rows)
        {
            // Sorting by the string form matches the label order, so points come out in axis
            // order.
            rows = rows.OrderBy(row => row[x.Key].ToString());

            ISeries result = seriesType.GetConstructor(Type.EmptyTypes).Invoke(null) as ISeries;
            result.Values = rows.Select(row =>
            {
                // Field<string> requires the x column to hold strings, whereas the labels were
                // built with ToString.
                string label = row.Field<string>(x.Key);
                double metric = row.Field<double>(y.Key);

                if( !this.labels.Contains(label) ) // test die and the series nulls can cause labels to be out of bound, just return default
                {
                    return new LabeledPoint();
                }

                // IndexOf is a linear scan, so the cost per row grows with the number of distinct
                // labels.
                return new LabeledPoint(this.labels.IndexOf(label), metric, label);
            }).ToList();

            return result;
        }
    }
}
