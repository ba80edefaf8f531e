/*
 * Fetches two camera-based providers for the three sample cameras over the last hour, then checks
 * the rows they hold and the tables their templates compute. Each test loads the sample site
 * first. The SD card test also switches a registry feature value on for its run and sets it back
 * off in finally, so it does not stay set for later tests.
 */
using System.Linq;
using System.Threading.Tasks;
using Telvonex.EventExplorer.Dashboard.DataProviders.Device;
using Telvonex.EventExplorer.Properties;
using Telvonex.OptimizerCommon.Util;
using Xunit;
using static Telvonex.Tests.Dashboard.Providers.ProviderRun;

namespace Telvonex.Tests.Dashboard.Providers
{
    /// <summary>
    /// The providers that ask the cameras themselves; Loading dock is offline.
    /// </summary>
    public class DeviceProviderTests
    {
        [Fact]
        public async Task ImageHealthSensorsAreCountedByTheirAppState()
        {
            LoadSampleSite();
            var provider = new AcapInfoProvider();
            var sources = new[] { Camera(FrontGate), Camera(ParkingEntrance), Camera(LoadingDock) };
            // FetchAsync returns the error reported through Complete, so null means the fetch
            // succeeded.
            Assert.Null(await FetchAsync(provider, LastHour, sources));

            // First template with its first filter option: its first component counts two of the
            // three cameras.
            Assert.Equal(2, Number(Compute(provider, 0, LastHour, sources, filterIndex: 0)[0]));
            Assert.Equal(new[] { "Parking entrance" }, Compute(provider, 0, LastHour, sources, filterIndex: 1)[1].Rows.Cast<System.Data.DataRow>().Select(r => r["source"].ToString()));
            // The offline Loading dock camera still gets a row, carrying the no-info status text.
            Assert.Contains(("Loading dock", Resources.DataProviderAcapInfoColumnStatusNoInfo), Rows(provider, "acapstatus"));
        }

        [Fact]
        public async Task SdCardsAreReadFromCamerasRunningTheApp()
        {
            LoadSampleSite();
            var features = new RegistryService(@"SOFTWARE\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect\Features");
            features.WriteBool("SdCardHealth", true);
            try
            {
                var provider = new SdCardHealthProvider();
                var sources = new[] { Camera(FrontGate), Camera(ParkingEntrance), Camera(LoadingDock) };
                Assert.Null(await FetchAsync(provider, LastHour, sources));

                // The three cameras give three different cell texts: a number, an empty cell and
                // NaN. They are compared as text in the invariant culture that Rows uses.
                Assert.Equal(new[] { ("Front gate", "25"), ("Parking entrance", ""), ("Loading dock", "NaN") }, Rows(provider, "daysremaining"));
                var population = Compute(provider, 0, LastHour, sources)[0];
                // The pairs are sorted first, so the check does not depend on the order of the
                // component's rows.
                Assert.Equal(new[] { (Resources.SdCardTypeOther, 1.0), (Resources.SdCardTypeTelvonex, 1.0) }, Pairs(population, "cardtype").OrderBy(p => p.Item1));
                // Second template with its second filter option counts one camera.
                Assert.Equal(1, Number(Compute(provider, 1, LastHour, sources, filterIndex: 1)[0]));
            }
            finally
            {
                features.WriteBool("SdCardHealth", false);
            }
        }
    }
}
