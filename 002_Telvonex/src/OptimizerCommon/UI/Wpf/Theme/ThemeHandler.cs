using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.UI.Wpf.Theme
{
    /// <summary>
    /// The theme of the plug-in's WPF views follows the host's theme; registered resource
    /// dictionaries are merged into the application's resources in the variant of that theme,
    /// and swapped for the new theme's variant when the host indicates a theme change.
    /// </summary>
    internal class ThemeHandler
    {
        /// <summary>
        /// Each registered resource with the source of its dictionary now merged.
        /// </summary>
        private readonly Dictionary<ThemedResource, Uri> registered = new Dictionary<ThemedResource, Uri>();

        private ThemeHandler()
        {
            EnvironmentManager.Instance.RegisterReceiver(ThemeChangedIndicationHandler, new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication));
        }

        public static ThemeHandler Instance { get; } = new ThemeHandler();

        public event EventHandler ThemeChanged;

        public ThemeHint Theme => ClientControl.Instance.Theme.ThemeType == ThemeType.Dark ? ThemeHint.Dark : ThemeHint.Light;

        public void RegisterThemedResource(ThemedResource resource)
        {
            registered[resource] = resource.GetUri(Theme);
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = registered[resource] });
        }

        private object ThemeChangedIndicationHandler(Message message, FQID destination, FQID source)
        {
            var dictionaries = Application.Current.Resources.MergedDictionaries;
            foreach (var resource in registered.Keys.ToList())
            {
                var index = dictionaries.IndexOf(dictionaries.First(d => d.Source == registered[resource]));
                registered[resource] = resource.GetUri(Theme);
                dictionaries[index] = new ResourceDictionary { Source = registered[resource] };
            }
            ThemeChanged?.Invoke(this, EventArgs.Empty);
            return null;
        }
    }
}
