/*
 * Checks matching on named simple items: string and numeric conditions on a single item, and an
 * event rule that combines a topic with data conditions. Items builds a one-item list, so each
 * case tests a single name and value.
 */
using System.Collections.Generic;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.EventSearch;
using Xunit;

namespace Telvonex.Tests.OptimizerCommon
{
    public class ConditionTests
    {
        private static SimpleItemList Items(string name, string value) =>
            new SimpleItemList { Items = new List<SimpleItem> { new SimpleItem { Name = name, Value = value } } };

        /// <summary>
        /// These cases cover a prefix match from the start, a partial match that also finds the
        /// text mid-string, and a case mismatch that only ignoreCase accepts.
        /// </summary>
        [Theory]
        [InlineData("ABC123", "ABC", false, false, true)]
        [InlineData("XABC12", "ABC", false, false, false)]
        [InlineData("XABC12", "ABC", true, false, true)]
        [InlineData("abc123", "ABC", false, false, false)]
        [InlineData("abc123", "ABC", false, true, true)]
        public void StringConditionMatchesFromTheStartUnlessPartial(string value, string wanted, bool partial, bool ignoreCase, bool matches)
        {
            Assert.Equal(matches, new StringCondition("text", wanted, partial, ignoreCase).MatchAny(Items("text", value)));
        }

        /// <summary>
        /// The limits of 10 to 30 include both ends: 30 matches, 30.1 does not, and a value that is
        /// not a number never matches.
        /// </summary>
        [Theory]
        [InlineData("12.5", true)]
        [InlineData("30", true)]
        [InlineData("30.1", false)]
        [InlineData("fast", false)]
        public void NumericConditionMatchesInclusiveLimits(string value, bool matches)
        {
            Assert.Equal(matches, new NumericCondition("speed", 10, 30).MatchAny(Items("speed", value)));
        }

        [Fact]
        public void RuleIgnoresInitializedStateAndOtherTopics()
        {
            // The rule's string condition looks for "A". The same data is sent with a Changed
            // operation, with an Initialized operation and under another topic, and only the first
            // is expected to match.
            var rule = new EventRule("r", "topic", dataConditions: new[] { new StringCondition("text", "A") });
            var data = Items("text", "A1");

            Assert.True(rule.Match(new SimpleEvent { Topic = "topic", PropertyOperation = "Changed", Data = data }));
            Assert.False(rule.Match(new SimpleEvent { Topic = "topic", PropertyOperation = "Initialized", Data = data }));
            Assert.False(rule.Match(new SimpleEvent { Topic = "other", PropertyOperation = "Changed", Data = data }));
        }
    }
}
