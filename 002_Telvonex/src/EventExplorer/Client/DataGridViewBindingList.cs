/*
 * Binding list for a results grid that keeps two collections: unfilteredCollection holds every
 * item added, and the visible list holds only the items that pass Filter and fit within PageSize
 * (5000). InsertItem, RemoveItem and ClearItems mirror each change into unfilteredCollection
 * unless suspendUnfilteredCollection is set. UpdateList sets that flag while it rebuilds the
 * visible list from the raw items, which happens whenever Filter is assigned or a sort is applied.
 * Sorting therefore reorders the raw items and filters them again, rather than sorting visible
 * rows in place. Filter has to be assigned before items are added, because InsertItem calls
 * Filter.IsMatch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telvonex.EventExplorer.Client
{
    class DataGridViewBindingList<T> : BindingList<T> where T : LPResult
    {
        #region Constructors

        /// <summary>
        /// Includes items hidden by the filter or dropped by the page limit; RawItems exposes this
        /// list and UpdateList rebuilds the visible rows from it.
        /// </summary>
        readonly List<T> unfilteredCollection = new List<T>();

        public DataGridViewBindingList()
        {
            this.properties = TypeDescriptor.GetProperties(typeof(T), new Attribute[] { new BrowsableAttribute(true) });
        }

        #endregion

        #region Fields

        static readonly int defaultPageSize = 5000;
        [NonSerialized]
        PropertyDescriptorCollection properties;
        PropertyDescriptor sortProperty;
        ListSortDirection sortDirection;
        /// <summary>
        /// True only inside UpdateList, so re-adding raw items doesn't duplicate them in
        /// unfilteredCollection and the Clear call there doesn't empty it.
        /// </summary>
        bool suspendUnfilteredCollection;
        IResultFilter<T> filter;

        #endregion

        #region Properties

        /// <summary>
        /// Counts visible rows only; once 5000 rows are visible, further matching items are kept
        /// only in unfilteredCollection.
        /// </summary>
        public bool IsFull => this.Count >= this.PageSize;
        public int PageSize => defaultPageSize;

        public IResultFilter<T> Filter
        {
            get { return filter; }
            // Every assignment rebuilds the visible rows at once, even if the same filter is
            // assigned again.
            set { filter = value; UpdateList(); }
        }
        public IList<T> RawItems => this.unfilteredCollection;

        protected override ListSortDirection SortDirectionCore => sortDirection;
        protected override PropertyDescriptor SortPropertyCore => sortProperty;
        protected override bool SupportsSortingCore => true;

        #endregion

        #region Methods

        /// <summary>
        /// The new item takes the old item's place in the raw list. A visible old item is then
        /// overwritten if the new item matches the filter and removed otherwise; if the old item
        /// was not visible, the new item is appended when it matches and there is room.
        /// </summary>
        public void ReplaceItem(T oldItem, T newItem)
        {
            bool replaced = false;
            lock (unfilteredCollection)
            {
                if (!suspendUnfilteredCollection)
                {
                    int i = unfilteredCollection.IndexOf(oldItem);
                    if (i >= 0)
                    {
                        unfilteredCollection[i] = newItem;
                        replaced = true;
                    }
                }
            }

            int index = IndexOf(oldItem);
            if (index >= 0)
            {
                if (Filter.IsMatch(newItem))
                {
                    this[index] = newItem;
                }
                else
                {
                    // The raw entry already holds newItem, so RemoveItem normally finds no oldItem
                    // to remove there; newItem stays raw and can reappear when the filter changes.
                    RemoveAt(index);
                }
            }
            else if (!this.IsFull && (Filter.IsMatch(newItem)))
            {
                // When the raw list already has newItem, base.InsertItem skips the override so it
                // isn't recorded twice. Otherwise Add goes through InsertItem, which records it
                // and checks the filter and capacity again.
                if (replaced)
                {
                    base.InsertItem(this.Count, newItem);
                }
                else
                {
                    this.Add(newItem);
                }
            }
        }

        /// <summary>
        /// Turns off change events for the loop and raises a single Reset at the end instead of one
        /// event per item; no Reset is raised if events were already off. InsertItem takes the same
        /// lock again, which works because Monitor locks are reentrant on one thread.
        /// </summary>
        public void AddRange(ICollection<T> elements)
        {
            lock (unfilteredCollection)
            {
                bool oldRaiseListChangedEvents = this.RaiseListChangedEvents;
                this.RaiseListChangedEvents = false;
                foreach (T element in elements)
                {
                    Add(element);
                }
                this.RaiseListChangedEvents = oldRaiseListChangedEvents;
                if (this.RaiseListChangedEvents)
                {
                    this.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, this.sortProperty));
                }
            }
        }

        /// <summary>
        /// With the flag set, Clear keeps the raw list and each Add skips recording, so the visible
        /// list becomes the first 5000 matching raw items in raw order.
        /// </summary>
        private void UpdateList()
        {
            lock (unfilteredCollection)
            {
                suspendUnfilteredCollection = true;
                bool oldRaiseListChangedEvents = this.RaiseListChangedEvents;
                this.RaiseListChangedEvents = false;
                this.Clear();
                foreach (T element in unfilteredCollection)
                {
                    Add(element);
                }
                this.RaiseListChangedEvents = oldRaiseListChangedEvents;
                if (this.RaiseListChangedEvents)
                {
                    this.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, this.sortProperty));
                }
                suspendUnfilteredCollection = false;
            }
        }

        /// <summary>
        /// A Clear from outside empties both lists; during UpdateList only the visible rows go.
        /// </summary>
        protected override void ClearItems()
        {
            lock (unfilteredCollection)
            {
                if (!suspendUnfilteredCollection)
                {
                    unfilteredCollection.Clear();
                }
            }

            base.ClearItems();
        }

        protected override void InsertItem(int index, T item)
        {
            lock (unfilteredCollection)
            {
                if (!suspendUnfilteredCollection)
                {
                    unfilteredCollection.Add(item);
                }

                // Don't add items that doesn't correspond to current filter or overflow
                // hidden items could be added later if the filter changes
                if (!Filter.IsMatch(item)) return; // skip ignored
            }

            // The item is already recorded raw at this point, so a full page only hides it.
            if (!this.IsFull) 
            {
                base.InsertItem(index, item);
            }
        }

        protected override void RemoveItem(int index)
        {
            lock (unfilteredCollection)
            {
                if (!suspendUnfilteredCollection)
                {
                    // Removal is by value, so the first equal raw entry goes; raw and visible
                    // positions differ once the filter hides items.
                    unfilteredCollection.Remove(this.Items[index]);
                }
            }

            base.RemoveItem(index);
        }

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            sortProperty = prop;
            sortDirection = direction;

            // Sorting the raw list before rebuilding applies the page limit to the sorted order:
            // with 8000 matching raw items, the visible 5000 are the first 5000 after the sort.
            unfilteredCollection.Sort(this.Compare);

            UpdateList();
        }

        /// <summary>
        /// The raw list keeps its last sorted order; nothing restores insertion order.
        /// </summary>
        protected override void RemoveSortCore()
        {
            sortDirection = ListSortDirection.Ascending;
            sortProperty = null;
        }

        /// <summary>
        /// Null items or null values come before others in ascending order, and negation puts them
        /// last in descending order: values null, 3, 1 give null, 1, 3 ascending and 3, 1, null
        /// descending. Without a sort property every pair compares equal.
        /// </summary>
        private int Compare(T lhs, T rhs)
        {
            if (this.sortProperty != null)
            {
                var lhsValue = lhs == null ? null : this.sortProperty.GetValue(lhs);
                var rhsValue = rhs == null ? null : this.sortProperty.GetValue(rhs);
                int result;
                if (lhsValue == null && rhsValue == null)
                {
                    result = 0;
                }
                else if (lhsValue == null)
                {
                    result = -1;
                }
                else if (rhsValue == null)
                {
                    result = 1;
                }
                else
                {
                    // Comparer.Default relies on IComparable, so the property's values need to be
                    // comparable with each other.
                    result = Comparer.Default.Compare(lhsValue, rhsValue);
                }
                if (this.sortDirection == ListSortDirection.Descending)
                {
                    result = -result;
                }
                return result;
            }
            else
            {
                return 0;
            }
        }

        #endregion
    }
}
