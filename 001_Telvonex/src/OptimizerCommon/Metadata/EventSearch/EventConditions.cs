/*
 * Implements two ICondition tests that scan a SimpleItemList for items with a given name and
 * report whether any such item's value passes. One checks a numeric range and the other checks a
 * set of strings. Both return false for a null list and stop at the first passing item.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Telvonex.OptimizerCommon.Metadata.EventSearch
{
    internal class NumericCondition : ICondition
    {
        public NumericCondition(string name, double lowerLimit, double upperLimit)
        {
            Name = name;
            LowerLimit = lowerLimit;
            UpperLimit = upperLimit;
        }

        public string Name { get; }
        public double LowerLimit { get; }
        public double UpperLimit { get; }

        public bool MatchAny(SimpleItemList itemHolder)
        {
            if (itemHolder != null)
            {
                foreach (SimpleItem item in itemHolder.Items)
                {
                    // Bounds are inclusive and the text is parsed with the invariant culture, so
                    // with limits 10 and 20 the value "20" matches and "20.5" does not. Text that
                    // fails to parse is skipped rather than failing the whole condition.
                    if (item.Name == Name
                        && double.TryParse(item.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out double value)
                        && value >= LowerLimit && value <= UpperLimit)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    internal class StringCondition : ICondition
    {
        /// <summary>
        /// Wraps the single value in a one-element list, so both constructors end up using the same
        /// list-based matching.
        /// </summary>
        public StringCondition(string name, string value, bool partialMatch = false, bool ignoreCase = false)
                                                                         : this(name, new List<string>() { value }, partialMatch, ignoreCase)
        {
        }

        public StringCondition(string name, List<string> valueList, bool partialMatch = false, bool ignoreCase = false)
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

        public bool MatchAny(SimpleItemList itemHolder)
        {
            if (itemHolder != null)
            {
                foreach (SimpleItem item in itemHolder.Items)
                {
                    if (item.Name == Name)
                    {
                        var stringComparison = IgnoreCase ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal;
                        foreach (string valueItem in Value)
                        {
                            int match = item.Value.IndexOf(valueItem, stringComparison);
                            // An index of 0 means the item value starts with the candidate, and
                            // that is accepted even without PartialMatch. Candidate "Car" matches
                            // "CarMoving" at index 0, while "RedCar" gives index 3 and matches
                            // only when PartialMatch is set.
                            if (match == 0)
                            {
                                return true;
                            }
                            if (PartialMatch && match >= 0)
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
