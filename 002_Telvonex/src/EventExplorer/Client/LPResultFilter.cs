using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Client
{
    /// <summary>
    /// A filter for plate results; Equals is used to tell whether the filter changed.
    /// </summary>
    internal class LPResultFilter : IResultFilter<LPResult>, IEquatable<LPResultFilter>
    {
        #region properties

        public string SearchString { get; } = string.Empty;
        public IEnumerable<Item> MetadataItems { get; } = new List<Item>();
        public Direction Direction { get; } = Direction.Any;
        public IEnumerable<LicensePlateListType> ListTypes { get; } = new List<LicensePlateListType>();
        public IEnumerable<Guid> Sites { get; } = new List<Guid>();

        public bool FilterOnLists { get; }
        #endregion

        public LPResultFilter(string searchString, IEnumerable<Item> metadataItems, Direction direction, IEnumerable<LicensePlateListType> listTypes, IEnumerable<Guid> sites, bool filterOnLists)
        {
            SearchString = searchString;
            MetadataItems = metadataItems;
            Direction = direction;
            ListTypes = listTypes;
            Sites = sites;
            FilterOnLists = filterOnLists;
        }

        /// <summary>
        /// A null or non-equal argument gives false. SearchString must not be null here or Equals
        /// throws.
        /// </summary>
        public bool Equals(LPResultFilter other)
        {
            // Note that we cannot use an EqualityComparer since using custom EqualityComparer on a BindingList
            // makes the list immutable ie we no longer can add or remove objects from the list...

            if (other == null)
            {
                return false;
            }

            // List comparisons ignore order and duplicates, so {A, B} equals {B, A, A}.
            return SearchString.Equals(other.SearchString) && other.Direction == Direction && 
               AreListsEqual(MetadataItems, other.MetadataItems) && AreListsEqual(ListTypes, other.ListTypes) && 
               AreListsEqual(Sites, other.Sites) && other.FilterOnLists == FilterOnLists;
        }

        /// <summary>
        /// A result matches only if its metadata item is among MetadataItems; an empty camera
        /// selection matches nothing.
        /// </summary>
        public bool IsMatch(LPResult lpResult)
        {
            // Direction is treated as flags, so Any must hold every direction bit for HasFlag to
            // pass.
            return (string.IsNullOrEmpty(SearchString) || MatchString(lpResult.LicensePlate)) && MetadataItems.Any(mi => mi.FQID.Equals(lpResult.MetadataItem.FQID)) &&
                   Direction.HasFlag(lpResult.Direction) && 
                   (!FilterOnLists || MatchList(lpResult.ListInfo));
        }

        private bool AreListsEqual<T>(IEnumerable<T> list1, IEnumerable<T> list2)
        {
            return !list1.Except(list2).Any() && !list2.Except(list1).Any();
        }

        /// <summary>
        /// With both list types and sites given, one list entry must satisfy both. With neither
        /// given, everything matches. A chosen list alone counts only where the plate is on it.
        /// </summary>
        private bool MatchList(List<LpListInfo> listInfo)
        {
            if (ListTypes.Any() && Sites.Any())
            {
                return listInfo.Any(info => ListTypes.Any(lt => lt == info.ListType) && Sites.Any(s => s == info.Id));
            }

            if (ListTypes.Any())
            {
                return listInfo.Any(info => ListTypes.Any(lt => lt == info.ListType));
            }

            return !Sites.Any() || listInfo.Any(info => info.ListType != LicensePlateListType.None && Sites.Any(s => s == info.Id));
        }

        private bool MatchString(string text)
        {
            // Case-insensitive substring match; a null plate never matches a non-empty search.
            return text != null && text.ToLowerInvariant().Contains(SearchString.ToLowerInvariant());
        }
    }
}
