using System;
using System.Windows;
using Telvonex.EventExplorer.Dashboard.UI.Util;
using Telvonex.EventExplorer.Dashboard.ViewModels.Charts;
using Telvonex.OptimizerCommon.Tracking;

namespace Telvonex.EventExplorer.Dashboard.UI {
  /// <summary>
  /// Interaction logic to the TileView control. Used to render a dashboard tile representing a query.
  /// </summary>
  public partial class TileView {

    #region Constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="Telvonex.EventExplorer.Dashboard.UI.TileView"/> class.
    /// </summary>
    public TileView() {
      InitializeComponent();
      DataContextChanged += TileView_DataContextChanged;
    }
    #endregion

    #region Methods : private
    /// <summary>
    /// Invoked when the view model is changed
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event arguments.</param>
    void TileView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
      // Only a ChartViewModel whose primary component does not stretch gets the centred layout;
      // any other or null DataContext falls through to the full-width layout.
      if(DataContext is ChartViewModel chartviewModel && !chartviewModel.PrimaryComponentVM.StretchToFillWidth) {
        // Centred layout: two equal star columns around an Auto middle column split the spare
        // width evenly on both sides of the chart.
        this.ChartComponentContainer.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
        this.ChartComponentContainer.ColumnDefinitions[1].Width = GridLength.Auto;
        this.ChartComponentContainer.ColumnDefinitions[2].Width = new GridLength(1, GridUnitType.Star);
      }
      else {
        // Full-width layout: the middle star column takes all remaining width and the Auto side
        // columns collapse when empty.
        this.ChartComponentContainer.ColumnDefinitions[0].Width = GridLength.Auto;
        this.ChartComponentContainer.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
        this.ChartComponentContainer.ColumnDefinitions[2].Width = GridLength.Auto;
      }
    }

    /// <summary>
    /// Invoked when exporting to clipboard
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event arguments.</param>
    void TileToolbar_CopyToClipboard(object sender, EventArgs e) {
      try {
        // The toolbar's DataContext must be a ToolbarViewModel; otherwise viewModel is null and
        // the resulting exception is caught and tracked below.
        ToolbarViewModel viewModel = (sender as FrameworkElement).DataContext as ToolbarViewModel;
        // The flag is set before the whole tile is captured so bindings on it can change the
        // rendered image; if the export throws, it stays true.
        viewModel.IsExportingImage = true;
        viewModel.ExportChartAsPngToClipboard(ImageUtils.GetBitMapSource(this));
        viewModel.IsExportingImage = false;
      }
      catch(Exception ex) {
        // Failures are tracked rather than rethrown, so a failed copy leaves the dashboard
        // running.
        Tracker.Instance.TrackException(ex, "Error when exporting chart to clipboard");
      }
    }

    /// <summary>
    /// Invoked when exporting as PNG
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event arguments.</param>
    void TileToolbar_ExportToPng(object sender, EventArgs e) {
      try {
        ToolbarViewModel viewModel = (sender as FrameworkElement).DataContext as ToolbarViewModel;
        // Same ordering as the clipboard path: the flag wraps the capture of this tile, and an
        // exception skips the reset.
        viewModel.IsExportingImage = true;
        viewModel.ExportChartAsPngToFile(ImageUtils.GetBitMapSource(this));
        viewModel.IsExportingImage = false;
      }
      catch(Exception ex) {
        Tracker.Instance.TrackException(ex, "Error when exporting chart to PNG file");
      }
    }
  }
  #endregion
}
