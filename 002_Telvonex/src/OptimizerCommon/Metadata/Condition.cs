/*
 * Tests one named item of a metadata event against a list of accepted strings, with options for
 * substring matching and case-insensitive comparison. The single-value constructor wraps its value
 * in a one-element list, so both constructors share one path.
 */
using System.Collections.Generic;

namespace Telvonex.OptimizerCommon.Metadata
{
    internal class Condition
    {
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

        public string Name { get; }
        public List<string> Value { get; }
        public bool PartialMatch { get; }
        public bool IgnoreCase { get; }

        /// <summary>
        /// Returns true as soon as any item with this Name holds any accepted value in the way the
        /// options allow; a null holder, or no item with that name, gives false.
        /// </summary>
        public bool MatchAny(SimpleItemList itemHolder)
        {
            if (itemHolder != null)
            {
                foreach (var item in itemHolder.Items)
                {
                    if (item.Name == Name)
                    {
                        // Name is compared ordinally with ==, so IgnoreCase affects only the value
                        // comparison.
                        var compareType = IgnoreCase ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal;
                        foreach (var valueItem in Value)
                        {
                            int index = item.Value.IndexOf(valueItem, compareType); // Using this overload to be able to control case sensitivity.
                            // Without PartialMatch, a value counts only at the start of the item's
                            // value: "ABC" matches "ABC123" at index 0 but not "XABC" at index 1.
                            if (index == 0)
                            {
                                return true; // No need to check the rest.
                            }

                            // With PartialMatch any position counts, so "XABC" matches too; an
                            // index of -1 means the value was not found.
                            if (PartialMatch && index >= 0)
                            {
                                return true; // No need to check the rest.
                            }
                        }
                    }
                }
            }

            return false;
        }
    }
}
