/*
 * Turns binned numeric data into bar series with one labeled category per bin. The constructor
 * validates the x column, reads the bin size from the last numeric bin transform and builds range
 * labels from the largest x value. GetXAxis uses those labels, and GetSeries maps each row to a
 * bin index, so the constructor's data and the rows passed later must share the same column keys.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;

using System.Linq;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.SeriesProviders
{
    using Data;
    using Data.Charts;
    using Data.Transforms;
    using LiveChartsCore;
    using LiveChartsCore.Kernel.Sketches;
    using LiveChartsCore.SkiaSharpView;
    using LiveChartsCore.SkiaSharpView.Drawing;

    [Localizable(false)]
    class HistogramSeriesProvider : ISeriesProvider
    {
        private readonly List<string> labels = new List<string>();

        private readonly TransformedColumn y;
        private readonly TransformedColumn x;
        private readonly Type seriesType;
        private readonly double binSize;

        public HistogramSeriesProvider(TransformedColumn x, TransformedColumn y, Type seriesType, List<DataRow> data)
        {
            this.x = x;
            this.y = y;
            this.seriesType = seriesType.MakeGenericType(typeof(LabeledPoint));

            // Both checks run after the fields are set, so a failing constructor still throws
            // before any labels are built.
            if (!x.Properties.IsBinned)
            {
                throw new ArgumentException("Histograms require binned data");
            }

            if (!x.Properties.IsNumeric)
            {
                throw new ArgumentException("Histograms require a numeric X column");
            }

            // The last bin transform wins if several exist. Last throws when there is none.
            binSize = x.Transforms.OfType<NumericBinTransform>().Last().BinSize;

            // With a maximum x of 95 and a bin size of 10, Ceiling(9.5) gives 10 labels, "0-10"
            // through "90-100". Max throws on empty data. A zero or negative result leaves the
            // empty initial label list.
            int distinctValues = (int)Math.Ceiling(data.Max(row => row.Field<double>(x.Key)) / binSize);
            if (distinctValues > 0)
            {
                this.labels = Enumerable.Range(0, distinctValues)
                    .Select(i => $"{(i * binSize).ToString()}-{((i + 1) * binSize).ToString()}")
                    .ToList();
            }
        }

        public Axis GetXAxis()
        {
            return new Axis()
            {
                Labels = this.labels,
                LabelsRotation = 0,
                ForceStepToMin = true,
                MinStep = 1,
                ShowSeparatorLines = false,
                MinLimit = -0.5,
                MaxLimit = this.labels.Count - 0.5
            };
        }

        public Axis GetYAxis()
        {
            return new Axis()
            {
                MinLimit = 0,
                ShowSeparatorLines = true,
                ForceStepToMin = false
            };
        }

        public ISeries GetSeries(IEnumerable<DataRow> rows)
        {
            rows = rows.OrderBy(row => row[x.Key]);

            IBarSeries result = seriesType.GetConstructor(Type.EmptyTypes).Invoke(null) as IBarSeries;
            // Unlimited bar width lets bars fill their slot so adjacent bins touch like a
            // histogram.
            result.MaxBarWidth = double.MaxValue;
            result.Values = rows.Select(row =>
            {
                // An x of 37 with a bin size of 10 floors to index 3, labeled "30-40". An x
                // exactly at the top edge, such as 100 with ten labels, gives index 10.
                int labelIndex = (int)Math.Floor(row.Field<double>(x.Key) / this.binSize);
                double metric = row.Field<double>(y.Key);

                if (labelIndex < 0 || this.labels.Count <= labelIndex) // test die and the series nulls can cause labels to be out of bound, just return default
                {
                    return new LabeledPoint();
                }

                return new LabeledPoint(labelIndex, metric, labels[labelIndex]);
            }).ToList();

            return result;
        }
    }
}
