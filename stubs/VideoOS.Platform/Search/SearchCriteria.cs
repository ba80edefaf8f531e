// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VideoOS.Platform.Search.FilterValues;

namespace VideoOS.Platform.Search
{
    /// <summary>
    /// The values the user gave each filter, and the license plates given to the host's vehicle
    /// filter.
    /// </summary>
    public class SearchCriteria
    {
        private readonly Dictionary<Guid, List<FilterValueBase>> values = new Dictionary<Guid, List<FilterValueBase>>();

        internal SearchCriteria()
        {
        }

        internal List<LicensePlateFilterValue> LicensePlates { get; } = new List<LicensePlateFilterValue>();

        /// <summary>
        /// Empty when the filter has no values.
        /// </summary>
        public ReadOnlyCollection<FilterValueBase> GetFilterValues(SearchFilter filter)
        {
            lock (values)
            {
                return values.TryGetValue(filter.Id, out var filterValues)
                    ? new List<FilterValueBase>(filterValues).AsReadOnly()
                    : new List<FilterValueBase>().AsReadOnly();
            }
        }

        internal void SetFilterValues(SearchFilter filter, IEnumerable<FilterValueBase> filterValues)
        {
            lock (values)
            {
                values[filter.Id] = new List<FilterValueBase>(filterValues);
            }
        }
    }

    /// <summary>
    /// The host's own vehicle filters.
    /// </summary>
    public static class VehicleSearchFilterCategory
    {
        /// <summary>
        /// The license plates the user entered; empty when none.
        /// </summary>
        public static IEnumerable<LicensePlateFilterValue> GetLicensePlateFilterValue(SearchCriteria criteria)
        {
            return new List<LicensePlateFilterValue>(criteria.LicensePlates);
        }
    }
}
