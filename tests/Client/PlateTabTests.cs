/*
 * Tests the licence-plate tab of the client plug-in: which screen the tab opens on, how a metadata
 * search turns recorded plate packets into rows with list membership, how the list service reads
 * each camera's plate lists from the site folder, and how rows are filtered, replaced, sorted,
 * capped and synced to playback. Most tests build a TestSite on disk and hand its metadata item to
 * a view item manager or a searcher. Where no public entry exists, they reach private fields,
 * handlers and methods by name through reflection. The welcome flag is a static on the definition
 * class, so its value is shared between tests, and the test that reads it sets it first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.EventExplorer;
using Telvonex.EventExplorer.Client;
using Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.EventSearch;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.OptimizerCommon.Metadata.Source;
using Telvonex.OptimizerCommon.Util.Data;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.StandIn;
using Xunit;

namespace Telvonex.Tests.Client
{
    public class PlateTabTests
    {
        /// <summary>
        /// Topic of the version-2 plate events; the test of an event without data builds its raw
        /// events on it so that the rules taken from LpvAcapList match them.
        /// </summary>
        private const string AlprV2Topic = "tnsaxis:CameraApplicationPlatform/Analysis/ALPRv2";

        /// <summary>
        /// The camera answers the plate-list request with an allow list holding ABC123.
        /// </summary>
        private static TestSite SiteWithLists(params (DateTime, string)[] packets)
        {
            // TestSite writes the given packets as recorded metadata; the list file is added
            // beside them, so one site serves both searching and list reading.
            var site = new TestSite(packets);
            // The list service looks for a camera's answer under devices/<camera id>/local/alpv;
            // deleting the devices folder leaves every camera with no lists.
            var folder = Path.Combine(site.Folder, "devices", TestSite.CameraId.ToString(), "local", "alpv");
            Directory.CreateDirectory(folder);
            // One allow list named Staff holding one plate with an owner and a comment; the search
            // test expects these to show on the ABC123 row as "Staff (Allow)", the owner and the
            // comment.
            File.WriteAllText(Path.Combine(folder, "lists.json"),
                "{ \"lists\": [ { \"id\": \"6f1c2a4e-0b7d-4e51-9a43-2d8e5c1f7a10\", \"name\": \"Staff\", \"type\": \"Allow\", " +
                "\"plates\": [ { \"plate\": \"ABC123\", \"owner\": \"Anna\", \"comment\": \"Staff car\" } ] } ] }");
            return site;
        }

        /// <summary>
        /// The manager's DeviceList is the set of metadata devices that the searches and filters
        /// run over.
        /// </summary>
        private static ExplorerWorkSpaceViewItemManager Manager(TestSite site)
        {
            var manager = new ExplorerWorkSpaceViewItemManager();
            manager.DeviceList.Add(site.Metadata);
            return manager;
        }

        /// <summary>
        /// The id is the plate's hash code, so rows built for the same plate share an id; the
        /// device name is always "Gate", the time is now, and with no lists given the row has no
        /// list info.
        /// </summary>
        private static LPResult Row(string plate, Item metadata, Direction direction = Direction.Unknown, params LpListInfo[] lists) =>
            new LPResult(plate.GetHashCode(), metadata, "Gate", plate, DateTime.UtcNow, lists.ToList(), direction);

        [Fact]
        public void TabOpensOnWelcomeOnlyForAnAdminOnFirstRun()
        {
            // With no user in Administrators, Init clears the welcome flag and opens the search
            // screen directly.
            var site = new TestSite();
            var manager = Manager(site);
            TelvonexEventExplorerDefinition.GlobaShowWellcomeScreen = true;
            var selector = ViewItemUserControlOf(manager);
            Assert.IsType<ExplorerWorkSpaceViewItemUserControl>(selector.Controls[0]);
            Assert.False(TelvonexEventExplorerDefinition.GlobaShowWellcomeScreen);
            selector.Close();

            var siteJson = Path.Combine(site.Folder, "site.json");
            // Puts a users array holding an administrator before the cameras key of site.json by
            // plain text replacement, then reloads the site so it has an administrator.
            File.WriteAllText(siteJson, File.ReadAllText(siteJson).Replace("{ \"cameras\"", "{ \"users\": [ { \"name\": \"admin\", \"roles\": [ \"Administrators\" ] } ], \"cameras\""));
            SiteFolder.Load(site.Folder, Path.Combine(site.Folder, "state"));
            // The flag must be set again, as the first part left it false; with an administrator
            // the welcome screen is shown instead.
            TelvonexEventExplorerDefinition.GlobaShowWellcomeScreen = true;
            selector = ViewItemUserControlOf(Manager(site));
            Assert.IsType<ExplorerWorkSpaceWelcomeScreen>(selector.Controls[0]);
            selector.Close();
        }

        private static VideoOS.Platform.Client.ViewItemUserControl ViewItemUserControlOf(ExplorerWorkSpaceViewItemManager manager)
        {
            // GenerateViewItemUserControl only builds the selector; Init decides which screen goes
            // into its Controls, and the asserts read that screen at index 0.
            var control = manager.GenerateViewItemUserControl();
            control.Init();
            return control;
        }

        [Fact]
        public void SearchListsTheRecordedPlatesWithTheirListMembership()
        {
            // Packets 30 and 20 minutes old fall in the one-hour range searched below; the one
            // three hours old lies outside it and must give no row.
            var now = DateTime.UtcNow;
            var site = SiteWithLists(
                TestSite.Plate(now.AddMinutes(-30), "ABC123", "1"),
                TestSite.Plate(now.AddMinutes(-20), "XYZ987", "2"),
                TestSite.Plate(now.AddHours(-3), "OLD111", "3"));
            var manager = Manager(site);
            // The search screen's own steps, as its search runs them: the lists, the rules from
            // its filters, and a row built from each match (rows reach the grid on the UI thread).
            var screen = new ExplorerWorkSpaceViewItemUserControl(manager);
            // The lists are loaded once and written into the screen's private lpLists, which
            // CreateLPResult reads to mark each row's list membership.
            var service = new AlpvListService();
            service.RefreshCache();
            Private(screen, "lpLists").SetValue(screen, service.GetLists(true).Cast<LicensePlateList>().ToList());
            var searcher = new LpvEventSearcher(new MetadataPlaybackReader(), LpvAcapList.GetList());
            // SetLpFilter gives the searcher its event rules from the screen's filters, as the
            // screen does before its own search.
            Method("SetLpFilter").Invoke(screen, new object[] { searcher });
            var rows = new List<LPResult>();
            searcher.OnMatch += (s, e) => rows.Add((LPResult)Method("CreateLPResult").Invoke(screen, new object[] { e }));

            // Off this thread: the screen made it a UI thread, which the search must not wait for.
            Task.Run(() => searcher.StartAsync(new SearchParameters(manager.DeviceList.ToList(), new TimeRange(now.AddHours(-1), now), false, Guid.NewGuid()))).Wait();

            // Rows arrive in the order the searcher handles packets, so the plates are sorted
            // before comparing; OLD111 is absent because it lies outside the range.
            Assert.Equal(new[] { "ABC123", "XYZ987" }, rows.Select(r => r.LicensePlate).OrderBy(p => p));
            var listed = rows.Single(r => r.LicensePlate == "ABC123");
            Assert.Equal("Gate", listed.DeviceName);
            Assert.Equal(new[] { "Staff (Allow)", "Anna", "Staff car" }, new[] { listed.Lists, listed.Owners, listed.Comments });
            // A plate on no list still carries one list info entry, of type None.
            Assert.Equal(LicensePlateListType.None, rows.Single(r => r.LicensePlate == "XYZ987").ListInfo.Single().ListType);
            screen.Close();
        }

        /// <summary>
        /// Looks the field up on the runtime type; GetField returns null when no private instance
        /// field has that name, so a renamed field fails at the SetValue call.
        /// </summary>
        private static System.Reflection.FieldInfo Private(object target, string name) =>
            target.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

        /// <summary>
        /// Searches only ExplorerWorkSpaceViewItemUserControl for private instance methods; a
        /// missing name gives null and fails at Invoke.
        /// </summary>
        private static System.Reflection.MethodInfo Method(string name) =>
            typeof(ExplorerWorkSpaceViewItemUserControl).GetMethod(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

        [Fact]
        public void ListServiceReadsTheCamerasListsAndACameraWithoutTheAppHoldsNone()
        {
            var site = SiteWithLists();
            var service = new AlpvListService();

            // The same service is asked twice; the second answer, after the devices folder is
            // deleted, must be empty, so the lists reflect the files present at the time of each
            // call.
            var list = service.GetLists(false).Cast<LicensePlateList>().Single();

            // The list's Devices hold the FQID of the camera related to the metadata item, not the
            // metadata item itself.
            Assert.Equal(new[] { site.Metadata.GetRelated().Single().FQID }, list.Devices);
            Assert.Equal(LicensePlateListType.Allow, list.Elements.Single(e => e.LicensePlate == "ABC123").ListType);
            Directory.Delete(Path.Combine(site.Folder, "devices"), true);
            Assert.Empty(service.GetLists(false).Cast<LicensePlateList>());
        }

        [Fact]
        public void AnEventWithoutDataDoesNotEndTheSearch()
        {
            // A fixed time keeps the packet times and the searched range independent of the clock.
            var t0 = new DateTime(2026, 1, 5, 8, 0, 0, DateTimeKind.Utc);
            // Builds a plate event and strips its empty Data element, giving at minute one an
            // event that carries no data between two plate events.
            var noData = TestSite.Event(AlprV2Topic, t0.AddMinutes(1), new Dictionary<string, string>()).Replace("<tt:Data></tt:Data>", "");
            var site = new TestSite(TestSite.Plate(t0, "ABC123"), (t0.AddMinutes(1), noData), (t0.AddMinutes(2), TestSite.Event(AlprV2Topic, t0.AddMinutes(2), new Dictionary<string, string> { { "plate", "XYZ987" } })));
            var searcher = new LpvEventSearcher(new MetadataPlaybackReader(), LpvAcapList.GetList());
            // One rule per known app topic, named LPR, with both remaining arguments null.
            searcher.EventRules = LpvAcapList.GetList().Select(a => new EventRule("LPR", a.EventTopic, null, null)).ToList();
            var matches = new List<MatchEventArgs>();
            searcher.OnMatch += (s, e) => matches.Add(e);

            // The range from one minute before t0 to one hour after covers all three packets.
            searcher.StartAsync(new SearchParameters(new List<Item> { site.Metadata }, new TimeRange(t0.AddMinutes(-1), t0.AddHours(1)), false, Guid.NewGuid()), CancellationToken.None).Wait();

            // All three events match, the empty one included, and the plate at minute two still
            // arrives, which shows that the search went on past the event without data.
            Assert.Equal(3, matches.Count);
            Assert.Contains(matches, m => m.SimpleItems.Any(i => i.Value == "XYZ987"));
        }

        [Fact]
        public void FilterMatchesTextCameraDirectionAndListsWithoutANewSearch()
        {
            var gate = new TestSite().Metadata;
            var staff = Guid.NewGuid();
            // Both rows refer to the same list id, so the filter's list ids pick one entry in each
            // row; only the type in that entry differs.
            var onStaff = Row("ABC123", gate, Direction.In, new LpListInfo(staff, "Staff", LicensePlateListType.Allow));
            var notOnStaff = Row("XYZ987", gate, Direction.Out, new LpListInfo(staff, "Staff", LicensePlateListType.None));
            var none = new LicensePlateListType[0];
            var all = new[] { gate };

            // The arguments are text, devices, direction, list types, list ids and a flag; "abc"
            // matches ABC123 regardless of case but not XYZ987.
            Assert.True(new LPResultFilter("abc", all, Direction.Any, none, new Guid[0], false).IsMatch(onStaff));
            Assert.False(new LPResultFilter("abc", all, Direction.Any, none, new Guid[0], false).IsMatch(notOnStaff));
            // An empty device set hides the row even though the empty text matches any plate.
            Assert.False(new LPResultFilter("", new Item[0], Direction.Any, none, new Guid[0], false).IsMatch(onStaff));
            // Filtering on Direction.In rejects a row whose direction is Out.
            Assert.False(new LPResultFilter("", all, Direction.In, none, new Guid[0], false).IsMatch(notOnStaff));
            // With the flag set and the Staff id given, a row matches when its entry for Staff has
            // one of the listed types: None matches None, Allow does not.
            Assert.True(new LPResultFilter("", all, Direction.Any, new[] { LicensePlateListType.None }, new[] { staff }, true).IsMatch(notOnStaff));
            Assert.False(new LPResultFilter("", all, Direction.Any, new[] { LicensePlateListType.Allow }, new[] { staff }, true).IsMatch(notOnStaff));
            // With no types listed, only the row actually on Staff (type Allow) matches.
            Assert.True(new LPResultFilter("", all, Direction.Any, none, new[] { staff }, true).IsMatch(onStaff));
            Assert.False(new LPResultFilter("", all, Direction.Any, none, new[] { staff }, true).IsMatch(notOnStaff));
        }

        [Fact]
        public void LiveRowsGoOnTopAndARepeatedIdReplacesItsRow()
        {
            var gate = new TestSite().Metadata;
            // Insert at index 0 puts each new live row on top; ReplaceItem swaps the row in place,
            // so ABC128 takes the first row's place below XYZ987.
            var list = new DataGridViewBindingList<LPResult> { Filter = new LPResultFilter("", new[] { gate }, Direction.Any, new LicensePlateListType[0], new Guid[0], false) };
            var first = Row("ABC123", gate);
            list.Insert(0, first);
            list.Insert(0, Row("XYZ987", gate));
            list.ReplaceItem(first, Row("ABC128", gate));

            Assert.Equal(new[] { "XYZ987", "ABC128" }, list.Select(r => r.LicensePlate));

            // A hidden row replaced by one that matches the filter is shown and stored once.
            list = new DataGridViewBindingList<LPResult> { Filter = new LPResultFilter("abc", new[] { gate }, Direction.Any, new LicensePlateListType[0], new Guid[0], false) };
            // XYZ987 fails the "abc" text filter, so it is stored in RawItems but not shown until
            // ReplaceItem puts a matching row in its place.
            var hidden = Row("XYZ987", gate);
            list.Add(hidden);
            list.ReplaceItem(hidden, Row("ABC128", gate));
            Assert.Equal(new[] { "ABC128" }, list.Select(r => r.LicensePlate));
            // The replaced row is removed from the stored items, so the new one is held once, not
            // added beside the old.
            Assert.Equal(new[] { "ABC128" }, list.RawItems.Select(r => r.LicensePlate));
        }

        [Fact]
        public void SortOrdersAllRowsAndAtMost5000AreShown()
        {
            var gate = new TestSite().Metadata;
            // The filter lets every row through, so any limit on the shown rows comes from the
            // list itself.
            var list = new DataGridViewBindingList<LPResult> { Filter = new LPResultFilter("", new[] { gate }, Direction.Any, new LicensePlateListType[0], new Guid[0], false) };
            for (int i = 0; i < 5001; i++)
            {
                // D4 pads to four digits, so the plates P0000 to P5000 sort as text in the same
                // order as their numbers.
                list.Add(Row("P" + i.ToString("D4"), gate));
            }

            ((IBindingList)list).ApplySort(TypeDescriptor.GetProperties(typeof(LPResult))["LicensePlate"], ListSortDirection.Descending);

            // 5001 rows are stored but only 5000 are shown; P5000, the last one added, comes first
            // after a descending sort, which shows that the sort ran over all stored rows and not
            // only over the shown ones.
            Assert.True(list.IsFull);
            Assert.Equal(5000, list.Count);
            Assert.Equal(5001, list.RawItems.Count);
            Assert.Equal("P5000", list[0].LicensePlate);
        }

        [Fact]
        public void TimeHeaderSortsTheRowsBothWays()
        {
            // The grid and its form need a thread that runs a message loop.
            Dialogs.OnUiThread(() =>
            {
                var gate = new TestSite().Metadata;
                var t0 = DateTime.UtcNow;
                var list = new DataGridViewBindingList<LPResult> { Filter = new LPResultFilter("", new[] { gate }, Direction.Any, new LicensePlateListType[0], new Guid[0], false) };
                // Minutes 2, 3 and 1 are added in an order that is neither ascending nor
                // descending, and each row's id equals its minute.
                foreach (var (plate, minute) in new[] { ("BBB222", 2), ("AAA111", 3), ("CCC333", 1) })
                {
                    list.Add(new LPResult(minute, gate, "Gate", plate, t0.AddMinutes(minute), new List<LpListInfo>(), Direction.Unknown));
                }
                var grid = new LpDataGrid();
                grid.SetLpData(list);
                using (var form = new System.Windows.Forms.Form())
                {
                    form.Controls.Add(grid);
                    form.Show();
                    // The column and the inner grid are private fields reached by name; the click
                    // is a left click on the header row (index -1) of the TimeStampUtc column.
                    var time = Dialogs.Field<System.Windows.Forms.DataGridViewColumn>(grid, "TimeStampUtc");
                    var click = new object[] { Dialogs.Field<System.Windows.Forms.DataGridView>(grid, "lpGrid"), new System.Windows.Forms.DataGridViewCellMouseEventArgs(time.Index, -1, 0, 0, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, 0, 0, 0)) };
                    var headerClick = typeof(LpDataGrid).GetMethod("DataGridView1_ColumnHeaderMouseClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

                    // The first click orders by time ascending, putting CCC333 at minute 1 first;
                    // a second click on the same header reverses it, and the bound list itself is
                    // reordered.
                    headerClick.Invoke(grid, click);
                    Assert.Equal(new[] { "CCC333", "BBB222", "AAA111" }, list.Select(r => r.LicensePlate));
                    headerClick.Invoke(grid, click);
                    Assert.Equal(new[] { "AAA111", "BBB222", "CCC333" }, list.Select(r => r.LicensePlate));
                }
            });
        }

        [Fact]
        public void SyncPlaybackOpensThePlaybackWorkspaceAtTheViewedTime()
        {
            new TestSite();
            var sent = new List<Message>();
            // One receiver per message id records each message sent; returning null is the
            // handler's answer, and the receivers are unregistered right after the click so that
            // later messages do not reach this list.
            var receivers = new[] { "SmartClient.ChangeModeCommand", "SmartClient.ShowWorkSpaceCommand", "SmartClient.PlaybackCommand" }
                .Select(id => EnvironmentManager.Instance.RegisterReceiver((m, d, s) => { sent.Add(m); return null; }, new MessageIdFilter(id))).ToList();
            var details = new LicensePlateDetails();

            // The click handler is called directly with a null sender and empty event args.
            Dialogs.Invoke(details, "SyncPlayback_Click");
            receivers.ForEach(EnvironmentManager.Instance.UnRegisterReceiver);

            // The click first changes the client mode, then shows the built-in playback workspace,
            // and then sends a Goto playback command.
            Assert.Equal(new[] { "SmartClient.ChangeModeCommand", "SmartClient.ShowWorkSpaceCommand", "SmartClient.PlaybackCommand" }, sent.Select(m => m.MessageId));
            Assert.Equal(ClientControl.PlaybackBuildInWorkSpaceId, ((FQID)sent[1].Data).ObjectId);
            Assert.Equal("Goto", ((PlaybackCommandData)sent[2].Data).Command);
        }
    }
}
