/*
 * Maps a chart object directly to an icon from a freshly initialized Icons resource set. The
 * chart's runtime type, and for cartesian charts its visualization type, chooses an identifier
 * that is prefixed with "TemplateIcon" to form the resource key. Unlike the thumbnail converter,
 * it also recognizes ErrorChart. Any unmatched value or missing key yields an empty DrawingImage,
 * and ConvertBack is not supported.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Telvonex.EventExplorer.Properties;
using Telvonex.EventExplorer.Dashboard.UI.Customize.Charts;
using Telvonex.EventExplorer.Dashboard.Data.Charts;

namespace Telvonex.EventExplorer.Dashboard.UI.Util {

  /// <summary>
  /// Used to return icon correlating to chart of specified type.
  /// </summary>
  [Localizable(false)]
  internal class ChartTypeToIconConverter : IValueConverter {
    /// <summary>
    /// Converts chart type to icon.
    /// </summary>
    /// <returns>The icon.</returns>
    /// <param name="value">Chart.</param>
    /// <param name="targetType">The target type.</param>
    /// <param name="parameter">Parameter.</param>
    /// <param name="culture">Culture.</param>
    public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture) {
      // This stays null for any value that is not one of the chart types below, including null
      // itself.
      string chartIdentifier = null;
      // Find correct icon corresponding to chart type
      if(value is PieChart) {
        chartIdentifier = "Pie";
      }
      else if(value is CartesianChart chart) {
        // Bar and Column share one icon, and Line and Area share another. Any other visualization
        // type leaves the identifier null.
        if(chart.VisualizationType == VisualizationType.Bar || chart.VisualizationType == VisualizationType.Column)
          chartIdentifier = "Bar";
        else if(chart.VisualizationType == VisualizationType.Line || chart.VisualizationType == VisualizationType.Area)
          chartIdentifier = "Line";
        else if(chart.VisualizationType == VisualizationType.Histogram)
          chartIdentifier = "Histogram";
      }
      else if(value is TableChart || value is ListChart) {
        chartIdentifier = "Table";
      }
      else if(value is BigNumber) {
        chartIdentifier = "Number";
      }
      else if(value is ErrorChart) {
        // Error charts get their own icon here, while the thumbnail converter has no case for
        // them.
        chartIdentifier = "Error";
      }
      // The icon resources are created and initialized again on every conversion.
      Icons icons = new Icons();
      icons.InitializeComponent();
      // For example, a Column cartesian chart gives "Bar" and the key "TemplateIconBar". The null
      // check below stops a bare "TemplateIcon" key from being used.
      string key = "TemplateIcon" + chartIdentifier;
      if(chartIdentifier != null && icons.Contains(key)) {
        return icons[key];
      }
      // This empty image is returned both when no chart type matched and when the built key is
      // missing from the resources.
      return new DrawingImage();
    }


    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      // Conversion back from an icon to a chart type is not supported.
      throw new NotImplementedException();
    }
  }
}
