/*
 * Tests the dashboard providers that search recorded metadata. Each test loads either the sample
 * site or a TestSite built from given packets, then creates a provider and fetches over
 * SampleHours for camera or scenario sources. It asserts that the fetch gives null before reading
 * any results. Results are then checked through Compute, picked by chart index and, where needed,
 * filterIndex. The crossline and occupancy tests take their sources from StoreScenarios, which
 * saves their descriptions in AoaScenarioDataSourceStore.Instance first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.EventExplorer.Dashboard.DataProviders.Metadata;
using Telvonex.EventExplorer.Dashboard.DataProviders.Metadata.Aiha;
using Telvonex.EventExplorer.Dashboard.DataProviders.Metadata.Aoa;
using Telvonex.EventExplorer.Dashboard.DataProviders.Metadata.Sensor;
using Telvonex.EventExplorer.Dashboard.DataSources;
using Telvonex.EventExplorer.Dashboard.DataSources.Aoa;
using Telvonex.EventExplorer.Properties;
using Xunit;
using static Telvonex.Tests.Dashboard.Providers.ProviderRun;

namespace Telvonex.Tests.Dashboard.Providers
{
    /// <summary>
    /// The providers that search recorded metadata, over the sample site's hours.
    /// </summary>
    public class MetadataProviderTests
    {
        [Fact]
        public async Task AirQualityGivesFiveMinuteAveragesAndTheHighestLatestReading()
        {
            LoadSampleSite();
            var provider = new AirQualityDataProvider();
            var dock = Camera(LoadingDock);
            Assert.Null(await FetchAsync(provider, SampleHours, dock));

            // The six averages are compared in time order, because the pairs are sorted by their
            // bin before their values are taken.
            var pm25History = Compute(provider, 0, SampleHours, new[] { dock }, filterIndex: 4)[0];
            Assert.Equal(new[] { 8.2, 9.0, 12.4, 10.1, 7.5, 6.8 }, Pairs(pm25History, "timestamp_bin").OrderBy(p => p.Item1).Select(p => p.Item2));
            var latestFahrenheit = Compute(provider, 1, SampleHours, new[] { dock }, filterIndex: 1)[0];
            // The comparison is to six decimal places, so rounding in the reading's conversion
            // does not fail it.
            Assert.Equal(71.6, Number(latestFahrenheit), 6);
        }

        /// <summary>
        /// Parking entrance's event is left out (the app is stopped), as are Loading dock's (the
        /// camera is offline), an ended problem and an event of another encoder.
        /// </summary>
        [Fact]
        public async Task ImageHealthCountsStartedProblemsOfCamerasRunningTheApp()
        {
            LoadSampleSite();
            var provider = new ImageHealthAnalyticsProvider();
            var sources = new[] { Camera(FrontGate), Camera(ParkingEntrance), Camera(LoadingDock) };
            Assert.Null(await FetchAsync(provider, SampleHours, sources));

            var count = Compute(provider, 0, SampleHours, sources);
            // The total is the sum of the per-type counts below: blocked 1 + blurred 2 +
            // underexposed 1 = 4.
            Assert.Equal(4, Number(count[0]));
            Assert.Equal(new[] { (Resources.ImageHealthBlocked, 1.0), (Resources.ImageHealthBlurred, 2.0), (Resources.ImageHealthUnderexposed, 1.0) },
                Pairs(count[1], "eventtype").OrderBy(p => p.Item1));
            // Every row naming Front gate shows that the other two cameras' events were dropped,
            // not just left uncounted.
            Assert.All(Rows(provider, "eventtype"), r => Assert.Equal("Front gate", r.Item1));
        }

        /// <summary>
        /// The sample's analytics frames hold a red car at Front gate, a white truck and a human
        /// in blue at Loading dock; the attached report gives each searched minute's coverage.
        /// </summary>
        [Fact]
        public async Task VideoAnalyticsCountsObjectsByTypeAndColourAndReportsCoverage()
        {
            LoadSampleSite();
            var source = new VideoAnalyticsDataProviderSource();
            var provider = (VideoAnalyticsProvider)source.DataProviderControl;
            var report = (VideoAnalyticsReportProvider)source.DataProviders[1];
            var sources = new[] { Camera(FrontGate), Camera(ParkingEntrance), Camera(LoadingDock) };
            Assert.Null(await FetchAsync(provider, SampleHours, sources));

            // Three objects: the car, the truck and the human.
            Assert.Equal(3, Number(Compute(provider, 0, SampleHours, sources)[0]));
            // By source, the car gives Front gate 1, and the truck and human give Loading dock 2.
            Assert.Equal(new[] { ("Front gate", 1.0), ("Loading dock", 2.0) }, Pairs(Compute(provider, 6, SampleHours, sources)[0], "source").OrderBy(p => p.Item1));
            // Only the human has an upper-body colour, so chart 7 holds a single pair.
            Assert.Equal(("Blue", 1.0), Pairs(Compute(provider, 7, SampleHours, sources)[0], "upperbodycolor").Single());
            // This count comes from the attached report provider, DataProviders[1], not from the
            // analytics provider.
            Assert.Equal(2, Number(Compute(report, 0, SampleHours, sources)[0]));

            // A car seen in one frame has not moved; its travel direction is still an angle.
            new TestSite(SearchAgents.SearchAgentTests.MovingCar().Take(1).ToArray());
            // A new source and provider are built so that the fetch reads the TestSite just
            // created rather than the sample site.
            provider = (VideoAnalyticsProvider)new VideoAnalyticsDataProviderSource().DataProviderControl;
            Assert.Null(await FetchAsync(provider, SampleHours, Camera(TestSite.CameraId)));
            Assert.Equal("0", Rows(provider, "traveldir").Single().Item2);
        }

        [Fact]
        public async Task VehiclesAreCountedOncePerVehicle()
        {
            // The reads are at minutes 1, 1:01, 3 and 12 after this time; the first two are the
            // same plate.
            var t = new DateTime(2026, 1, 5, 8, 0, 0, DateTimeKind.Utc);
            new TestSite(
                TestSite.Plate(t.AddMinutes(1), "ABC123", "7"),
                TestSite.Plate(t.AddMinutes(1).AddSeconds(1), "ABC123", "7"),
                TestSite.Plate(t.AddMinutes(3), "XYZ987", "8"),
                TestSite.Plate(t.AddMinutes(12), "KLM456", "9"));
            var provider = new VehicleEventDataProvider();
            var gate = Camera(TestSite.CameraId);
            Assert.Null(await FetchAsync(provider, SampleHours, gate));

            // The two ABC123 reads, one second apart, yield one row, so three plates remain.
            Assert.Equal(new[] { "ABC123", "KLM456", "XYZ987" },
                provider.GetDataCopy().Rows.Cast<System.Data.DataRow>().Select(r => (string)r["lptext"]).OrderBy(r => r));
            var history = Compute(provider, 0, SampleHours, new[] { gate })[0];
            // Minutes 1 and 3 fall in one bin and minute 12 in a later one, giving 2 and 1.
            // GroupBy adds pairs that share a bin before the comparison.
            Assert.Equal(new[] { 2.0, 1.0 }, Pairs(history, "timestamp_bin").OrderBy(p => p.Item1).GroupBy(p => p.Item1).Select(g => g.Sum(p => p.Item2)));
        }

        /// <summary>
        /// The ALPRv2 app names its direction item "direction".
        /// </summary>
        [Fact]
        public async Task AnAlprV2ReadIsCountedWithItsDirection()
        {
            var t = new DateTime(2026, 1, 5, 8, 0, 0, DateTimeKind.Utc);
            // A single ALPRv2 event whose items are the plate and the "direction" item.
            new TestSite((t, TestSite.Event("tnsaxis:CameraApplicationPlatform/Analysis/ALPRv2", t, new Dictionary<string, string> { { "plate", "ABC123" }, { "direction", "In" } })));
            var provider = new VehicleEventDataProvider();
            Assert.Null(await FetchAsync(provider, SampleHours, Camera(TestSite.CameraId)));

            // The raw "In" value is expected as the localized LpDirectionIn text.
            Assert.Equal("ABC123 " + Resources.LpDirectionIn, Rows(provider, "lptext").Single().Item2 + " " + Rows(provider, "direction").Single().Item2);
        }

        /// <summary>
        /// The line's counters (humans 2, 5, 9, 12, 15; cars 1, 1, 4, 6, 6) give the crossings
        /// between readings, and the oldest reading's reason one more.
        /// </summary>
        [Fact]
        public async Task CrosslineCountsRunUpFromTheCounterDifferences()
        {
            LoadSampleSite();
            var (line, _) = StoreScenarios();
            var provider = new AoaCrosslineCountProvider();
            Assert.Null(await FetchAsync(provider, SampleHours, line));

            var humans = Compute(provider, 0, SampleHours, new[] { line }, filterIndex: 1)[0];
            // The human counter differences 3, 4, 3, 3 run up to 3, 7, 10, 13.
            Assert.Equal(new[] { 3.0, 7.0, 10.0, 13.0 }, Pairs(humans, "timestamp_bin").OrderBy(p => p.Item1).Select(p => p.Item2));
            // 19 matches 13 human crossings plus 5 car crossings (differences 0, 3, 2, 0) and the
            // one more from the oldest reading.
            Assert.Equal(19, Number(Compute(provider, 1, SampleHours, new[] { line })[0]));
        }

        [Fact]
        public async Task OccupancyGivesTheLatestCountsOfTheArea()
        {
            LoadSampleSite();
            var (_, area) = StoreScenarios();
            var provider = new AoaOccupancyCountProvider();
            Assert.Null(await FetchAsync(provider, SampleHours, area));

            var humans = Compute(provider, 0, SampleHours, new[] { area }, filterIndex: 1)[0];
            // Each bin keeps the area's latest human count, and chart 1 gives 2, the latest of
            // them.
            Assert.Equal(new[] { 3.0, 6.0, 2.0 }, Pairs(humans, "timestamp_bin").OrderBy(p => p.Item1).Select(p => p.Item2));
            Assert.Equal(2, Number(Compute(provider, 1, SampleHours, new[] { area })[0]));
        }

        /// <summary>
        /// Parking entrance's scenarios as the chart editor stores them: device 1's crossline
        /// scenario 1 and occupancy scenario 2.
        /// </summary>
        private static (IDataSource line, IDataSource area) StoreScenarios()
        {
            var descriptions = new AoaScenarioDescriptionCollection();
            // The source is tied to Parking entrance by its id string; the two numbers are the
            // device and the scenario.
            var line = descriptions.AddOrUpdateDescription(new AoaScenarioDescription("Entrance line", "Parking entrance", ParkingEntrance.ToString(), 1, 1, ScenarioType.CrosslineCounting, false));
            var area = descriptions.AddOrUpdateDescription(new AoaScenarioDescription("Lot occupancy", "Parking entrance", ParkingEntrance.ToString(), 1, 2, ScenarioType.Occupancy, false));
            // Saved to the shared store before any fetch; the providers fetch for the returned
            // data sources.
            AoaScenarioDataSourceStore.Instance.Save(descriptions);
            return (line, area);
        }
    }
}
