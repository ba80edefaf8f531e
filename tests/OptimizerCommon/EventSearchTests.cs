/*
 * Runs the event searchers over recorded metadata from a TestSite and checks which events they
 * report. Search subscribes to OnMatch, starts a search of the site's metadata device over the
 * given range and blocks on the task, so the list is complete when it returns. T0 anchors every
 * packet time, and each range starts one second before T0 so that the first packet falls inside
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.EventSearch;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.OptimizerCommon.Metadata.Source;
using Telvonex.OptimizerCommon.Util.Data;
using Xunit;

namespace Telvonex.Tests.OptimizerCommon
{
    public class EventSearchTests
    {
        private static readonly DateTime T0 = new DateTime(2026, 1, 5, 8, 0, 0, DateTimeKind.Utc);

        private static List<MatchEventArgs> Search(EventSearcher searcher, TestSite site, DateTime from, DateTime to)
        {
            var matches = new List<MatchEventArgs>();
            searcher.OnMatch += (s, e) => matches.Add(e);
            searcher.StartAsync(new SearchParameters(new List<VideoOS.Platform.Item> { site.Metadata }, new TimeRange(from, to), true)).Wait();
            return matches;
        }

        [Fact]
        public void RecordedPlateEventsInTheRangeMatchTheRule()
        {
            var site = new TestSite(
                TestSite.Plate(T0, "ABC123"),
                TestSite.Plate(T0.AddMinutes(1), "XYZ987"),
                TestSite.Plate(T0.AddMinutes(2), "ABC555"),
                TestSite.Plate(T0.AddHours(2), "ABC999"));
            var searcher = new EventSearcher(new MetadataPlaybackReader());
            searcher.EventRules.Add(new EventRule("plates", TestSite.Topic, dataConditions: new[] { new StringCondition("text", "ABC") }));

            // The range ends at T0 plus one hour, so the packet at T0 plus two hours is left out;
            // of the three packets inside, only the two plates starting with ABC pass the rule.
            var matches = Search(searcher, site, T0.AddSeconds(-1), T0.AddHours(1));

            Assert.Equal(new[] { "ABC123", "ABC555" }, matches.Select(m => m.SimpleItems.Single(i => i.Name == "text").Value));
            // Matches arrive in packet order, so the second match is the packet at T0 plus two
            // minutes.
            Assert.Equal(T0.AddMinutes(2), matches[1].Timestamp);
            Assert.Equal(TestSite.MetadataId, matches[0].MetadataItem.FQID.ObjectId);
        }

        [Fact]
        public void MalformedPacketIsCountedAndTheSearchGoesOn()
        {
            // Two bad packets sit between good ones: one holds two Frame elements and no event,
            // and one has its UtcTime replaced by the text "now", so its time cannot be read.
            var site = new TestSite(
                TestSite.Plate(T0, "ABC123"),
                (T0.AddMinutes(1), "<Frame/><Frame/>"),
                (T0.AddSeconds(90), TestSite.Plate(T0, "ABC999").Item2.Replace($"{T0:yyyy-MM-ddTHH:mm:ssZ}", "now")),
                TestSite.Plate(T0.AddMinutes(2), "ABC555"));
            // No rules are added, and the test expects each of the two well-formed packets to be
            // reported.
            var searcher = new EventSearcher(new MetadataPlaybackReader());

            var matches = Search(searcher, site, T0.AddSeconds(-1), T0.AddHours(1));

            Assert.Equal(2, matches.Count);
            // Each malformed packet adds one to the error count of the single metadata source, and
            // the search still goes on to the last packet.
            Assert.Equal(2, searcher.MetadataContents.Single().Value.ErrorCount);
        }

        [Fact]
        public void LpvSearcherReportsARepeatedCarOnce()
        {
            // Car id 7 is seen twice, with the plate read growing longer, and XYZ987 is seen twice
            // without a car id; each car is expected to be reported once.
            var site = new TestSite(
                TestSite.Plate(T0, "ABC12", "7"),
                TestSite.Plate(T0.AddSeconds(1), "ABC123", "7"),
                TestSite.Plate(T0.AddSeconds(2), "XYZ987"),
                TestSite.Plate(T0.AddSeconds(3), "XYZ987"));
            var acaps = new List<AcapDefinition> { new AcapDefinition(AcapType.FfGroup, TestSite.Topic, new List<IAcapFilterDefinition>()) };
            var searcher = new LpvEventSearcher(new MetadataPlaybackReader(), acaps);
            searcher.EventRules.Add(new EventRule("plates", TestSite.Topic));

            var matches = Search(searcher, site, T0.AddSeconds(-1), T0.AddHours(1));

            Assert.Equal(new[] { "ABC123", "XYZ987" }, matches.Select(m => m.SimpleItems.Single(i => i.Name == "text").Value).OrderBy(p => p));
            // The repeated car is reported with the longer plate read a second later, but with the
            // time of its first sighting, T0.
            Assert.Equal(T0, matches.Single(m => m.SimpleItems.Single(i => i.Name == "text").Value == "ABC123").Timestamp);
            // The one definition's type is recorded exactly once in AcapsFound.
            Assert.Equal(AcapType.FfGroup, Assert.Single(searcher.AcapsFound));
        }
    }
}
