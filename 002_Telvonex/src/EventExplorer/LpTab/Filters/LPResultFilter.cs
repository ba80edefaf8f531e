/*
 * Holds a fixed set of license-plate search criteria and tests single LPResult values against
 * them, so one filter can be reapplied to many results. IsMatch requires every criterion to pass
 * together. Equality treats the collections as sets, so filters built from the same items in a
 * different order or with repeats count as equal.
 */
using Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate;
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;


namespace Telvonex.EventExplorer.LpTab.Filters
{
    internal class LPResultFilter : IResultFilter<LPResult>, IEquatable<LPResultFilter>
    {
        public string SearchString { get; } = string.Empty;
        public IEnumerable<Item> MetadataItems { get; } = new List<Item>();
        public Direction Direction { get; } = Direction.Any;
        public IEnumerable<LicensePlateListType> ListTypes { get; } = new List<LicensePlateListType>();
        public IEnumerable<Guid> Sites { get; } = new List<Guid>();

        public LPResultFilter(
            string searchString,
            IEnumerable<Item> metadataItems,
            Direction direction,
            IEnumerable<LicensePlateListType> listTypes,
            IEnumerable<Guid> sites,
            bool filterOnLists
            )
        {
            SearchString = searchString;
            MetadataItems = metadataItems;
            Direction = direction;
            ListTypes = listTypes;
            Sites = sites;
            FilterOnLists = filterOnLists;
        }

        public bool FilterOnLists { get; }

        public bool Equals(LPResultFilter other)
        {
            // SearchString is compared ordinally and case-sensitively here, although matching
            // ignores case.
            return other != null
                && SearchString.Equals(other.SearchString)
                && other.Direction == Direction
                && AreListsEqual(MetadataItems, other.MetadataItems)
                && AreListsEqual(ListTypes, other.ListTypes)
                && AreListsEqual(Sites, other.Sites)
                && other.FilterOnLists == FilterOnLists;
        }

        public bool IsMatch(LPResult lpResult)
        {
            // An empty MetadataItems rejects every result, because Any on an empty sequence is
            // false. HasFlag passes a result only when all of the result's direction bits are also
            // set in Direction.
            return (
                string.IsNullOrEmpty(SearchString)
                || MatchString(lpResult.LicensePlate)
                )
                && MetadataItems.Any(mi => mi.FQID.Equals(lpResult.MetadataItem.FQID))
                && Direction.HasFlag(lpResult.Direction)
                && (
                    !FilterOnLists
                    || MatchList(lpResult.ListInfo)
                );
        }

        #region Private methods

        private bool AreListsEqual<T>(IEnumerable<T> list1, IEnumerable<T> list2)
        {
            // Set difference in both directions ignores order and duplicates, so {A, A, B} equals
            // {B, A}.
            return !list1.Except(list2).Any()
                && !list2.Except(list1).Any();
        }

        private bool MatchList(List<LpListInfo> listInfo)
        {
            // When both criteria are given, a single active entry must satisfy both at once. When
            // only sites are given, inactive entries also count. With neither, every result
            // passes.
            if (ListTypes.Any() && Sites.Any())
            {
                return listInfo.Any(
                    info => info.Active
                        && ListTypes.Any(lt => lt == info.ListType)
                        && Sites.Any(s => s == info.List.Id));
            }

            if (ListTypes.Any())
            {
                return listInfo.Any(
                    info => info.Active && ListTypes.Any(lt => lt == info.ListType));
            }

            if (Sites.Any())
            {
                return listInfo.Any(
                    info => Sites.Any(s => s == info.List.Id));
            }

            return true;
        }

        private bool MatchString(string text)
        {
            if (text == null)
                return false;

            // This is a case-insensitive substring test, so "ab1" matches "XAB12".
            return text.ToLowerInvariant().Contains(SearchString.ToLowerInvariant());
        }
        #endregion
    }
}
