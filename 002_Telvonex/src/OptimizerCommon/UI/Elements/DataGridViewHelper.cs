using System.Windows.Forms;

namespace Telvonex.OptimizerCommon.UI.Elements
{
    /// <summary>
    /// Colours a grid from a theme.
    /// </summary>
    internal class DataGridViewHelper
    {
        public void ApplyStyles(ref DataGridView grid, Theme theme, bool styleHeaders)
        {
            grid.BackgroundColor = theme.BackColor;
            grid.GridColor = theme.BorderColor;
            grid.DefaultCellStyle.BackColor = theme.BackColor;
            grid.DefaultCellStyle.ForeColor = theme.ForeColor;
            if (styleHeaders)
            {
                grid.EnableHeadersVisualStyles = false;
                grid.ColumnHeadersDefaultCellStyle.BackColor = theme.BackColor;
                grid.ColumnHeadersDefaultCellStyle.ForeColor = theme.ForeColor;
            }
        }
    }
}
