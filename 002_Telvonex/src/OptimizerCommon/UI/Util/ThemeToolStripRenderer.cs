using System.Windows.Forms;

namespace Telvonex.OptimizerCommon.UI.Util
{
    /// <summary>
    /// The renderer of the drop-down menus.
    /// </summary>
    internal static class ThemeToolStripRenderer
    {
        public static ToolStripRenderer Create() => new ToolStripProfessionalRenderer();
    }
}
