using System.Windows.Forms;

namespace Telvonex.OptimizerCommon.UI.Controls
{
    /// <summary>
    /// A thin bar that runs while work is going on: Start shows it moving, Stop empties it.
    /// </summary>
    internal class MarqueeBar : ProgressBar
    {
        public void Start()
        {
            Style = ProgressBarStyle.Marquee;
            MarqueeAnimationSpeed = 30;
        }

        public void Stop()
        {
            Style = ProgressBarStyle.Blocks;
            MarqueeAnimationSpeed = 0;
            Value = 0;
        }
    }
}
