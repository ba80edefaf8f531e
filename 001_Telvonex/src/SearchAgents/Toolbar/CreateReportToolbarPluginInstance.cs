/*
 * Turns a selection of search results into a PDF report. Activate maps each result to a camera,
 * builds report items from the result's cached properties, and warns when some or all results have
 * no camera. It then runs a wizard, and on OK starts CreateReportAsync to write the PDF in the
 * background. A single notification object is shared across all of this: Activate hides it, the
 * report task shows progress and completion through it, and its button opens Explorer on the path
 * in lastReportLocation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.Util.Reports;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterCategories;
using VideoOS.Platform.Search.Results;

namespace Telvonex.SearchAgents.Toolbar
{
    /// <summary>
    /// A plugin instance that creates report from a selection of search results.
    /// </summary>
    public class CreateReportToolbarPluginInstance : SearchToolbarPluginInstance, IDisposable
    {
        private readonly SmartClientNotification smartClientNotification;
        /// <summary>
        /// Cleared when each report starts and set only after the PDF stream is closed, so the
        /// open-folder button never points at a report that is still being written or that failed.
        /// </summary>
        private string lastReportLocation;

        public CreateReportToolbarPluginInstance()
        {
            this.smartClientNotification = new SmartClientNotification(this);
            this.smartClientNotification.OnButtonClicked += this.SmartClientNotification_OnButtonClicked;
        }

        public override void Init()
        {
            try
            {
                this.Title = Properties.Resources.ReportToolbarTitle;
                this.Tooltip = Properties.Resources.ReportToolbarTooltip;
                this.Icon = Properties.Resources.Optimizer;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        public override ActivateResult Activate(IEnumerable<SearchResultData> searchResults)
        {
            try
            {
                this.smartClientNotification.Hide();

                // Results without a camera are skipped, so the list can be shorter than the input.
                // For example, 5 results with 2 unresolvable ones give 3 items, which shows the
                // partial warning below and still builds a 3-item report.
                var videoSearchItems = this.CreateVideoSearchItem(searchResults);
                if (videoSearchItems.Count == 0)
                {
                    var msgDisplay = new InfoDisplay(Properties.Resources.ReportToolbarAllMissingCameras);
                    msgDisplay.ShowDialog();
                    return ActivateResult.Default;
                }

                if (videoSearchItems.Count < searchResults.Count())
                {
                    var showMessage = new InfoDisplay(Properties.Resources.ReportToolbarSomeMissingCameras);
                    showMessage.ShowDialog();
                }

                var createVideoSearchReportWizard = new CreateVideoSearchReportWizard(videoSearchItems);

                if (System.Windows.Forms.DialogResult.OK == createVideoSearchReportWizard.ShowDialog())
                {
                    Tracker.Instance.TrackEvent("PDF Report Created", "ItemCount", videoSearchItems.Count);

                    var fileName = createVideoSearchReportWizard.CreateOutputFileName();
                    // The task is not awaited, so Activate returns while the PDF is still being
                    // written. From then on the user only hears about progress and the outcome
                    // through the notification.
                    CreateReportAsync(fileName, createVideoSearchReportWizard.VideoSearchReport).Track(Tracker.Instance, "Create Report");
                }

                // Disposed whether or not the user pressed OK; the file name and the report object
                // were read from it before this point.
                createVideoSearchReportWizard.Dispose();
                GC.Collect();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }

            return ActivateResult.Default;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The notification is the only owned object released here; it is released only on an
        /// explicit Dispose, not from a finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.smartClientNotification.Dispose();
            }
        }

        private async Task CreateReportAsync(string fileName, VideoSearchReport videoSearchReport)
        {
            try
            {
                this.lastReportLocation = string.Empty;
                this.smartClientNotification.Show(Properties.Resources.ReportToolbarCreateReportNotification, SmartClientMessageDataType.InfoAlertId);

                var file = new FileInfo(fileName);
                // Creating the folder first lets file.Create succeed for output paths whose
                // directory does not exist yet. file.Create also overwrites an existing file with
                // the same name.
                if (!file.Directory.Exists)
                {
                    file.Directory.Create();
                }

                using (var fs = file.Create())
                {
                    ISearchReportService searchReportService = new PdfSearchReportService();
                    // The stream stays open until CreateAsync finishes, and the using block closes
                    // it before the path is recorded.
                    await searchReportService.CreateAsync(videoSearchReport, fs, this.smartClientNotification);
                }

                this.lastReportLocation = fileName;

                this.smartClientNotification.Show(
                    string.Format(Properties.Resources.ReportToolbarReportCreatedNotification, Path.GetFileName(fileName)),
                    SmartClientMessageDataType.InfoAlertId,
                    Properties.Resources.ReportToolbarOpenFolder);

                Tracker.Instance.TrackEvent("Created PDF Search Report", "Context", "CentralizedSearch");
            }
            catch (Exception ex)
            {
                // The user is told about every failure. Only IO and access errors stop here; any
                // other exception is rethrown into the unawaited task.
                this.smartClientNotification.Show(
                    string.Format(Properties.Resources.ReportToolbarCreationError, ex.Message),
                    SmartClientMessageDataType.ErrorAlertId);
                if (ex is IOException || ex is UnauthorizedAccessException)
                {
                    // if we are not successful, we do not want to re-throw (we have already notified the user).
                }
                else
                {
                    // if this is an unhandled exception: rethrow
                    throw;
                }
            }
        }

        private List<VideoSearchItem> CreateVideoSearchItem(IEnumerable<SearchResultData> searchResults)
        {
            var items = new List<VideoSearchItem>();
            foreach (var searchResultData in searchResults)
            {
                var item = this.GetCameraFromSearchResult(searchResultData);
                if (item == null)
                {
                    Log.Error("Could not find camera for search result: " + searchResultData.Title);
                    continue;
                }

                // Blocks the calling thread on each result in turn until its cached properties are
                // available.
                ICollection<ResultProperty> cachedProperties = searchResultData.GetCachedPropertiesAsync().Result;
                // Properties that share a title collapse to the first one's value. For example,
                // two "Speed" entries of 40 and 55 keep 40.
                var properties = cachedProperties.GroupBy(p => p.Title).ToDictionary(g => g.Key, g => g.First().Value);

                items.Add(new VideoSearchItem(searchResultData.Title, searchResultData.TriggerTime, item, properties));
            }
            return items;
        }

        /// <summary>
        /// Camera results are used as they are, and metadata items map to their first related
        /// camera. Any other kind returns null, and the caller then drops that result.
        /// </summary>
        private Item GetCameraFromSearchResult(SearchResultData searchResult)
        {
            if (searchResult.Item.FQID.Kind == Kind.Camera)
            {
                return searchResult.Item;
            }
            if (searchResult.Item.FQID.Kind == Kind.Metadata)
            {
                return DeviceItem.GetFirstRelatedCamera(searchResult.Item);
            }

            return null;
        }

        private void SmartClientNotification_OnButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // The /select switch with the quoted path opens Explorer with the report
                // highlighted; the quotes keep a path containing spaces as one argument.
                System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + this.lastReportLocation + "\"");
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }
    }
}
