using System.Windows.Controls;

namespace Telvonex.OptimizerCommon.UI.Wpf.Controls
{
    /// <summary>
    /// A menu item of the plug-in's menus.
    /// </summary>
    public class TelvonexMenuItem : MenuItem
    {
    }
}
