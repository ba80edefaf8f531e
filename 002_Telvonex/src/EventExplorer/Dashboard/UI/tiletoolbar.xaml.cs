using System;
using System.Windows;
using System.Windows.Controls;
using Telvonex.OptimizerCommon.UI.Wpf.Controls;

namespace Telvonex.EventExplorer.Dashboard.UI {
  /// <summary>
  /// Interaction logic to the tile toolbar control.
  /// </summary>
  public partial class TileToolbar : UserControl {

    #region Constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="UI.TileToolbar"/> class.
    /// </summary>
    public TileToolbar() {
      InitializeComponent();
    }
    #endregion

    #region Events
    /// <summary>
    /// Fired when the export to PNG menu item is clicked.
    /// </summary>
    public event EventHandler ExportToPng;

    /// <summary>
    /// Fired when the copy to clipboard menu item is clicked.
    /// </summary>
    public event EventHandler CopyToClipboard;

    /// <summary>
    /// Event handler for when the Copy To Clipboard menu item is clicked.
    /// </summary>
    void CopyToClipboard_Click(object sender, RoutedEventArgs e) {
      // The toolbar itself is passed as sender so the tile can read the toolbar's DataContext; the
      // routed event args are forwarded unchanged, and nothing happens when no handler is
      // attached.
      CopyToClipboard?.Invoke(this, e);
    }

    /// <summary>
    /// Event handler for when the Export Chart as PNG item is clicked.
    /// </summary>
    void ExportToPng_Click(object sender, RoutedEventArgs e) {
      // Same pattern as the clipboard handler: sender is this toolbar, and a click with no
      // subscriber is ignored.
      ExportToPng?.Invoke(this, e);
    }
    #endregion
  }
}
