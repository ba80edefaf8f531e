namespace Telvonex.OptimizerCommon.UI.Util
{
    /// <summary>
    /// Conversions between WinForms and WPF colours.
    /// </summary>
    internal static class ColorExtensions
    {
        public static System.Windows.Media.Color ToMediaColor(this System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
