/*
 * Tests the setup paths of the plug-in: the welcome screen choosing cameras or turning the tab
 * off, the camera list form adding and removing metadata devices, the scan that keeps only cameras
 * running a plate reader, one-at-a-time handling of driver answers, and the options page saving
 * its flags. Site writes a fresh site folder with three cameras and loads it as the configuration,
 * so each test calls it first. SavedCameras and SavedFlags read back what a new manager or the
 * next start would get from the options configuration. Tests that show dialogs run on the shared
 * UI thread and register Dialogs.WhenShown before the call that opens the modal dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Telvonex.EventExplorer;
using Telvonex.EventExplorer.Client;
using Telvonex.EventExplorer.Client.Filters;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.UI.Elements;
using VideoOS.Platform;
using VideoOS.Platform.StandIn;
using VideoOS.Platform.UI;
using Xunit;

namespace Telvonex.Tests.Client
{
    public class SetupTests
    {
        /// <summary>
        /// The ids are static, so every test in the class uses the same ones; each Site call writes
        /// them into a new folder, always pairing Metadata[i] with Cameras[i].
        /// </summary>
        private static readonly Guid[] Cameras = { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() };
        private static readonly Guid[] Metadata = { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() };

        /// <summary>
        /// Three cameras with metadata devices, an administrator, and app lists: the first camera
        /// runs a plate reader, the second only another app, the third has no app list (404).
        /// </summary>
        private static void Site()
        {
            // Camera names are "Camera 0" to "Camera 2" and metadata names "Metadata 0" to
            // "Metadata 2", matching their array index.
            var folder = TestSite.NewFolder(
                "{ \"users\": [ { \"name\": \"admin\", \"roles\": [ \"Administrators\" ] } ], " +
                "\"cameras\": [ " + string.Join(", ", Cameras.Select((c, i) => $"{{ \"id\": \"{c}\", \"name\": \"Camera {i}\" }}")) + " ], " +
                "\"metadata\": [ " + string.Join(", ", Metadata.Select((m, i) => $"{{ \"id\": \"{m}\", \"name\": \"Metadata {i}\", \"camera\": \"{Cameras[i]}\" }}")) + " ] }");
            var apps = new[] { "<application Name=\"PlateReader\" ApplicationID=\"413409\" Status=\"Running\"/>", "<application Name=\"Other\" ApplicationID=\"143348\" Status=\"Running\"/>" };
            // There are two app answers for three cameras, so only cameras 0 and 1 get a list.cgi
            // and camera 2 gets none.
            for (int i = 0; i < apps.Length; i++)
            {
                // The path matches the request that HoldingSender sends,
                // telvonex-cgi/applications/list.cgi under the camera's folder.
                var path = Path.Combine(folder, "devices", Cameras[i].ToString(), "telvonex-cgi", "applications");
                Directory.CreateDirectory(path);
                File.WriteAllText(Path.Combine(path, "list.cgi"), "<reply result=\"ok\">" + apps[i] + "</reply>");
            }
            // Loading points the configuration at the new folder; later MetadataItem and
            // GetOptionsConfiguration calls read from it.
            SiteFolder.Load(folder, Path.Combine(folder, "state"));
        }

        /// <summary>
        /// Looked up on each call, so the item comes from whichever site was loaded last.
        /// </summary>
        private static Item MetadataItem(int i) => Configuration.Instance.GetItem(Metadata[i], Kind.Metadata);

        /// <summary>
        /// The camera list as a new view item manager reads it from the options configuration.
        /// </summary>
        private static IEnumerable<Guid> SavedCameras()
        {
            // PropertiesLoaded makes a fresh manager read the saved list, so the result is what
            // was stored, not the state of the manager under test.
            var manager = new ExplorerWorkSpaceViewItemManager();
            manager.PropertiesLoaded();
            return manager.DeviceList.Select(d => d.FQID.ObjectId);
        }

        /// <summary>
        /// The user's flags as the next start reads them.
        /// </summary>
        private static LPRConfigUserSpecific SavedFlags() =>
            (LPRConfigUserSpecific)new XmlSerializer(typeof(LPRConfigUserSpecific)).Deserialize(
                new StringReader(Configuration.Instance.GetOptionsConfiguration(TelvonexEventExplorerDefinition.MyTelvonexEventExplorerId, true).OuterXml));

        [Fact]
        public void WelcomeScreenOpensTheSearchOnTheChosenCamerasOrTurnsTheTabOff()
        {
            Dialogs.OnUiThread(() =>
            {
                Site();
                // Both flags are set before Init, which reads them to choose the welcome screen.
                TelvonexEventExplorerDefinition.GlobaEnableLprPlugin = true;
                TelvonexEventExplorerDefinition.GlobaShowWellcomeScreen = true;
                var manager = new ExplorerWorkSpaceViewItemManager();
                var selector = (ExplorerWorkSpaceScreenSelector)manager.GenerateViewItemUserControl();
                selector.Init();
                var welcome = (ExplorerWorkSpaceWelcomeScreen)selector.Controls[0];

                // Registered before the click, as the camera list opens modally and the click
                // returns only once it closes; the handler adds device 0 as a user would, then
                // closes the form.
                Dialogs.WhenShown<CameraListForm>(form => { manager.AddDevice(MetadataItem(0)); form.Close(); });
                Dialogs.Invoke(welcome, "ConfigureCamerasButton_Click");

                // Once the camera list closes, the selector shows the search screen, whose filter
                // bar holds the chosen camera.
                var search = Assert.IsType<ExplorerWorkSpaceViewItemUserControl>(selector.Controls[0]);
                Assert.Equal(new[] { MetadataItem(0) }, Dialogs.Find<FilterBar>(search).Single().MetadataItems);
                Assert.False(TelvonexEventExplorerDefinition.GlobaShowWellcomeScreen);

                string notice = null;
                Dialogs.WhenShown<InfoDisplay>(info => { notice = Dialogs.Text(info); info.Close(); });
                // Ticking the welcome screen's box and then closing the selector turns the tab
                // off: a notice is shown and EnableLprPlugin is saved as false.
                Dialogs.Field<CheckBox>(welcome, "checkBox1").Checked = true;
                selector.Close();

                Assert.Equal(EventExplorer.Properties.Resources.DisplayTabInfo, notice);
                Assert.False(SavedFlags().EnableLprPlugin);
            });
        }

        [Fact]
        public void CameraListAddsThePickedMetadataDeviceAndRemovesTheSelectedOne()
        {
            Dialogs.OnUiThread(() =>
            {
                Site();
                var manager = new ExplorerWorkSpaceViewItemManager();
                // Device 1 is added first so the saved order shows the picked device appended
                // after it.
                manager.AddDevice(MetadataItem(1));
                var form = new CameraListForm(manager);
                form.Show();

                Dialogs.WhenShown<ItemPickerForm>(picker =>
                {
                    var list = picker.Controls.OfType<ListBox>().Single();
                    // Picks the item by its display name and sets DialogResult, which ends the
                    // picker's modal loop as OK.
                    list.SelectedItem = list.Items.Cast<Item>().Single(i => i.Name == "Metadata 0");
                    picker.DialogResult = DialogResult.OK;
                });
                Dialogs.Invoke(form, "Add_Click");
                Assert.Equal(new[] { Metadata[1], Metadata[0] }, SavedCameras());

                // Row 0 is Metadata 1, added first; removing it leaves Metadata 0 both in the grid
                // and in the saved list.
                var grid = Dialogs.Field<DataGridView>(form, "dataGridView");
                grid.Rows[0].Selected = true;
                Dialogs.Invoke(form, "RemoveButton_Click");

                Assert.Equal(new[] { "Metadata 0" }, grid.Rows.Cast<DataGridViewRow>().Select(r => ((Item)r.DataBoundItem).Name));
                Assert.Equal(new[] { Metadata[0] }, SavedCameras());
                form.Close();
            });
        }

        [Fact]
        public void ScanAddsOnlyCamerasRunningAPlateReader()
        {
            // Runs on the test thread; the scan shows no dialog.
            Site();
            var manager = new ExplorerWorkSpaceViewItemManager();

            // Constructing the form starts the scan; metadataItemList holds the devices still
            // waiting for an answer.
            var form = new ScanCamerasForm(manager);
            var unanswered = Dialogs.Field<Dictionary<FQID, Item>>(form, "metadataItemList");
            // Polls every 50 ms for up to 20 seconds until no answer is pending and at least one
            // device was added.
            for (var until = DateTime.UtcNow.AddSeconds(20); (unanswered.Count > 0 || manager.DeviceList.Count == 0) && DateTime.UtcNow < until; Thread.Sleep(50))
            {
            }
            // Gives any late answer time to change the device list before the asserts.
            Thread.Sleep(1500);
            form.Dispose();

            // Camera 2 has no list.cgi, yet it still leaves the pending set, so an unanswered
            // request is also treated as done.
            Assert.Empty(unanswered);
            Assert.Equal(new[] { Metadata[0] }, manager.DeviceList.Select(d => d.FQID.ObjectId));
            Assert.Equal(new[] { Metadata[0] }, SavedCameras());
        }

        /// <summary>
        /// Two cameras answer at once; the first answer is held until the second could have
        /// arrived, which it may only after the first is handled.
        /// </summary>
        [Fact]
        public void ScanAnswersAreHandedBackOneAtATime()
        {
            Site();
            // The sender counts two answers and notes, through the probe, whether two were being
            // handled at the same time.
            var sender = new HoldingSender();
            var service = new DriverCommandService();
            service.Start();
            service.AddSender(sender);

            // Both requests go out back to back, so both answers can be ready together.
            sender.Ask(Cameras[0]);
            sender.Ask(Cameras[1]);

            // The countdown of two reaches zero once both HandleResponse calls have run.
            Assert.True(sender.Answered.Wait(TimeSpan.FromSeconds(20)));
            // Overlapped stays false only if the second answer was handed back after the first
            // one's hold ended.
            Assert.False(sender.Probe.Overlapped);
        }

        private class HoldingSender : ISendDriverCommands
        {
            /// <summary>
            /// Starts at two, one per request sent.
            /// </summary>
            public readonly CountdownEvent Answered = new CountdownEvent(2);

            public readonly OverlapProbe Probe = new OverlapProbe();

            public event SendCommandEventHandler OnSendDriverCommand;

            /// <summary>
            /// Sends a GET for the camera's app list, passing the camera id as the last argument.
            /// </summary>
            public void Ask(Guid camera) =>
                OnSendDriverCommand(this, new SendCommandEventArgs(Configuration.Instance.GetItem(camera, Kind.Camera).FQID, Verb.GET, "telvonex-cgi/applications/list.cgi", string.Empty, camera.ToString()));

            public void HandleResponse(Response response)
            {
                // Each answer passes through the probe before being counted, so two answers
                // handled at once show up as Overlapped.
                Probe.Hold();
                Answered.Signal();
            }
        }

        [Fact]
        public void OptionsPageSavesTheFlagsAndTellsThatTheyTakeEffectAtTheNextStart()
        {
            Dialogs.OnUiThread(() =>
            {
                Site();
                // The starting values for all four flags; Init loads them into the page's check
                // boxes.
                TelvonexEventExplorerDefinition.GlobaEnableLprPlugin = true;
                TelvonexEventExplorerDefinition.GlobaShowWellcomeScreen = true;
                TelvonexEventExplorerDefinition.GlobalShowSpeedSearch = false;
                TelvonexEventExplorerDefinition.GlobalIncludePluginsInExports = false;
                var plugin = new TelvonexOptionsDialogPlugin();
                var page = plugin.GenerateUserControl();
                page.Init();
                // The check boxes are private fields reached by name, as the user would tick them.
                Dialogs.Field<CheckBox>(page, "lpTabCheckBox").Checked = false;
                Dialogs.Field<CheckBox>(page, "speedSearchCheckBox").Checked = true;
                Dialogs.Field<CheckBox>(page, "includePluginsInExportsCheckBox").Checked = true;

                string notice = null;
                // Turning the tab off makes SaveChanges show a notice that the change takes effect
                // at the next start.
                Dialogs.WhenShown<InfoDisplay>(info => { notice = Dialogs.Text(info); info.Close(); });
                Assert.True(plugin.SaveChanges());

                Assert.Equal(EventExplorer.Properties.Resources.DisplayTabInfo, notice);
                var saved = SavedFlags();
                // Turning the tab off also saves the welcome screen as off, while speed search and
                // exports are saved on.
                Assert.Equal(new[] { false, false, true, true }, new[] { saved.EnableLprPlugin, saved.ShowWellcomeScreen, saved.ShowSpeedSearch, saved.IncludePluginsInExports });

                // Changed back in the same dialog, the flags are saved again.
                Dialogs.Field<CheckBox>(page, "lpTabCheckBox").Checked = true;
                // Saving twice from the same page must write the new values and not keep the first
                // save's values.
                Dialogs.Field<CheckBox>(page, "speedSearchCheckBox").Checked = false;
                Assert.True(plugin.SaveChanges());
                saved = SavedFlags();
                // With the tab back on, the welcome flag is saved as true again, and speed search
                // as off.
                Assert.Equal(new[] { true, true, false }, new[] { saved.EnableLprPlugin, saved.ShowWellcomeScreen, saved.ShowSpeedSearch });
            });
        }
    }
}
