// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System.Windows.Controls;
using VideoOS.Platform.Search.FilterValues;

namespace VideoOS.Platform.Search
{
    /// <summary>
    /// A WPF control editing one filter value. The host sets FilterValue, then calls Init; Close
    /// before dropping it.
    /// </summary>
    public class SearchFilterEditControl : UserControl
    {
        public FilterValueBase FilterValue { get; internal set; }

        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }
    }
}
