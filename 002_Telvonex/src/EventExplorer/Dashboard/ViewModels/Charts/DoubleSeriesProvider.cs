/*
 * Builds the axes and a series for rows whose axis column is not a timestamp. When the axis values
 * are strings, they become category labels. The labels are sorted the same way GetSeries orders
 * the rows, so each label lines up with its value. Points carry only the y value, in that order.
 */
using Telvonex.EventExplorer.Dashboard.Data.Transforms;
using Telvonex.EventExplorer.Dashboard.UI.Util;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using VideoOS.Platform.Live;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Charts
{
    using Axis = LiveChartsCore.SkiaSharpView.Axis;

    internal class DoubleSeriesProvider(string seriesKey, string axisKey, Type seriesType, bool origoZero) : ISeriesProvider
    {
        public Axis GetXAxis(IEnumerable<DataRow> rows)
        {
            // If the values are strings, we want to display them as labels
            if (rows.First()[axisKey].GetType() == typeof(string))
            {
                rows = rows.OrderBy(row => row[axisKey]);
                var labels = rows.Select(d => GetTruncatedString(d.Field<string>(axisKey))).ToList();

                return new Axis
                {
                    Labels = labels,
                    LabelsRotation = 0,
                    ForceStepToMin = true,
                    ShowSeparatorLines = false
                };
            }

            return new Axis();
        }

        public Axis GetYAxis(IEnumerable<DataRow> rows)
        {
            var values = rows.Select(row => row.Field<double>(seriesKey));

            return new Axis
            {
                MinLimit = origoZero ? 0 : (values.Any() ? values.Min() : (double?)null),
                ShowSeparatorLines = true,
                ForceStepToMin = false
            };
        }

        public ISeries GetSeries(IEnumerable<DataRow> rows)
        {
            rows = rows.OrderBy(row => row[axisKey]);

            var series = seriesType.GetConstructor(Type.EmptyTypes).Invoke(null) as ISeries;
            // Values are plain ObservableValue items with no x coordinate, so the x position is
            // the index in the sorted order.
            series.Values = rows.Select(row => new ObservableValue(row.Field<double>(seriesKey))).ToList();

            return series;
        }

        /// <summary>
        /// Example: a 35-character string becomes its first 28 characters plus "...", 31 characters
        /// in all.
        /// </summary>
        private string GetTruncatedString(string s) => s.Length <= 30 ? s : s.Substring(0, 28) + "...";
    }
}
