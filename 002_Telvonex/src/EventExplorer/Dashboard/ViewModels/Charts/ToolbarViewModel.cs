/*
 * Supplies the state behind one dashboard chart's toolbar: visibility of icons and menu items,
 * filter tooltip texts, and commands. Edit, clone and delete are not done here; each sends a
 * WeakReferenceMessenger message that carries the chart's description id. PNG export goes through
 * a DashboardExportService that this class creates and disposes. The OnPropertyChanged override
 * re-raises the derived visibility properties whenever loading, error, info or export state
 * changes. Maximize and data-availability state raise their own dependents explicitly.
 * UpdateTimeInfo should be called before a file export, because the export passes whatever time
 * info was last stored.
 */
using System;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.Messages;
using Telvonex.EventExplorer.Dashboard.Services;
using Telvonex.EventExplorer.Dashboard.ViewModels.Time;
using Telvonex.EventExplorer.Dashboard.Data.Charts;
using System.Windows;
using System.Security.Permissions;
using System.Net.Security;
using System.Runtime.Versioning;
using System.Windows.Media.Imaging;
using System.Windows.Input;

namespace Telvonex.EventExplorer.Dashboard.ViewModels.Charts
{
  internal class ToolbarViewModel : ObservableObject, IDisposable
  {
    /// <summary>
    /// Starts true, so the error and info icons and the export items stay hidden until a caller
    /// sets IsLoading to false.
    /// </summary>
    bool isLoading = true;
    readonly DashboardExportService dashboardExportService;
    bool isMaximized;
    bool isExportingImage;
    bool hasLiveError;
    Data.Charts.Chart chart;
    bool dataNotAvailable;
    TimeInfo timeInfo;

    public ToolbarViewModel(Data.Charts.Chart chart)
    {
      this.chart = chart;
      // The three filter texts are read once from the chart here and are get-only, so later
      // changes to the chart's data sources or time range are not reflected.
      FilterTextDataSources = GetFilterTextDataSources();
      FilterTextDataSourcesType = GetFilterTextDataSourcesType();
      FilterTextTimeRange = GetFilterTextTimeRange();
      dashboardExportService = new DashboardExportService();
    }

    public event EventHandler IsMaximizedChanged;
    public event EventHandler IsExportingChanged;
    public ICommand ToggleIsMaximizedCommand => new RelayCommand(() =>
    {
      IsMaximized = !IsMaximized;
      // The setter has already raised its property notifications by the time listeners get
      // IsMaximizedChanged.
      IsMaximizedChanged?.Invoke(this, EventArgs.Empty);
    });
    public ICommand ExportToCsvCommand { get; set; }
    public ICommand EditChartCommand => new RelayCommand(() =>
    {
      WeakReferenceMessenger.Default.Send(new EditChartMessage(chart.ChartDescriptionId));
    });
    public ICommand CloneChartCommand => new RelayCommand(() =>
    {
      WeakReferenceMessenger.Default.Send(new CloneChartMessage(chart.ChartDescriptionId));
    });
    public ICommand DeleteChartCommand => new RelayCommand(() =>
    {
      WeakReferenceMessenger.Default.Send(new DeleteChartMessage(chart.ChartDescriptionId));
    });


    public bool IsExportingImage
    {
      get => isExportingImage;
      set
      {
        // SetProperty returns false when the value is unchanged, so IsExportingChanged fires only
        // on a real transition.
        if (SetProperty(ref isExportingImage, value))
        {
          IsExportingChanged?.Invoke(this, EventArgs.Empty);
        }
      }
    }
    public bool IsMaximized
    {
      get => isMaximized;
      set
      {
        SetProperty(ref isMaximized, value);
        // Raised even when the value did not change, because the OnPropertyChanged override does
        // not cover IsMaximized.
        OnPropertyChanged(nameof(MaximizeMenuItemVisibility));
      }
    }
    public bool IsLoading
    {
      get => isLoading;
      set => SetProperty(ref isLoading, value);
    }
    public bool HasLiveError
    {
      get => hasLiveError;
      set => SetProperty(ref hasLiveError, value);
    }
    public string InfoText => chart.InfoText;
    public string FilterTextDataSourcesType { get; }
    public string FilterTextDataSources { get; }
    public string FilterTextTimeRange { get; }
    /// <summary>
    /// Recomputed on every read and never announced, so views pick up changes only when a dependent
    /// visibility is re-raised for another reason.
    /// </summary>
    public bool HasErrorChart => chart.FilteredComponents.Any(fc => fc.Component is ErrorChart ec && ec.ErrorKind != ChartErrorKind.None);
    public Visibility ErrorIconVisibility => HasLiveError && !IsLoading ? Visibility.Visible : Visibility.Collapsed;
    public Visibility InfoIconVisibility => string.IsNullOrEmpty(InfoText) || IsLoading || IsExportingImage ? Visibility.Collapsed : Visibility.Visible;
    public Visibility FilterIconVisibility => (string.IsNullOrEmpty(FilterTextDataSources) && string.IsNullOrEmpty(FilterTextTimeRange)) || IsExportingImage ? Visibility.Collapsed : Visibility.Visible;
    public Visibility MenuVisibility => IsExportingImage ? Visibility.Collapsed : Visibility.Visible;
    public Visibility MaximizeMenuItemVisibility => IsMaximized || dataNotAvailable || HasErrorChart ? Visibility.Collapsed : Visibility.Visible;
    public Visibility ExportMenuItemsVisibility => dataNotAvailable || IsLoading || HasErrorChart ? Visibility.Collapsed : Visibility.Visible;
    public Visibility EditChartVisibility => !chart.IsEditable || IsMissingChartTemplate() ? Visibility.Collapsed : Visibility.Visible;
    public Visibility CloneChartVisibility => !chart.IsEditable || IsMissingChartTemplate() ? Visibility.Collapsed : Visibility.Visible;
    public Visibility DeleteChartVisibility => !chart.IsEditable ? Visibility.Collapsed : Visibility.Visible;

    public void UpdateDataNotAvailable(bool dataNotAvailable)
    {
      // The override does not watch this field, so both of its dependent visibilities are raised
      // by hand.
      this.dataNotAvailable = dataNotAvailable;
      OnPropertyChanged(nameof(MaximizeMenuItemVisibility));
      OnPropertyChanged(nameof(ExportMenuItemsVisibility));
    }

    public void UpdateTimeInfo(TimeInfo timeInfo)
    {
      this.timeInfo = timeInfo;
    }

    public void ExportChartAsPngToClipboard(BitmapSource chartViewBitmapSource)
    {
      dashboardExportService.ExportAsPngToClipboard(chartViewBitmapSource);
    }

    public void ExportChartAsPngToFile(BitmapSource chartViewBitmapSource)
    {
      // timeInfo stays null until UpdateTimeInfo has run, and that null is passed through to the
      // export service.
      dashboardExportService.ExportAsPngToFile(chartViewBitmapSource, chart.Title, timeInfo);
    }

    #region IDisposable

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// No finalizer is declared, so only the disposing branch does any work.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        dashboardExportService.Dispose();
      }
    }

    #endregion IDisposable

    protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);
      // None of the re-raised names appear in this condition, so the nested calls cannot recurse.
      // InfoText is only computed, so it reaches this check only if something raises its name
      // explicitly.
      if (e.PropertyName == nameof(HasLiveError) ||
          e.PropertyName == nameof(InfoText) ||
          e.PropertyName == nameof(IsLoading) ||
          e.PropertyName == nameof(IsExportingImage))
      {
        // These are property changed events to do with binding changes in the user interface only.
        OnPropertyChanged(nameof(ErrorIconVisibility));
        OnPropertyChanged(nameof(InfoIconVisibility));
        OnPropertyChanged(nameof(FilterIconVisibility));
        OnPropertyChanged(nameof(MenuVisibility));
        OnPropertyChanged(nameof(ExportMenuItemsVisibility));
      }
    }

    private string GetFilterTextDataSourcesType()
    {
      // The label comes from the first data source's type alone; for a type whose NameTitle is "T"
      // the result is "T:".
      if (chart.DataSources is not null && chart.DataSources.Count > 0)
      {
        var dst = new DataSourceTypeFactory();
        var type = dst.GetType(chart.DataSources.First().Type);
        return type.NameTitle + ":";
      }
      return string.Empty;
    }

    private string GetFilterTextDataSources()
    {
      // Ten or more sources collapse into a count, for example 12 and the type's NameInline. Fewer
      // sources give their names one per line, and the text starts with a line break.
      if (chart.DataSources is not null && chart.DataSources.Count >= 10)
      {
        var dst = new DataSourceTypeFactory();
        var type = dst.GetType(chart.DataSources.First().Type);
        return $"{chart.DataSources.Count} {type.NameInline}";
      }
      else if (chart.DataSources is not null && chart.DataSources.Count > 0)
      {
        return Environment.NewLine + string.Join(Environment.NewLine, chart.DataSources.Select(ds => ds.Name));
      }
      return string.Empty;
    }

    private string GetFilterTextTimeRange()
    {
      // A null description or a kind of None gives an empty string, and FilterIconVisibility then
      // depends on the data-source text.
      if (chart.TimeRangeDescription is not null && chart.TimeRangeDescription.KindDescription.Kind != TimeRangeKind.None)
      {
        var rangeKind = chart.TimeRangeDescription.KindDescription.Kind;
        // Any kind without a matching entry in ChartOptions falls back to an empty name.
        var timeKind = TimeInfoViewModel.ChartOptions.FirstOrDefault(vm => vm.Kind == rangeKind)?.Name ?? string.Empty;
        if (rangeKind == TimeRangeKind.Absolute)
        {
          // An Absolute range has to carry both AbsoluteFrom and AbsoluteTo, or reading .Value
          // throws; both ends are shown in local time.
          timeKind = $"{chart.TimeRangeDescription.AbsoluteFrom!.Value.ToLocalTime()} - {chart.TimeRangeDescription.AbsoluteTo!.Value.ToLocalTime()}";
        }
        return timeKind;
      }
      return string.Empty;
    }

    private bool IsMissingChartTemplate()
    {
      // ErrorKind is tested as flags, so the template flag hides edit and clone even when it is
      // combined with other errors, while delete depends only on IsEditable.
      return chart.FilteredComponents.Any(fc => fc.Component is ErrorChart ec && ec.ErrorKind.HasFlag(ChartErrorKind.ChartTemplateNotFound));
    }
  }
}
