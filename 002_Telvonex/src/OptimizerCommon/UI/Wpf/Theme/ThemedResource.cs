/*
 * Builds pack URIs for a XAML dictionary compiled into a plug-in assembly, choosing the dark or
 * light path by theme hint; ThemeHandler merges dictionaries from these URIs and asks again on
 * each theme change.
 */
using System;
using System.ComponentModel;

namespace Telvonex.OptimizerCommon.UI.Wpf.Theme
{
    /// <summary>
    /// A XAML resource dictionary compiled into a plug-in assembly, with a dark and a light
    /// variant; a single path serves both themes.
    /// </summary>
    [Localizable(false)]
    internal class ThemedResource
    {
        private readonly OptimizerAssembly assembly;
        private readonly string xamlPathDark;
        private readonly string xamlPathLight;

        public ThemedResource(OptimizerAssembly assembly, string xamlPath)
            : this(assembly, xamlPath, xamlPath)
        {
        }

        public ThemedResource(OptimizerAssembly assembly, string xamlPathDark, string xamlPathLight)
        {
            this.assembly = assembly;
            this.xamlPathDark = xamlPathDark;
            this.xamlPathLight = xamlPathLight;
        }

        public Uri GetUri(ThemeHint theme)
        {
            // Only LPV maps to an assembly name; any other value throws
            // ArgumentOutOfRangeException.
            string assemblyName = assembly switch
            {
                OptimizerAssembly.LPV => "Telvonex.EventExplorer",
                _ => throw new ArgumentOutOfRangeException(nameof(assembly))
            };
            return new Uri($"pack://application:,,,/{assemblyName};component/{(theme == ThemeHint.Dark ? xamlPathDark : xamlPathLight)}", UriKind.Absolute);
        }
    }
}
