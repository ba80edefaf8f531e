using System;
using System.Windows;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.UI.Wpf.Theme
{
    /// <summary>
    /// The theme of the plug-in's WPF views follows the host's theme; registered resource
    /// dictionaries are merged into the application's resources in the variant of that theme.
    /// </summary>
    internal class ThemeHandler
    {
        private ThemeHandler()
        {
        }

        public static ThemeHandler Instance { get; } = new ThemeHandler();

        public event EventHandler ThemeChanged;

        public ThemeHint Theme => ClientControl.Instance.Theme.ThemeType == ThemeType.Dark ? ThemeHint.Dark : ThemeHint.Light;

        public void RegisterThemedResource(ThemedResource resource)
        {
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = resource.GetUri(Theme) });
        }
    }
}
