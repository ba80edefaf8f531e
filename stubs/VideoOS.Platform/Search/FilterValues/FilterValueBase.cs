// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VideoOS.Platform.Search.FilterValues
{
    /// <summary>
    /// One value of a filter. Changed is raised whenever it changes.
    /// </summary>
    public abstract class FilterValueBase
    {
        public event EventHandler Changed;

        internal void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class DoubleFilterValue : FilterValueBase
    {
        private double value;

        public double Value
        {
            get { return value; }
            set
            {
                this.value = value;
                OnChanged();
            }
        }
    }

    public class DoubleRangeFilterValue : FilterValueBase
    {
        private double low;
        private double high;

        public double Low
        {
            get { return low; }
            set
            {
                low = value;
                OnChanged();
            }
        }

        public double High
        {
            get { return high; }
            set
            {
                high = value;
                OnChanged();
            }
        }
    }

    public class StringFilterValue : FilterValueBase
    {
        private string text;

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                OnChanged();
            }
        }
    }

    /// <summary>
    /// The ids picked from a list.
    /// </summary>
    public class SelectionFilterValue : FilterValueBase
    {
        private List<Guid> selectedIds = new List<Guid>();

        public IReadOnlyCollection<Guid> SelectedIds => selectedIds.AsReadOnly();

        public void SetSelectedIds(IEnumerable<Guid> ids)
        {
            selectedIds = new List<Guid>(ids);
            OnChanged();
        }
    }

    /// <summary>
    /// The regions drawn, one per camera at most.
    /// </summary>
    public class RegionSelectionFilterValue : FilterValueBase
    {
        public RegionSelectionFilterValue()
        {
            var selections = new ObservableCollection<RegionSelection>();
            selections.CollectionChanged += (sender, e) => OnChanged();
            Selections = selections;
        }

        public IList<RegionSelection> Selections { get; }
    }

    /// <summary>
    /// A license plate entered in the host's vehicle filter.
    /// </summary>
    public class LicensePlateFilterValue
    {
        internal LicensePlateFilterValue(string licensePlate)
        {
            LicensePlate = licensePlate;
        }

        public string LicensePlate { get; }
    }
}
