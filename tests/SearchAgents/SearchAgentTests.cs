using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Telvonex.EventExplorer;
using Telvonex.OptimizerCommon.Util;
using Telvonex.SearchAgents.Container;
using Telvonex.SearchAgents.ForensicSearch;
using Telvonex.SearchAgents.Lpv;
using Telvonex.SearchAgents.SpeedSearch;
using VideoOS.Platform;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterConfigurations;
using VideoOS.Platform.Search.FilterValues;
using VideoOS.Platform.StandIn;
using Xunit;

namespace Telvonex.Tests.SearchAgents
{
    public class SearchAgentTests
    {
        /// <summary>
        /// Joined to each short topic in Event, so "Analysis/ALPRv2" becomes
        /// "tnsaxis:CameraApplicationPlatform/Analysis/ALPRv2".
        /// </summary>
        private const string Prefix = "tnsaxis:CameraApplicationPlatform/";
        /// <summary>
        /// Start of every search window; events and frames are timed as minute offsets from it, so
        /// any offset under 120 falls inside the window.
        /// </summary>
        private static readonly DateTime T0 = new DateTime(2026, 1, 5, 8, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The data pairs become the event's data items; a key given twice makes ToDictionary
        /// throw.
        /// </summary>
        private static (DateTime, string) Event(int minute, string topic, params (string, string)[] data) =>
            (T0.AddMinutes(minute), TestSite.Event(Prefix + topic, T0.AddMinutes(minute), data.ToDictionary(d => d.Item1, d => d.Item2)));

        /// <summary>
        /// Runs the agent's search over the test site's camera the way the host does, after
        /// setting the filters; gives each result's title and properties.
        /// </summary>
        private static List<(string title, Dictionary<string, string> properties)> Search(SearchAgentPlugin agent, Action<SearchDefinition, List<SearchFilter>> setFilters = null)
        {
            agent.Init();
            var definition = agent.CreateSearchDefinition(HostSide.NewSearchScope());
            // The test gets the filters of the agent's category as a list so it can pick one by
            // name or configuration type before values are set.
            setFilters?.Invoke(definition, HostSide.GetFilters(agent.SearchFilterCategory).ToList());
            var results = new List<(string, Dictionary<string, string>)>();
            var camera = Configuration.Instance.GetItem(TestSite.CameraId, Kind.Camera);
            // Properties are read by blocking on each result's task inside the batch callback, and
            // the error callback throws, so a failed search fails the test rather than giving
            // fewer results.
            HostSide.Search(definition, Guid.NewGuid(), T0, T0.AddHours(2), new[] { camera }, default(SearchSortOrder),
                batch => results.AddRange(batch.Select(r => (r.Title, r.GetCachedPropertiesAsync().Result.ToDictionary(p => p.Title, p => p.Value)))),
                error => throw new Exception(error.Message), CancellationToken.None);
            return results;
        }

        /// <summary>
        /// Selects list items by their displayed text (Value) and stores their keys; a name
        /// matching no item is simply not selected.
        /// </summary>
        private static void Select(SearchDefinition definition, SearchFilter filter, params string[] names)
        {
            var value = (SelectionFilterValue)filter.CreateValue();
            var items = ((ListSelectionFilterConfiguration)filter.GetFilterConfiguration()).Items;
            value.SetSelectedIds(items.Where(i => names.Contains(i.Value)).Select(i => i.Key));
            HostSide.SetFilterValues(definition, filter, new[] { value });
        }

        [Fact]
        public void DefinitionOffersSpeedSearchWhenTheUserTurnsItOn()
        {
            // An empty site is enough here; only the definition's plugin list is checked.
            new TestSite();
            // The flag is static, so it is set before each Init, and the second Init must rebuild
            // the list for the speed search plugin to appear.
            TelvonexEventExplorerDefinition.GlobalShowSpeedSearch = false;
            var definition = new TelvonexEventExplorerDefinition();
            definition.Init();
            Assert.Contains(definition.SearchAgentPlugins, a => a is LpvSearchAgentPlugin);
            Assert.Contains(definition.SearchAgentPlugins, a => a is ContainerSearchAgentPlugin);
            Assert.DoesNotContain(definition.SearchAgentPlugins, a => a is ZoneSpeedSearchAgentPlugin);

            TelvonexEventExplorerDefinition.GlobalShowSpeedSearch = true;
            definition.Init();
            Assert.Contains(definition.SearchAgentPlugins, a => a is ZoneSpeedSearchAgentPlugin);
        }

        [Fact]
        public void PlateSearchMatchesThePlateAndTheChosenDirectionOnly()
        {
            // Lpv search is gated by this registry feature; the finally block turns it off again
            // so later tests see the default.
            var features = new RegistryService(@"SOFTWARE\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect\Features");
            features.WriteBool("LpvSearch", true);
            // Only the first event matches both filters: ABC555 contains "abc" but has direction
            // -1, and XYZ987 has direction 1 but another plate, so the test expects direction 1 to
            // be "In" and plate text to match case-insensitively.
            new TestSite(
                Event(1, "Analysis/ALPRv2", ("plate", "ABC123"), ("country", "Sweden"), ("direction", "1")),
                Event(2, "Analysis/ALPRv2", ("plate", "ABC555"), ("country", "Sweden"), ("direction", "-1")),
                Event(3, "Analysis/ALPRv2", ("plate", "XYZ987"), ("country", "Norway"), ("direction", "1")));
            try
            {
                var results = Search(new LpvSearchAgentPlugin(), (definition, filters) =>
                {
                    HostSide.SetLicensePlates(definition, new[] { "abc" });
                    Select(definition, filters.Single(f => f.Name.EndsWith("Direction")), "In");
                });

                var result = Assert.Single(results);
                Assert.Equal("ABC123", result.title);
                Assert.Equal("Sweden", result.properties["Country"]);
            }
            finally
            {
                features.WriteBool("LpvSearch", false);
            }
        }

        [Fact]
        public void ContainerSearchFindsContainersByOwnerCode()
        {
            // The owner code filter below is lowercase "tgh" and must match only the second
            // container's "TGH".
            new TestSite(
                Event(1, "Analysis/Container", ("ContainerCode", "MSCU1234565"), ("OwnerCode", "MSC"), ("Validation", "1")),
                Event(2, "Analysis/Container", ("ContainerCode", "TGHU9876543"), ("OwnerCode", "TGH"), ("Validation", "2")));

            var results = Search(new ContainerSearchAgentPlugin(), (definition, filters) =>
            {
                var ownerCode = filters.Single(f => f.Name.EndsWith("Owner code"));
                var value = (StringFilterValue)ownerCode.CreateValue();
                value.Text = "tgh";
                HostSide.SetFilterValues(definition, ownerCode, new[] { value });
            });

            var result = Assert.Single(results);
            Assert.Equal("TGHU9876543", result.title);
        }

        [Fact]
        public void SpeedSearchGivesTheZoneSpeedInKilometresPerHour()
        {
            // Speeds are given as max_speed and shown in km/h: 13.9 × 3.6 = 50.04, shown as "50
            // km/h" and inside the 40 to 60 range, while 30.0 × 3.6 = 108 falls outside it.
            new TestSite(
                Event(1, "SpeedMonitor/TrackExitedZone", ("max_speed", "13.9"), ("classification", "Vehicle"), ("profile_id", "North gate")),
                Event(2, "SpeedMonitor/TrackExitedZone", ("max_speed", "30.0"), ("classification", "Vehicle"), ("profile_id", "North gate")));

            var results = Search(new ZoneSpeedSearchAgentPlugin(), (definition, filters) =>
            {
                var speed = filters.Single(f => f.GetFilterConfiguration() is RangeSliderFilterConfiguration);
                var value = (DoubleRangeFilterValue)speed.CreateValue();
                value.Low = 40;
                value.High = 60;
                HostSide.SetFilterValues(definition, speed, new[] { value });
            });

            Assert.Equal("50 km/h (North gate)", Assert.Single(results).title);
        }

        /// <summary>
        /// Three frames of car #42 moving from left to right, the given minutes after T0.
        /// </summary>
        internal static (DateTime, string)[] MovingCar(int minute = 0)
        {
            // Frames fall at seconds 1, 2 and 3 after start; the box's left edge moves -0.8, -0.5,
            // -0.2 with width 0.2, and only the last frame deletes object 42, ending its track.
            var start = T0.AddMinutes(minute);
            string Frame(int second, double left, bool last) =>
                "<tt:MetadataStream xmlns:tt=\"http://www.onvif.org/ver10/schema\"><tt:VideoAnalytics>" +
                $"<tt:Frame UtcTime=\"{start.AddSeconds(second):yyyy-MM-ddTHH:mm:ssZ}\" Source=\"objectanalytics\"><tt:Object ObjectId=\"42\"><tt:Appearance>" +
                $"<tt:Shape><tt:BoundingBox left=\"{left}\" top=\"0.2\" right=\"{left + 0.2}\" bottom=\"-0.2\"/></tt:Shape>" +
                "<tt:Color><tt:ColorCluster><tt:Color X=\"255\" Y=\"0\" Z=\"0\" Colorspace=\"RGB\"/></tt:ColorCluster></tt:Color>" +
                "<tt:VehicleInfo><tt:Type Likelihood=\"0.8\">Car</tt:Type></tt:VehicleInfo></tt:Appearance></tt:Object>" +
                (last ? "<tt:ObjectTree><tt:Delete ObjectId=\"42\"/></tt:ObjectTree>" : "") + "</tt:Frame></tt:VideoAnalytics></tt:MetadataStream>";
            return new[] { (start.AddSeconds(1), Frame(1, -0.8, false)), (start.AddSeconds(2), Frame(2, -0.5, false)), (start.AddSeconds(3), Frame(3, -0.2, true)) };
        }

        [Fact]
        public void ForensicSearchGivesAMovingCarAsOneObject()
        {
            new TestSite(MovingCar());

            var result = Assert.Single(Search(new ForensicSearchAgentPlugin()));

            Assert.Equal("Car (#42)", result.title);

            // A car seen for twelve minutes, read newest first, is still one object.
            new TestSite(Enumerable.Range(0, 13).SelectMany(m => MovingCar(m).Take(2)).ToArray());
            Assert.Equal("Car (#42)", Assert.Single(Search(new ForensicSearchAgentPlugin())).title);
        }

        /// <summary>
        /// Two cameras each see the car twice, 20 minutes apart, and their recordings are read at
        /// once, newest first, so each camera's later car is ended during its read. The first
        /// result is held until another could have arrived, which it may only after the first is
        /// taken.
        /// </summary>
        [Fact]
        public void ForensicSearchTakesTheObjectsOfSeveralCamerasOneAtATime()
        {
            // Each camera's recording holds two tracks of car #42, at minute 0 and minute 20, each
            // ended by its delete frame.
            var site = new TestSite(MovingCar().Concat(MovingCar(20)).ToArray());
            Guid dock = Guid.NewGuid(), dockMetadata = Guid.NewGuid();
            File.WriteAllText(Path.Combine(site.Folder, "site.json"),
                $"{{ \"cameras\": [ {{ \"id\": \"{TestSite.CameraId}\", \"name\": \"Gate\" }}, {{ \"id\": \"{dock}\", \"name\": \"Dock\" }} ], " +
                $"\"metadata\": [ {{ \"id\": \"{TestSite.MetadataId}\", \"name\": \"Gate metadata\", \"camera\": \"{TestSite.CameraId}\" }}, {{ \"id\": \"{dockMetadata}\", \"name\": \"Dock metadata\", \"camera\": \"{dock}\" }} ] }}");
            File.Copy(Path.Combine(site.Folder, "metadata", TestSite.MetadataId + ".xml"), Path.Combine(site.Folder, "metadata", dockMetadata + ".xml"));
            SiteFolder.Load(site.Folder, Path.Combine(site.Folder, "state"));
            var agent = new ForensicSearchAgentPlugin();
            agent.Init();
            var definition = agent.CreateSearchDefinition(HostSide.NewSearchScope());

            // Hold in the batch callback waits up to two seconds for a second callback to enter;
            // Overlapped stays false only if callbacks never ran at the same time.
            var probe = new OverlapProbe();
            var results = 0;
            HostSide.Search(definition, Guid.NewGuid(), T0, T0.AddHours(2), new[] { TestSite.CameraId, dock }.Select(c => Configuration.Instance.GetItem(c, Kind.Camera)), default(SearchSortOrder),
                batch =>
                {
                    probe.Hold();
                    // Counted atomically so the total is right even if callbacks did overlap.
                    Interlocked.Add(ref results, batch.Count());
                },
                error => throw new Exception(error.Message), CancellationToken.None);

            Assert.False(probe.Overlapped);
            // Two cars per camera over two cameras give four results.
            Assert.Equal(4, results);
        }
    }
}
