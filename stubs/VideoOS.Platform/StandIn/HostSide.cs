// Stand-in for the video management host's client SDK: stand-in only, what the host part (a
// harness such as ClientHost, or a test) does that a plug-in cannot.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VideoOS.Platform.Client;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.Errors;
using VideoOS.Platform.Search.FilterCategories;
using VideoOS.Platform.Search.FilterValues;

namespace VideoOS.Platform.StandIn
{
    /// <summary>
    /// The host's side of the plug-in interfaces: showing view items, and running searches.
    /// </summary>
    public static class HostSide
    {
        /// <summary>
        /// The plug-in a view item shows, when it was put in its view with
        /// ViewAndLayoutItem.InsertViewItemPlugin; otherwise null.
        /// </summary>
        public static ViewItemPlugin GetViewItemPlugin(Item viewItem)
        {
            return viewItem.ViewItemPlugin;
        }

        /// <summary>
        /// Gives the manager the view item's Properties as its properties (SetProperty writes to
        /// them) and calls PropertiesLoaded.
        /// </summary>
        public static void LoadProperties(ViewItemManager manager, Item viewItem)
        {
            manager.Properties = viewItem.Properties;
            manager.PropertiesLoaded();
        }

        public static SearchScope NewSearchScope()
        {
            return new SearchScope();
        }

        /// <summary>
        /// The filters a search agent offers in its category.
        /// </summary>
        public static IEnumerable<SearchFilter> GetFilters(SearchFilterCategory category)
        {
            return category == null ? Enumerable.Empty<SearchFilter>() : category.Filters.ToList();
        }

        /// <summary>
        /// The user's values for one filter (made with the filter's CreateValue); no values makes
        /// the filter inactive.
        /// </summary>
        public static void SetFilterValues(SearchDefinition definition, SearchFilter filter, IEnumerable<FilterValueBase> values)
        {
            definition.SearchCriteria.SetFilterValues(filter, values);
        }

        /// <summary>
        /// The license plates entered in the host's vehicle filter.
        /// </summary>
        public static void SetLicensePlates(SearchDefinition definition, IEnumerable<string> licensePlates)
        {
            definition.SearchCriteria.LicensePlates.Clear();
            definition.SearchCriteria.LicensePlates.AddRange(licensePlates.Select(p => new LicensePlateFilterValue(p)));
        }

        /// <summary>
        /// Runs a search on the calling thread, until the definition returns. Each batch of
        /// results and each error of the session is handed on as the definition fires it. The
        /// plug-in takes sort orders 2 and 4 as ascending.
        /// </summary>
        public static void Search(
            SearchDefinition definition,
            Guid sessionId,
            DateTime from,
            DateTime to,
            IEnumerable<Item> items,
            SearchSortOrder sortOrder,
            Action<IEnumerable<SearchResultData>> resultsReady,
            Action<CustomSearchError> errorOccurred,
            CancellationToken cancellationToken)
        {
            definition.ResultsReady = (session, results) =>
            {
                if (session == sessionId)
                {
                    resultsReady?.Invoke(results);
                }
            };
            definition.ErrorOccurred = (session, error) =>
            {
                if (session == sessionId)
                {
                    errorOccurred?.Invoke(error);
                }
            };
            var input = new SearchInput { SessionId = sessionId, From = from, To = to, Items = items, SortOrder = sortOrder };
            definition.RunSearch(input, cancellationToken);
        }
    }
}
