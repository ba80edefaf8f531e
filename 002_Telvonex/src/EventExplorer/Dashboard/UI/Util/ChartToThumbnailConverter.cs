/*
 * Picks a dashboard thumbnail image for a chart, based on the first filtered component whose
 * placement is Primary. That component's runtime type, and for cartesian charts its visualization
 * type, selects a name that becomes a key into a freshly initialized ChartThumbnails resource set.
 * When no case matches or the key is absent, an empty DrawingImage is returned. The converter
 * works one way only.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using Telvonex.EventExplorer.Properties;
using Telvonex.EventExplorer.Dashboard.UI.Styles;
using Telvonex.EventExplorer.Dashboard.Data.Charts;

namespace Telvonex.EventExplorer.Dashboard.UI.Util {

  /// <summary>
  /// Used to return chart thumbnail.
  /// </summary>
  [Localizable(false)]
  internal class ChartToThumbnailConverter : IValueConverter {

    #region Methods : public
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      string thumbnailName = null;
      // The thumbnail resources are created and initialized on every call, so each conversion
      // looks keys up in a fresh instance.
      ChartThumbnails thumbnails = new ChartThumbnails();
      thumbnails.InitializeComponent();
      Chart chartValue = value as Chart;
      if(chartValue != null) {
        // The null-conditional access leaves primaryComponent null when no filtered component is
        // Primary, so no branch below matches and the empty image is returned.
        ChartComponent primaryComponent = chartValue.FilteredComponents.FirstOrDefault(fc => fc.Component.Placement == ChartPlacement.Primary)?.Component;
        if(primaryComponent is PieChart) {
          thumbnailName = "Pie";
        }
        else if(primaryComponent is CartesianChart chart) {
          // Cartesian visualization types other than these five leave thumbnailName null.
          if(chart.VisualizationType == VisualizationType.Bar || chart.VisualizationType == VisualizationType.Column)
            thumbnailName = "BarChart";
          else if(chart.VisualizationType == VisualizationType.Line || chart.VisualizationType == VisualizationType.Area)
            thumbnailName = "Area";
          else if(chart.VisualizationType == VisualizationType.Histogram)
            thumbnailName = "Histogram";
        }
        else if(primaryComponent is TableChart || primaryComponent is ListChart) {
          thumbnailName = "Table";
        }
        else if(primaryComponent is BigNumber) {
          thumbnailName = "Number";
        }
        // For example, a pie chart gives "ThumbnailPie". The null check below stops a bare
        // "Thumbnail" key from being looked up when nothing matched.
        string resourceKey = "Thumbnail" + thumbnailName;
        if(thumbnailName != null && thumbnails.Contains(resourceKey))
          return thumbnails[resourceKey];
      }
      // This is the fallback for a non-Chart value, no primary component, an unmatched type or a
      // missing resource key, so bindings always receive an image.
      return new DrawingImage();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      // Conversion back from an image to a chart is not supported.
      throw new NotImplementedException();
    }
    #endregion
  }
}
