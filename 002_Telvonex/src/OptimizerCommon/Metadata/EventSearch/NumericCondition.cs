/*
 * A rule condition that passes when an item of the given name holds a number within a closed
 * range.
 */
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

        /// <summary>
        /// True when any item with this name parses, in the invariant culture, to a value between
        /// the limits inclusive; e.g. limits 10 to 20 accept "10" and "20.0" but not "20.1".
        /// Unparsable values, other names and a null holder do not match.
        /// </summary>
        public bool MatchAny(SimpleItemList itemHolder)
        {
            if (itemHolder != null)
            foreach (var item in itemHolder.Items)
                {
                    if (item.Name == Name && double.TryParse(item.Value, NumberStyles.Any,
                                                            CultureInfo.InvariantCulture, out var value) &&
                        value >= LowerLimit && value <= UpperLimit)
                        return true;
                }

            return false;
        }
    }
}
