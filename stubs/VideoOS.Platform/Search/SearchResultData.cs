// Stand-in for the video management host's client SDK: only the members this plug-in calls.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform.Search.Results;

namespace VideoOS.Platform.Search
{
    /// <summary>
    /// One search result: a camera and a time, with properties and shapes loaded on demand.
    /// </summary>
    public abstract class SearchResultData
    {
        private Task<ICollection<ResultProperty>> cachedProperties;

        protected SearchResultData(Guid id)
        {
        }

        public Item Item { get; set; }

        public string Title { get; set; }

        public DateTime BeginTime { get; set; }

        public DateTime EndTime { get; set; }

        public DateTime TriggerTime { get; set; }

        public IEnumerable<Item> RelatedItems { get; set; }

        /// <summary>
        /// GetPropertiesAsync's result, asked for once.
        /// </summary>
        public Task<ICollection<ResultProperty>> GetCachedPropertiesAsync()
        {
            lock (this)
            {
                return cachedProperties ?? (cachedProperties = GetPropertiesAsync(CancellationToken.None));
            }
        }

        protected virtual Task<ICollection<ResultProperty>> GetPropertiesAsync(CancellationToken token)
        {
            return Task.FromResult<ICollection<ResultProperty>>(new List<ResultProperty>());
        }

        [Obsolete]
        protected virtual Task<ICollection<BoundingShape>> GetBoundingShapesAsync(CancellationToken token)
        {
            return Task.FromResult<ICollection<BoundingShape>>(new List<BoundingShape>());
        }

        protected virtual Task<ICollection<BoundingShape>> GetBoundingShapesAsync(DateTime time, CancellationToken token)
        {
            return Task.FromResult<ICollection<BoundingShape>>(new List<BoundingShape>());
        }
    }
}
