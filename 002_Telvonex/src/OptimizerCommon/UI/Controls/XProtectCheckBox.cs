using System.Windows.Forms;

namespace Telvonex.OptimizerCommon.UI.Controls
{
    /// <summary>
    /// A check box in the client's colours.
    /// </summary>
    internal class XProtectCheckBox : CheckBox, ISupportTheme
    {
        public void ApplyTheme(Theme theme)
        {
            BackColor = theme.BackColor;
            ForeColor = theme.ForeColor;
        }
    }
}
