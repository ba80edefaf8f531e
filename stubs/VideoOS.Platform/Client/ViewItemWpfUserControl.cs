// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System.Windows.Controls;

namespace VideoOS.Platform.Client
{
    /// <summary>
    /// A view item's WPF control. The host calls Init after creating it and Close before dropping
    /// it.
    /// </summary>
    public class ViewItemWpfUserControl : UserControl
    {
        public WindowInformation WindowInformation { get; } = new WindowInformation();

        public bool Maximized { get; set; }

        public virtual bool ShowToolbar => true;

        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }
    }
}
