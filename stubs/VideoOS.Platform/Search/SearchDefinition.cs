// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Collections.Generic;
using System.Threading;
using VideoOS.Platform.Search.Errors;

namespace VideoOS.Platform.Search
{
    /// <summary>
    /// One search: the host sets the criteria, calls Search, and collects what the definition
    /// fires. Search(SearchInput) runs the other Search unless overridden.
    /// </summary>
    public abstract class SearchDefinition
    {
        protected SearchDefinition(SearchScope searchScope)
        {
        }

        public SearchCriteria SearchCriteria { get; } = new SearchCriteria();

        internal Action<Guid, IEnumerable<SearchResultData>> ResultsReady { get; set; }

        internal Action<Guid, CustomSearchError> ErrorOccurred { get; set; }

        public virtual void Close()
        {
        }

        internal void RunSearch(SearchInput searchInput, CancellationToken cancellationToken)
        {
            Search(searchInput, cancellationToken);
        }

        protected virtual void Search(Guid sessionId, DateTime from, DateTime to, IEnumerable<Item> items, CancellationToken cancellationToken)
        {
        }

        protected virtual void Search(SearchInput searchInput, CancellationToken cancellationToken)
        {
            Search(searchInput.SessionId, searchInput.From, searchInput.To, searchInput.Items, cancellationToken);
        }

        protected void FireSearchResultsReadyEvent(Guid sessionId, IEnumerable<SearchResultData> results)
        {
            ResultsReady?.Invoke(sessionId, results);
        }

        protected void FireErrorOccurredEvent(Guid sessionId, CustomSearchError error)
        {
            ErrorOccurred?.Invoke(sessionId, error);
        }
    }

    /// <summary>
    /// What to search: the session, the time range, the cameras and the sort order.
    /// </summary>
    public class SearchInput
    {
        internal SearchInput()
        {
        }

        public Guid SessionId { get; internal set; }

        public DateTime From { get; internal set; }

        public DateTime To { get; internal set; }

        public IEnumerable<Item> Items { get; internal set; }

        public SearchSortOrder SortOrder { get; internal set; }
    }

    /// <summary>
    /// The order results are wanted in. The plug-in names no values; it takes 2 and 4 as
    /// ascending.
    /// </summary>
    public enum SearchSortOrder
    {
    }
}
