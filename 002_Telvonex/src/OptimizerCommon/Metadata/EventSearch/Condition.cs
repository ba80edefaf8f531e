/*
 * Tests whether a list of named string items holds an item whose name equals Name and whose value
 * starts with one of the listed values, or also contains one when PartialMatch is set. IgnoreCase
 * switches the comparison between ordinal and ordinal case-insensitive.
 */
using System;
using System.Collections.Generic;
namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    internal class Condition
    {
        public string Name { get; }
        public List<string> Value { get; }
        public bool PartialMatch { get; }
        public bool IgnoreCase { get; }
        /// <summary>
        /// Wraps the single value in a one-element list, so both constructors share the same
        /// matching path.
        /// </summary>
        public Condition(string name, string value, bool partialMatch = false, bool ignoreCase = false)
            : this(name, new List<string> { value }, partialMatch, ignoreCase)
        {
        }
        public Condition(string name, List<string> valueList, bool partialMatch = false, bool ignoreCase = false)
        {
            Name = name;
            Value = valueList;
            PartialMatch = partialMatch;
            IgnoreCase = ignoreCase;
        }
        /// <summary>
        /// Returns false for a null holder, an empty Value list, or when no item has the name.
        /// </summary>
        public bool MatchAny(SimpleItemList itemHolder)
        {
            if (itemHolder != null)
            {
                foreach (SimpleItem item in itemHolder.Items)
                {
                    if (item.Name == Name)
                    {
                        StringComparison comparison = IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
                        foreach (string item2 in Value)
                        {
                            // IndexOf gives the match position, so 0 means a prefix: for the value
                            // "door-open", "door" gives 0 and always matches, while "open" gives 5
                            // and matches only with PartialMatch; an empty search string gives 0
                            // and matches any item with the name.
                            int num = item.Value.IndexOf(item2, comparison);
                            if (num == 0)
                            {
                                return true;
                            }
                            if (PartialMatch && num >= 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
    }
}
