/*
 * Steps the user through a list of video search items one at a time, letting them pick snapshots
 * for each item before a report description is built. Loading starts shortly after the form opens.
 * Each press of the create/next button stores the chosen snapshots on the current item and moves
 * to the next item, and the dialog closes with OK after the last one. The step size chosen for a
 * camera is saved in a settings store and restored whenever an item from that camera loads.
 * Callers can then read VideoSearchReport and CreateOutputFileName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Controls.Snapshot;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.UI.Util;
using VideoOS.Platform;
using VideoOS.Platform.Login;

namespace Telvonex.OptimizerCommon.Util.Reports
{
    internal partial class CreateVideoSearchReportWizard : Form
    {
        [Localizable(false)]
        private const string MilestoneFolderName = "Milestone";
        [Localizable(false)]
        private const string DateTimeFormat = "yyyy-MM-dd--HH-mm-ss";
        /// <summary>
        /// Per-camera settings, read on every item load and written whenever the user changes the
        /// step size.
        /// </summary>
        private readonly ReportWizardSettingsStore reportWizardSettingsStore;
        /// <summary>
        /// Holds the caller's own list. Snapshots are appended to its items and entries are
        /// replaced in place, so the caller sees these changes.
        /// </summary>
        private readonly List<VideoSearchItem> videoSearchItems;
        /// <summary>
        /// int.MaxValue means nothing is loaded yet. It can never equal a clamped index, so the
        /// first load always runs, and until then the step-size handler does nothing.
        /// </summary>
        private int videoSearchItemIndex = int.MaxValue;
        [Localizable(false)]
        private string stepSizeFormat = "{0} ms";
        /// <summary>
        /// Reads back the number that stepSizeFormat writes: "500 ms" gives 500.
        /// </summary>
        private Regex stepSizeRegex = new Regex(@"(\d+)\sms", RegexOptions.Compiled);
        /// <summary>
        /// Set while an item loads. Selecting the item's saved step size in the combo box fires the
        /// change handler, and this flag stops that handler from writing the value back to the
        /// store.
        /// </summary>
        private bool isLoadingVideoSearchItem;

        /// <summary>Get the video search report</summary>
        public VideoSearchReport VideoSearchReport => new VideoSearchReport(
                    ResourcesCommon.SearchReportDefaultTitle, 
                    reportNameTextBox.Text, 
                    notesTextBox.Text, 
                    DateTime.UtcNow,
                    LoginSettingsCache.LoginSettings?.FirstOrDefault()?.FullyQualifiedUserName,
                    new ReportSettings(useFrontPage: true), 
                    this.videoSearchItems);

        public CreateVideoSearchReportWizard(List<VideoSearchItem> videoSearchItems)
        {
            this.videoSearchItems = videoSearchItems;
            this.reportWizardSettingsStore = new ReportWizardSettingsStore();
            this.InitializeComponent();
            ClientControl.Instance.RegisterUIControlForAutoTheming(this);

            this.verticalDivider.BackColor = TelvonexColors.Grey5;
            this.reportDestinationLinkLabel.LinkColor = TelvonexColors.Blue4;
            // The default destination is a subfolder of the user's documents folder; it is not
            // created here.
            this.reportDestinationLinkLabel.Text = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + MilestoneFolderName;
            // The first entry is the minimum-step label. The other entries must match, character
            // for character, the text that LoadVideoSearchItem builds from a saved step size.
            this.stepSizeComboBox.Items.AddRange(new object[] {
                ResourcesCommon.MinimumStepSizeLable,
                string.Format(this.stepSizeFormat, 100),
                string.Format(this.stepSizeFormat, 200),
                string.Format(this.stepSizeFormat, 500),
                string.Format(this.stepSizeFormat, 1000)
            });
        }

        [Localizable(false)]
        /// <summary>Return the output filename</summary>
        public string CreateOutputFileName()
        {
            // Produces <destination>\<name>_<yyyy-MM-dd--HH-mm-ss>.pdf. An empty report name falls
            // back to the resource root name.
            var filenameRoot = ResourcesCommon.ReportFileRootName;
            if (!string.IsNullOrEmpty(this.reportNameTextBox.Text))
            {
                filenameRoot = this.MakeSafeFileName(this.reportNameTextBox.Text);
            }
            // Uses local time, unlike the UTC creation time stored in VideoSearchReport.
            var filenameTimestamp = DateTime.Now.ToString(DateTimeFormat);
            return this.reportDestinationLinkLabel.Text + @"\" + filenameRoot + "_" + filenameTimestamp + ".pdf";
        }

        private void LoadVideoSearchItem(int index)
        {
            try
            {
                // Clamps the index into range: with 5 items, 7 becomes 4 and -2 becomes 0.
                // Reloading the current index returns without doing anything.
                index = Math.Max(0, Math.Min(this.videoSearchItems.Count - 1, index));
                if (index == this.videoSearchItemIndex)
                {
                    return;
                }

                this.isLoadingVideoSearchItem = true;
                this.videoSearchItemIndex = index;
                var videoSearchItem = this.videoSearchItems[this.videoSearchItemIndex];

                // Shows a one-based position, so the third of five items reads "3 / 5".
                var fullHeader = string.Format("{0} / {1}", this.videoSearchItemIndex + 1, this.videoSearchItems.Count);
                this.videoSearchItemTitle.Text = string.Format("{0}: {1}", fullHeader, videoSearchItem.Title);
                this.cameraNameLabel.Text = videoSearchItem.Camera.Name;
                this.timestampLabel.Text = videoSearchItem.Timestamp.ToLocalTime().ToString();

                var deviceSettings = this.reportWizardSettingsStore.GetDeviceSettings(videoSearchItem.Camera.FQID);
                // A zero or negative saved step size selects the minimum label.
                if (deviceSettings.StepSizeMs <= 0)
                {
                    this.stepSizeComboBox.SelectedItem = ResourcesCommon.MinimumStepSizeLable;
                }
                else
                {
                    var stepSizeStr = string.Format(this.stepSizeFormat, deviceSettings.StepSizeMs);
                    // Builds text such as "200 ms" and selects it. A step size that is not in the
                    // list gives -1, which clears the selection.
                    this.stepSizeComboBox.SelectedIndex = this.stepSizeComboBox.FindStringExact(stepSizeStr);
                }

                // Resets the selector to this item's camera and time, using the saved step size.
                this.snapshotSelector.Init(videoSearchItem.Camera.FQID, videoSearchItem.Timestamp, deviceSettings.StepSizeMs);

                this.createAndNextButton.Text = this.IsLastResult() ?
                    ResourcesCommon.ReportCreate :
                    ResourcesCommon.ReportNext;
                // The flag is cleared only when the load succeeds.
                this.isLoadingVideoSearchItem = false;
            }
            catch (Exception ex)
            {
                // On any load failure, shows the message, closes the wizard and then reports the
                // exception.
                new InfoDisplay(string.Format(ResourcesCommon.ReportSearchItemLoadError, ex.Message)).ShowDialog();
                this.Close();
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Also true while the index is still int.MaxValue, because the comparison is &gt;=.
        /// </summary>
        private bool IsLastResult()
        {
            return this.videoSearchItemIndex >= this.videoSearchItems.Count - 1;
        }

        private string MakeSafeFileName(string text)
        {
            // Set invalid filename chars as '_' char.
            foreach (char invalidFilenameChar in Path.GetInvalidFileNameChars())
            {
                // Path separators are among the replaced characters, so "a/b" becomes "a_b".
                text = text.Replace(invalidFilenameChar, '_');
            }

            return text;
        }

        private void CreateVideoSearchReportWizard_Load(object sender, EventArgs e)
        {
            try
            {
                // Defers the first load about 100 ms on a pool thread, then marshals it back with
                // Invoke because controls must be touched on the UI thread. This catch sees only
                // scheduling errors; LoadVideoSearchItem handles its own failures.
                Task.Delay(100).ContinueWith((a) =>
                {
                    this.Invoke(new Action<int>(this.LoadVideoSearchItem), 0);
                });
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void ReportDestinationLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                var folderBrowserDialog = new FolderBrowserDialog();
                if (DialogResult.OK == folderBrowserDialog.ShowDialog())
                {
                    // Only the label text holds the destination, and CreateOutputFileName reads it
                    // back from there.
                    this.reportDestinationLinkLabel.Text = folderBrowserDialog.SelectedPath;
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void CreateAndNextButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Set timestamp to earliest snapshot
                if (this.snapshotSelector.SelectedSnapshots.Count > 0)
                {
                    // Rebuilds the item with the same title, camera and fields, which replaces the
                    // list slot.
                    this.videoSearchItems[this.videoSearchItemIndex] = 
                        new VideoSearchItem(
                            this.videoSearchItems[this.videoSearchItemIndex].Title,
                            this.snapshotSelector.SelectedSnapshots.Min(s => s.Timestamp),
                            this.videoSearchItems[this.videoSearchItemIndex].Camera,
                            this.videoSearchItems[this.videoSearchItemIndex].Fields
                            );
                }

                var snapshots = this.snapshotSelector.SelectedSnapshots.Select(s => s.Image);
                // Runs after the replacement, so the snapshots land on the item that is now in the
                // list.
                this.videoSearchItems[this.videoSearchItemIndex].Snapshots.AddRange(snapshots);

                // On the last item the dialog returns OK. Otherwise the next item loads, which
                // also relabels the button.
                if (this.IsLastResult())
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
                else
                {
                    this.LoadVideoSearchItem(this.videoSearchItemIndex + 1);
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        private void StepSizeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Ignores changes made by LoadVideoSearchItem itself.
                if (this.isLoadingVideoSearchItem)
                {
                    return;
                }

                // Nothing is loaded yet, because the index is still int.MaxValue.
                if (this.videoSearchItemIndex >= this.videoSearchItems.Count)
                {
                    return;
                }

                var selectedItem = (string)this.stepSizeComboBox.SelectedItem; ;
                if (selectedItem == ResourcesCommon.MinimumStepSizeLable)
                {
                    // The minimum label maps to 0 ms, which LoadVideoSearchItem reads back as the
                    // minimum label because it is <= 0.
                    this.snapshotSelector.MinStepSizeMs = 0;
                }
                else
                {
                    var stepSizeMatch = this.stepSizeRegex.Match(selectedItem);
                    if (stepSizeMatch.Success)
                    {
                        // "200 ms" yields 200. An entry that does not match leaves MinStepSizeMs
                        // unchanged, and that unchanged value is still saved below.
                        if (double.TryParse(stepSizeMatch.Groups[1].Value, out double stepSizeMs))
                        {
                            this.snapshotSelector.MinStepSizeMs = stepSizeMs;
                        }
                    }
                }

                var fqid = this.videoSearchItems[this.videoSearchItemIndex].Camera.FQID;
                var deviceSettings = this.reportWizardSettingsStore.GetDeviceSettings(fqid);
                // Saves the selector's resulting step size for this camera, so the next item from
                // the same camera starts with it.
                deviceSettings.StepSizeMs = this.snapshotSelector.MinStepSizeMs;
                this.reportWizardSettingsStore.SetDeviceSettings(fqid, deviceSettings);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
