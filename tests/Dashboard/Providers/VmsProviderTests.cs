/*
 * Fetches the host-backed providers against the sample site and checks the counts their templates
 * compute and the rows they hold. Most tests load the sample site, fetch over its recording hours
 * or the last hour, and assert that no error came back before computing. The alarm session test
 * reaches into two private fields of VmsAlarmClientDataProvider by reflection, shortens the static
 * interval, ends the live session from outside and polls until a new session id appears. The last
 * test builds its own one-camera site to drive the failing path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.EventExplorer.Dashboard.DataProviders;
using Telvonex.EventExplorer.Dashboard.DataProviders.Vms;
using Telvonex.EventExplorer.Properties;
using VideoOS.Platform;
using VideoOS.Platform.Proxy.AlarmClient;
using VideoOS.Platform.StandIn;
using Xunit;
using static Telvonex.Tests.Dashboard.Providers.ProviderRun;

namespace Telvonex.Tests.Dashboard.Providers
{
    /// <summary>
    /// The providers that ask the host: alarms, events and camera states.
    /// </summary>
    public class VmsProviderTests
    {
        [Fact]
        public async Task AlarmsAreCountedPerStateAndTheUsersOwnAreListed()
        {
            LoadSampleSite();
            var provider = new VmsAlarmDataProvider();
            var sources = new[] { Camera(FrontGate), Camera(ParkingEntrance), Camera(LoadingDock) };
            Assert.Null(await FetchAsync(provider, SampleHours, sources));

            // Second alarm template with its second filter option: one alarm is counted, and its
            // name is listed once in the second component.
            var inProgress = Compute(provider, 1, SampleHours, sources, filterIndex: 1);
            Assert.Equal(1, Number(inProgress[0]));
            Assert.Equal(("Dock door left open", 1.0), Pairs(inProgress[1], "alarmname").Single());
            // Third template with the default filter: the user's own alarms grouped by state, with
            // one in progress.
            var mine = Compute(provider, 2, SampleHours, sources)[0];
            Assert.Equal(("In progress", 1.0), Pairs(mine, "state").Single());
        }

        [Fact]
        public async Task AnAlarmSessionThatIsGoneIsOpenedAgain()
        {
            LoadSampleSite();
            // Both fields are private, so they are read and written by reflection. updateInterval
            // is static and therefore shared by every provider instance.
            var interval = typeof(VmsAlarmClientDataProvider).GetField("updateInterval", BindingFlags.NonPublic | BindingFlags.Static);
            var session = typeof(VmsAlarmClientDataProvider).GetField("liveSessionId", BindingFlags.NonPublic | BindingFlags.Instance);
            // The old interval is kept so that finally can put it back for other tests.
            var savedInterval = interval.GetValue(null);
            // A 20 ms interval keeps the wait for a reopened session short.
            interval.SetValue(null, TimeSpan.FromMilliseconds(20));
            var provider = new VmsAlarmDataProvider();
            var errors = new List<string>();
            // Collects live errors, because reopening the session must raise none.
            provider.LiveDataError += (s, e) => errors.Add(e.Error);
            using (var cts = new CancellationTokenSource())
            {
                try
                {
                    // A live fetch of one camera. The token is cancelled in finally to stop the
                    // live work started here.
                    Assert.Null(await FetchAsync(provider, LastHour, DataProviderOptions.Live, cts.Token, Camera(FrontGate)));
                    var first = (Guid)session.GetValue(provider);
                    // Ends the provider's current session on the master site's alarm client, from
                    // outside the provider.
                    new AlarmClientManager().GetAlarmClient(EnvironmentManager.Instance.MasterSite.ServerId).StopAlarmLineSession(first);

                    // Polls every 20 ms for up to five seconds until the field holds an id that is
                    // neither the first one nor empty. On timeout the asserts below fail.
                    var deadline = DateTime.UtcNow.AddSeconds(5);
                    while (((Guid)session.GetValue(provider) == first || (Guid)session.GetValue(provider) == Guid.Empty) && DateTime.UtcNow < deadline)
                    {
                        await Task.Delay(20);
                    }
                    // This is checked after the wait: the first session must have had a real id
                    // for the comparison below to mean anything.
                    Assert.NotEqual(Guid.Empty, first);
                    Assert.NotEqual(first, (Guid)session.GetValue(provider));
                    Assert.Empty(errors);
                }
                finally
                {
                    cts.Cancel();
                    interval.SetValue(null, savedInterval);
                }
            }
        }

        [Fact]
        public async Task EventsAreCountedPerName()
        {
            LoadSampleSite();
            var provider = new VmsEventsDataProvider();
            var sources = new[] { Camera(FrontGate), Camera(ParkingEntrance) };
            Assert.Null(await FetchAsync(provider, SampleHours, sources));

            // Both cameras' events share one name, which is counted twice.
            Assert.Equal(("Motion started", 2.0), Pairs(Compute(provider, 0, SampleHours, sources)[0], "eventname").Single());
        }

        [Fact]
        public async Task OfflineCamerasAreCountedAndListed()
        {
            LoadSampleSite();
            var provider = new CameraStatusProvider();
            var sources = new[] { Camera(FrontGate), Camera(ParkingEntrance), Camera(LoadingDock) };
            Assert.Null(await FetchAsync(provider, LastHour, sources));

            var offline = Compute(provider, 0, LastHour, sources);
            // Only Loading dock is offline, so the first component counts 1.
            Assert.Equal(1, Number(offline[0]));
            Assert.Equal(new[] { ("Front gate", Resources.DeviceStatusOnline), ("Parking entrance", Resources.DeviceStatusOnline), ("Loading dock", Resources.DeviceStatusOffline) },
                Rows(provider, "status"));
        }

        [Fact]
        public async Task CameraStatusFailsWhenNoStateIsKnown()
        {
            var camera = Guid.NewGuid();
            // Doubled braces in the interpolated string give literal JSON braces, describing one
            // camera named Gate with state Unknown.
            var folder = TestSite.NewFolder($"{{ \"cameras\": [ {{ \"id\": \"{camera}\", \"name\": \"Gate\", \"state\": \"Unknown\" }} ] }}");
            // The state folder is placed inside this site's own folder.
            SiteFolder.Load(folder, Path.Combine(folder, "state"));

            // The fetch does not throw: the error arrives through Complete, and FetchAsync returns
            // it.
            var error = await FetchAsync(new CameraStatusProvider(), LastHour, Camera(camera));

            Assert.IsType<DataProviderException>(error);
        }
    }
}
