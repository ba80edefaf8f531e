/*
 * A chart point with optional X and Y values and a text label. Each setter raises change
 * notifications through ObservableObject, so bindings see updates.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LiveChartsCore.Kernel;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.SeriesProviders
{
    internal class LabeledPoint : ObservableObject, IChartEntity
    {
        public LabeledPoint()
        {
        }

        public LabeledPoint(double? x, double? y, string label)
        {
            X = x;
            Y = y;
            Label = label;
        }

        private double? x;
        public double? X
        {
            get { return x; }
            set { SetProperty(ref x, value); }
        }


        private double? y;
        public double? Y
        {
            get { return y; }
            set { SetProperty(ref y, value); }
        }


        private string label;
        public string Label
        {
            get { return label; }
            set { SetProperty(ref label, value); }
        }

        public ChartEntityMetaData MetaData { get; set; }

        /// <summary>
        /// Reports Coordinate.Empty unless both X and Y are set. Setting it maps the secondary
        /// value to X and the primary value to Y.
        /// </summary>
        public Coordinate Coordinate
        {
            get => X != null && Y != null ? new Coordinate(X.Value, Y.Value) : Coordinate.Empty;
            set
            {
                X = value.SecondaryValue;
                Y = value.PrimaryValue;
            }
        }
    }
}
