using System.Drawing;

namespace Telvonex.OptimizerCommon.UI
{
    /// <summary>
    /// Colours handed to ISupportTheme controls.
    /// </summary>
    internal class Theme
    {
        public Color BackColor { get; set; }

        public Color ForeColor { get; set; }

        public Color BorderColor { get; set; }

        public ThemeHint ThemeHint { get; set; }
    }
}
