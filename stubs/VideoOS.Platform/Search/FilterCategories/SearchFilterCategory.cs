// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System.Collections.Generic;
using System.Drawing;

namespace VideoOS.Platform.Search.FilterCategories
{
    /// <summary>
    /// A group of filters shown together.
    /// </summary>
    public abstract class SearchFilterCategory
    {
        internal List<SearchFilter> Filters { get; } = new List<SearchFilter>();
    }

    /// <summary>
    /// A category of the plug-in's own filters, under its name and icon.
    /// </summary>
    public class OtherSearchFilterCategory : SearchFilterCategory
    {
        public OtherSearchFilterCategory(string name, Icon icon, IEnumerable<SearchFilter> filters)
        {
            if (filters != null)
            {
                Filters.AddRange(filters);
            }
        }
    }
}
