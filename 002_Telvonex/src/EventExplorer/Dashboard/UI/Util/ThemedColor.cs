using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.UI;
using System.Windows.Media;

namespace Telvonex.EventExplorer.Dashboard.UI.Util
{
    /// <summary>
    /// A class representing some <see cref="Color"/>, for all supported theme hints.
    /// </summary>
    internal class ThemedColor
    {
        private Color colorDark;
        private Color colorLight;

        public ThemedColor(Color color, ColorHint colorHint = ColorHint.None, bool useInPalette = true)
            : this(color, color, colorHint, useInPalette)
        {
        }

        /// <summary>
        /// A colour can differ by theme, and the one-colour constructor uses the same colour for
        /// both themes.
        /// </summary>
        public ThemedColor(Color colorDark, Color colorLight, ColorHint colorHint = ColorHint.None, bool useInPalette = true)
        {
            this.colorDark = colorDark;
            this.colorLight = colorLight;
            ColorHint = colorHint;
            UseInPalette = useInPalette;
        }

        public ColorHint ColorHint { get; }

        /// <summary>
        /// Whether or not we should consider this color for the palette.
        /// </summary>
        public bool UseInPalette { get; }

        public Color GetColor(ThemeHint theme)
        {
            switch (theme)
            {
                // An unrecognised theme falls back to the light colour.
                default:
                case ThemeHint.Light:
                    return colorLight;
                case ThemeHint.Dark:
                    return colorDark;
            }
        }

        public LiveChartsCore.Drawing.LvcColor GetLvcColor(ThemeHint theme)
        {
            var color = GetColor(theme);
            // Alpha is always fully opaque here, so any alpha in the stored colour is dropped.
            return LiveChartsCore.Drawing.LvcColor.FromArgb(0xff, color.R, color.G, color.B);
        }

        public override int GetHashCode()
        {
            // Equality compares the dark and light colours only,
            // and hint and palette flag play no part. For example, the same dark and light pair
            // with different hints compares equal.
            return colorDark.GetHashCode() + 17 * colorLight.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // A null argument or a foreign object returns false.
            return obj is ThemedColor other && other.colorDark == colorDark && other.colorLight == colorLight;
        }
    }
}
