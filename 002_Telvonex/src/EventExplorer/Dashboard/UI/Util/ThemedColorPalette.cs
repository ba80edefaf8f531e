using Telvonex.EventExplorer.Dashboard.Data;
using System.Collections.Generic;
using System.Windows.Media;

namespace Telvonex.EventExplorer.Dashboard.UI.Util
{
    /// <summary>
    /// The color palette supported by dashboards.
    /// </summary>
    internal class ThemedColorPalette
    {
        /// <summary>
        /// The colors of the palette, in order of preference.
        /// </summary>
        public static IList<ThemedColor> Colors => new List<ThemedColor> {
            new ThemedColor(Color.FromRgb(71, 85, 209), ColorHint.Blue, true),
            new ThemedColor(Color.FromRgb(100, 216, 181), ColorHint.Green, true),
            new ThemedColor(Color.FromRgb(239, 71, 91), ColorHint.Red, true),
            new ThemedColor(Color.FromRgb(255, 209, 102), ColorHint.Yellow, true),
            new ThemedColor(Color.FromRgb(58, 64, 121), useInPalette: true),
            new ThemedColor(Color.FromRgb(249, 136, 105), ColorHint.Orange, true),
            new ThemedColor(Color.FromRgb(178, 213, 142), useInPalette: true),
            new ThemedColor(Color.FromRgb(155, 108, 182), ColorHint.Purple, true),
            new ThemedColor(Color.FromRgb(0, 0, 0), ColorHint.Black, false),
            new ThemedColor(Color.FromRgb(255, 255, 255), ColorHint.White, false),
            new ThemedColor(Color.FromRgb(150, 150, 150), ColorHint.Grey, false),
            new ThemedColor(Color.FromRgb(248, 231, 198), ColorHint.Beige, false),
            new ThemedColor(Color.FromRgb(152, 99, 70), ColorHint.Brown, false)
        };
    }
}
