/*
 * Pairs a display name and id with the list of filters they stand for; Empty gives a blank option
 * with an empty id and no filters.
 */
using Telvonex.EventExplorer.Dashboard.Data.Filters;
using System;
using System.Collections.Generic;

namespace Telvonex.EventExplorer.Dashboard.Templates
{
    internal class FilterOption
    {
        public FilterOption(string name, Guid id, IList<IFilter> filters)
        {
            this.Name = name;
            this.Id = id;
            this.Filters = filters;
        }

        /// <summary>
        /// Returns a new instance on every read, and Equals isn't overridden, so two reads are not
        /// equal to each other.
        /// </summary>
        public static FilterOption Empty => new FilterOption(string.Empty, Guid.Empty, new List<IFilter>());

        public string Name { get; }

        public Guid Id { get; }

        public IList<IFilter> Filters { get; }
    }
}
