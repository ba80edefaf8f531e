/*
 * A rule condition that passes when an item of the given name starts with, or optionally contains,
 * any of a list of values.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    internal class StringCondition : ICondition
    {
        /// <summary>
        /// Wraps the single value in a one-item list.
        /// </summary>
        public StringCondition(string name, string value,
                                 bool partialMatch = false, bool ignoreCase = false)
            : this(name, new List<string> { value }, partialMatch, ignoreCase)
        {
        }

        public StringCondition(string name, List<string> valueList,
                                 bool partialMatch = false, bool ignoreCase = false)
        {
            Name = name;
            Value = valueList;
            PartialMatch = partialMatch;
            IgnoreCase = ignoreCase;
        }

        public string Name { get; }
        public List<string> Value { get; }
        public bool PartialMatch { get; }
        public bool IgnoreCase { get; }

        /// <summary>
        /// Compares with the invariant culture, ignoring case when IgnoreCase is set. Without
        /// PartialMatch a value must sit at the start: for item text "ABC123", "ABC" matches but
        /// "123" needs PartialMatch. An empty value matches any text, since IndexOf returns 0 for
        /// it. Items of other names are skipped, and a null holder gives false.
        /// </summary>
        public bool MatchAny(SimpleItemList itemHolder)
        {
            if (itemHolder != null)
                foreach (var item in itemHolder.Items)
                {
                    if (item.Name == Name)
                    {
                        StringComparison comparison = IgnoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture;
                        foreach (var value in Value)
                        {
                            var i = item.Value.IndexOf(value, comparison);
                            if (i == 0) //0 means none-partial match or at the 0 position
                                return true;
                            if (PartialMatch && i > 0)
                                return true;
                        }
                    }
                }

            return false;
        }
    }
}
