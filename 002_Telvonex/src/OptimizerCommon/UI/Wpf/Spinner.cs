using System.Windows.Controls;

namespace Telvonex.OptimizerCommon.UI.Wpf
{
    /// <summary>
    /// Shows that work is in progress.
    /// </summary>
    public class Spinner : ProgressBar
    {
        public Spinner()
        {
            IsIndeterminate = true;
            Width = 100;
            Height = 6;
        }
    }
}
