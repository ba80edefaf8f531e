using System.Windows;
using System.Windows.Controls;

namespace Telvonex.OptimizerCommon.UI.Wpf.Controls
{
    /// <summary>
    /// A combo box drawn without a border.
    /// </summary>
    public class BorderlessComboBox : ComboBox
    {
        public BorderlessComboBox()
        {
            BorderThickness = new Thickness(0);
        }
    }
}
