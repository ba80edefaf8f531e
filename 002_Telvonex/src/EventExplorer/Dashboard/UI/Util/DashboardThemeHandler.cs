/*
 * Keeps a single dashboard theme holder in step with the application theme. Init creates it once
 * and applies the current theme. The constructor subscribes to the global ThemeHandler, so each
 * application theme change picks Dark or Light, updates the LiveCharts defaults and then raises
 * ThemeChanged.
 */
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Util;
using Telvonex.OptimizerCommon.UI.Wpf.Theme;
using LiveChartsCore;
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel;
using System;
using System.ComponentModel;
using LiveChartsCore.SkiaSharpView;

namespace Telvonex.EventExplorer.Dashboard.UI.Util
{
  [Localizable(false)]
  class DashboardThemeHandler
  {
    private static DashboardThemeHandler instance;
    public event EventHandler ThemeChanged;

    public static DashboardThemeHandler Instance
    {
      get
      {
        // Reading Instance before Init throws, so Init must run before any chart or tooltip is
        // created.
        if (instance == null)
          throw new InvalidOperationException("Theme handler must be initialized");
        return instance;
      }
    }

    public ChartTheme CurrentChartTheme { get; private set; }

    public static void Init()
    {
      // Repeated calls do nothing, which keeps a single subscription to the global theme event.
      if (instance != null) return;
      instance = new DashboardThemeHandler();
      instance.ApplyTheme();
    }

    public DashboardThemeHandler()
    {
      ThemeHandler.Instance.ThemeChanged += (o, e) =>
      {
        ApplyTheme();
      };
    }

    private void ApplyTheme()
    {
      if (ThemeHandler.Instance.Theme == ThemeHint.Dark)
        CurrentChartTheme = ChartTheme.Dark;
      else
        CurrentChartTheme = ChartTheme.Light;

      // CurrentChartTheme is set before LiveCharts is configured and before ThemeChanged fires, so
      // both see the new theme.
      LiveCharts
        .Configure(config =>
        {
          ThemeExtensions.UpdateTheme(config);
        });

      ThemeChanged?.Invoke(this, EventArgs.Empty);
    }
  }
}
