/*
 * Holds the ten-colour data palettes for the dark and light chart themes, built from opaque RGB
 * values.
 */
using LiveChartsCore.Drawing;

namespace Telvonex.EventExplorer.Dashboard.UI.Util
{
  internal static class ColorPalettes
  {
    /// <summary>
    /// Each read builds a new array, so callers may modify their copy freely; both palettes list
    /// the same ten colours in the same order.
    /// </summary>
    public static LvcColor[] DarkPalette { get => [
        RGB(71, 85, 209),
        RGB(237, 106, 90),
        RGB(100, 216, 181),
        RGB(255, 209, 102),
        RGB(155, 108, 182),
        RGB(139, 171, 62),
        RGB(60, 122, 232),  
        RGB(239, 71, 111),    
        RGB(225, 228, 75),    
        RGB(233, 123, 190)]; 
    }

    public static LvcColor[] LightPalette { get => [
        RGB(71, 85, 209),
        RGB(237, 106, 90),
        RGB(100, 216, 181),
        RGB(255, 209, 102),
        RGB(155, 108, 182),
        RGB(139, 171, 62),
        RGB(60, 122, 232),  
        RGB(239, 71, 111),    
        RGB(225, 228, 75),    
        RGB(233, 123, 190)];
    }

    /// <summary>
    /// Alpha is fixed at 255, so every palette colour is fully opaque.
    /// </summary>
    private static LvcColor RGB(byte r, byte g, byte b) => LvcColor.FromArgb(255, r, g, b);
  }
}
