/*
 * Hosts a Smart Client workspace view that searches license plate metadata events, either live or
 * over a chosen time range, lists the reads in a filterable grid and plays back video for the
 * selected read. The constructor places an image viewer and a playback control on one shared
 * playback controller, wires the filter bar and grid events, and starts a search. StartSearchAsync
 * takes a new cookie and cancellation source, reloads the license plate lists and runs an
 * LpvEventSearcher. Its OnMatch callbacks pass through UpdateData onto the UI thread and into
 * lpBindingList. Applying the filter bar only re-filters that list, while its refresh event starts
 * a new search. Close cancels the search and releases the viewer, playback control and controller
 * before disposing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telvonex.ApplicationTracking;
using Telvonex.SearchAgents;
using Telvonex.EventExplorer.Properties;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Administration.ListManagement;
using Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate;
using Telvonex.OptimizerCommon.Metadata;
using Telvonex.OptimizerCommon.Metadata.EventSearch;
using Telvonex.OptimizerCommon.Metadata.EventSearch.Acap;
using Telvonex.OptimizerCommon.Metadata.Source;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.UI.Util;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using Message = VideoOS.Platform.Messaging.Message;
using Telvonex.EventExplorer.Client.Filters;

namespace Telvonex.EventExplorer.Client
{
    /// <summary>
    /// User Control for Smart Client Workspace ViewItem.
    /// </summary>
    internal class ExplorerWorkSpaceViewItemUserControl : ViewItemUserControl
    {
        /// <summary>
        /// Used as the event name of every EventRule built in SetLpFilter.
        /// </summary>
        [Localizable(false)] private readonly string eventName = "LPR";

        /// <summary>
        /// Name of the simple item whose value GetDirection parses into a Direction.
        /// </summary>
        [Localizable(false)] private readonly string ffgroupDirectionKey = "carMoveDirection";

        /// <summary>
        /// Shows warnings such as a missing camera; it is hidden when a search starts and on Close,
        /// and disposed in Dispose.
        /// </summary>
        private readonly SmartClientNotification notification;

        /// <summary>
        /// Holds every raw result of the current search; its Filter decides which rows are visible.
        /// The grid and the export button share this same instance.
        /// </summary>
        private readonly DataGridViewBindingList<LPResult> lpBindingList = new DataGridViewBindingList<LPResult>();
        private readonly ExplorerWorkSpaceViewItemManager viewItemMgr;

        private IContainer components;
        private SplitContainer mainSplitContainer;
        private SplitContainer splitContainer2;
        private TableLayoutPanel LpSearchPanel;
        private TableLayoutPanel tableLayoutPanel3;
        private Panel borderPanel;
        private Button lpSelectButton;
        private Label searchResultsCountLabel;
        private TableLayoutPanel tableLayoutPanel1;
        private LicensePlateDetails licensePlateDetails;
        private Panel playbackPanel;
        private LpDataGrid lpDataGrid;
        private ExportButton exportButton;
        private Telvonex.OptimizerCommon.UI.Controls.MarqueeBar marqueeBar;
        private FilterBar filterBar;
        private Panel horizontalBar;

        /// <summary>
        /// Identifies the latest search; UpdateData drops matches whose cookie parses to a
        /// different Guid, so results from a superseded search never reach the grid.
        /// </summary>
        private Guid currentCookie = Guid.Empty;
        private object themeChangedReceiver;
        /// <summary>
        /// True means the button selects all visible rows; false means it deselects them.
        /// Recomputed by SetSelectAllButtonState.
        /// </summary>
        private bool selectAllMode = true;
        private PlaybackUserControl playbackUserControl;
        /// <summary>
        /// Playback controller shared by the image viewer, playback control and details panel;
        /// released in Close.
        /// </summary>
        private FQID playbackFQID;
        private ImageViewerControl imageViewerControl;

        /// <summary>
        /// Snapshot of the license plate lists taken at the start of each search and read by
        /// CreateLPResult to tag each read.
        /// </summary>
        private List<LicensePlateList> lpLists;

        /// <summary>
        /// Its cache is refreshed and its lists re-read once per search in StartSearchAsync.
        /// </summary>
        private ISynchronizableListService<LicensePlateElement> listService = new AlpvListService();

        /// <summary>
        /// Cancellation token source for the current search/export operation.
        /// Null when no operation is in progress.
        /// </summary>
        private CancellationTokenSource cts;

        /// <summary>
        /// Initializes a new instance of the Telvonex.EventExplorer.Client.ExplorerWorkSpaceViewItemUserControl class.
        /// </summary>
        /// <param name="viewItemMgr">View item manager.</param>
        public ExplorerWorkSpaceViewItemUserControl(ExplorerWorkSpaceViewItemManager viewItemMgr)
        {
            notification = new SmartClientNotification(this);

            // The returned handle is kept so Close can unregister the theme receiver.
            themeChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(
                ThemeChangedIndicationHandler,
                new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication));

            this.viewItemMgr = viewItemMgr;

            InitializeComponent();

            // Must follow InitializeComponent, since filterBar is created there.
            filterBar.SetViewItemManager(viewItemMgr);

            // Sizes are divided by the scale factor: at 192 DPI the factor is 0.5, so the minimum
            // panel width becomes 1100 and the splitter distance 1600; at 96 DPI they stay 550 and
            // 800.
            float dpiScaling = GetDpiSettings();
            mainSplitContainer.Panel1MinSize = (int) (550f / dpiScaling);
            mainSplitContainer.SplitterDistance = (int) (800f / dpiScaling);

            Dock = DockStyle.Fill; // Fill free space. Good for wizard pages.

            ClientControl.Instance.RegisterUIControlForAutoTheming(this);

            // The viewer fills the left panel of splitContainer2; Close removes it from there
            // again.
            imageViewerControl = ClientControl.Instance.GenerateImageViewerControl(WindowInformation);
            splitContainer2.Panel1.Controls.Add(imageViewerControl);
            imageViewerControl.Dock = DockStyle.Fill;

            // The playback control is configured and refreshed before it is docked into
            // playbackPanel.
            playbackUserControl = ClientControl.Instance.GeneratePlaybackUserControl(WindowInformation);
            playbackUserControl.ShowTallUserControl = true;
            playbackUserControl.ShowSpeedControl = true;
            playbackUserControl.ShowTimeSpanControl = true;
            playbackUserControl.Refresh();

            playbackUserControl.Dock = DockStyle.Fill;
            playbackPanel.Controls.Add(playbackUserControl);

            // One controller drives the playback control, the image viewer and the details panel,
            // so they all show the same time.
            playbackFQID = ClientControl.Instance.GeneratePlaybackController();

            playbackUserControl.Init(playbackFQID);

            imageViewerControl.PlaybackControllerFQID = playbackFQID;
            licensePlateDetails.PlaybackControllerFQID = playbackFQID;

            // Grid and export button use the same list, so an export sees the same results and
            // selection as the grid.
            lpDataGrid.SetLpData(lpBindingList);
            exportButton.DataSource = lpBindingList;

            // ApplyFilter only re-filters the loaded results; RefreshSearch throws them away and
            // searches again.
            filterBar.ApplyFilter += (o, e) => FilterBar_ApplyFilter();
            filterBar.RefreshSearch += (o, e) => StartSearchAsync().Track(Tracker.Instance, "LPV Search");
            lpDataGrid.ActiveChanged += LpDataGrid_ActiveChanged;
            lpDataGrid.SelectionChanged += (o, e) => SetSelectAllButtonState();

            // The initial filter is set here, before the first search, because
            // SetSearchResultCountLabel and SetSelectAllButtonState call IsMatch on the binding
            // list's Filter.
            UpdateAppearance();
            FilterBar_ApplyFilter();

            // If Init runs afterwards, its search cancels this one through cts and takes a new
            // cookie, so this search's late matches are dropped.
            StartSearchAsync().Track(Tracker.Instance, null);
        }

        /// <summary>
        /// Gets whether to show toolbar for this view item. Currently no control uses this.
        /// </summary>
        public override bool ShowToolbar => false;

        /// <summary>
        /// Called when the user control is initially loaded.
        /// </summary>
        public override void Init()
        {
            // Every call restarts the search, cancelling any search still running.
            StartSearchAsync().Track(Tracker.Instance, "LPV Search");
        }

        /// <summary>
        /// Called when the user closes the view item.
        /// </summary>
        public override void Close()
        {
            // A single try covers every step, so an exception in an early step skips the later
            // releases and is only tracked.
            try
            {
                notification.Hide();

                // Cancels the running search's token; that search's finally then leaves the
                // progress bar alone.
                cts?.Cancel();

                // Nulling the handle makes a second Close skip unregistering.
                if (themeChangedReceiver != null)
                {
                    EnvironmentManager.Instance.UnRegisterReceiver(themeChangedReceiver);
                    themeChangedReceiver = null;
                }

                // The viewer is disconnected, closed and disposed, then nulled.
                if (imageViewerControl != null)
                {
                    imageViewerControl.Disconnect();
                    imageViewerControl.Close();
                    imageViewerControl.Dispose();
                    imageViewerControl = null;
                }

                // Clears the panel that hosted the viewer just disposed.
                splitContainer2.Panel1.Controls.Clear();

                if (playbackUserControl != null)
                {
                    playbackUserControl.Close();
                    playbackUserControl.Dispose();
                    playbackUserControl = null;
                }

                // The controller is released only after both controls that use it have been
                // closed.
                if (playbackFQID != null)
                {
                    ClientControl.Instance.ReleasePlaybackController(playbackFQID);
                    playbackFQID = null;
                }

                // Close ends by disposing this control itself.
                Dispose();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Updates data grid with full dataset and set new filter. Ignores changes in filter.
        /// </summary>
        private void FilterBar_ApplyFilter()
        {
            try
            {
                // no need to apply filters that are already applied
                var previousFilter = lpBindingList.Filter as LPResultFilter;

                // Built from the filter bar's current state, then compared with the previous
                // filter so an unchanged filter is not reassigned.
                var newFilter = new LPResultFilter(
                    filterBar.SearchText,
                    filterBar.MetadataItems.ToList(), // Guard against one-time iterators
                    filterBar.Direction,
                    filterBar.SelectedTypes.ToList(), // Guard against one-time iterators
                    filterBar.SelectedSites.ToList(), // Guard against one-time iterators
                    filterBar.FilterOnLists);

                if (newFilter.Equals(previousFilter))
                {
                    return;
                }

                // Assigning Filter changes the visible rows without a new search; the sort glyph
                // and the count label are then refreshed to match.
                lpBindingList.Filter = newFilter;
                lpDataGrid.UpdateSortOrderGlyph();
                SetSearchResultCountLabel(true);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Reads the first simple item named by ffgroupDirectionKey and parses it
        /// case-insensitively. A missing item, a null value or text that doesn't parse gives
        /// Direction.Unknown.
        /// </summary>
        private Direction GetDirection(MatchEventArgs matchEventArgs)
        {
            var matchEventCarMoverDirection =
                matchEventArgs.SimpleItems.FirstOrDefault(s => s.Name == ffgroupDirectionKey)?.Value;

            if (matchEventCarMoverDirection != null &&
                Enum.TryParse(matchEventCarMoverDirection, true, out Direction direction))
            {
                return direction;
            }

            return Direction.Unknown;
        }

        /// <summary>
        /// Sets the lp data grid to empty and respects threading.
        /// </summary>
        private void ClearData()
        {
            // Called off the UI thread, it posts itself with BeginInvoke and returns, so the clear
            // happens later on the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() =>
                {
                    ClearData();
                }));
                return;
            }

            lpBindingList.Clear();
        }

        /// <summary>
        /// Returns 96 divided by the horizontal DPI, for example 0.5 at 192 DPI; if horizontal and
        /// vertical DPI differ by 0.01 or more it returns 1.
        /// </summary>
        private float GetDpiSettings()
        {
            var graphics = CreateGraphics();
            var dpiX = graphics.DpiX;
            var dpiY = graphics.DpiY;

            // No scaling when horizontal and vertical DPI differ
            if (Math.Abs(dpiX - dpiY) >= 0.01)
                return 1;

            // Scale relative to the default DPI of 96
            return 96 / dpiX;
        }

        /// <summary>
        /// Update data in the data grid (new data received).
        /// </summary>
        /// <param name="e">MatchEventArgs for the event.</param>
        private void UpdateData(MatchEventArgs e)
        {
            // Checked before marshalling, so no BeginInvoke is attempted on a grid whose handle is
            // gone.
            if (!lpDataGrid.IsHandleCreated)
            {
                return; // Avoid cross thread exception when closing the view, because of progress bar.
            }

            // Posts itself to the UI thread with the same event args, because matches can arrive
            // from the searcher's thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<MatchEventArgs>(o => { UpdateData(o); }), e);
                return;
            }

            // Only accept data that has the same cookie as the search
            if (Guid.TryParse(e.Cookie.ToString(), out Guid guid) && guid != currentCookie)
            {
                // A cookie that parses to a different Guid is dropped; a cookie that doesn't parse
                // as a Guid at all is accepted.
                return;
            }

            // In live mode a read with a known Id replaces the existing row, and new reads go to
            // the top so the newest is first; the count label updates per match. Otherwise reads
            // are appended, and the label is only refreshed when the search ends.
            if (filterBar.IsLive)
            {
                LPResult result = lpBindingList.RawItems.FirstOrDefault(i => i.Id == e.Id);
                if (result != null)
                {
                    lpBindingList.ReplaceItem(result, CreateLPResult(e));
                }
                else
                {
                    lpBindingList.Insert(0, CreateLPResult(e));
                }

                SetSearchResultCountLabel(true);
            }
            else
            {
                lpBindingList.Add(CreateLPResult(e));
            }
        }

        private LPResult CreateLPResult(MatchEventArgs matchEventArgs)
        {
            // May be null; the reads then have no camera name and no list tags.
            Item relatedCamera = DeviceItem.GetFirstRelatedCamera(matchEventArgs.MetadataItem);

            // The ACAP definition with the same event topic supplies, through its first filter
            // definition, the metadata key that holds the plate text. Without it the plate text
            // stays empty and no lists are attached.
            AcapDefinition acapDefinition = LpvAcapList.GetList().FirstOrDefault(a => a.EventTopic.Equals(matchEventArgs.EventTopic));
            string lpKey = acapDefinition?.FilterDefinitions?.FirstOrDefault()?.MetadataKey;

            string lpText = string.Empty;
            var lpLists = new List<LpListInfo>();

            if (lpKey != null)
            {
                lpText = matchEventArgs.SimpleItems.FirstOrDefault(s => s.Name == lpKey)?.Value ?? string.Empty;

                // Takes each list assigned to the related camera; none are taken when the camera
                // is null. A list holding this plate adds its type, owner and comment, and any
                // other list is added with type None.
                foreach (var list in this.lpLists.Where(l => relatedCamera != null && l.Devices.Any(d => d.Equals(relatedCamera.FQID))))
                {
                    var element = list.Elements.FirstOrDefault(el => el.LicensePlate.Equals(lpText));
                    if (element != null)
                    {
                        lpLists.Add(new LpListInfo(list.Id, list.Name, element.ListType, element.Owner, element.Comment));
                    }
                    else
                    {
                        lpLists.Add(new LpListInfo(list.Id, list.Name, LicensePlateListType.None, null, null));
                    }
                }

                // Keeps only the highest-ranking type, in the order Block, Allow, Custom. For
                // example, entries of Allow, Block and None leave only the Block entry, while
                // entries that are all None are kept as they are.
                if (lpLists.Any(l => l.ListType == LicensePlateListType.Block))
                {
                    lpLists = lpLists.Where(l => l.ListType == LicensePlateListType.Block).ToList();
                }
                else if (lpLists.Any(l => l.ListType == LicensePlateListType.Allow))
                {
                    lpLists = lpLists.Where(l => l.ListType == LicensePlateListType.Allow).ToList();
                }
                else if (lpLists.Any(l => l.ListType == LicensePlateListType.Custom))
                {
                    lpLists = lpLists.Where(l => l.ListType == LicensePlateListType.Custom).ToList();
                }
            }

            // The camera is shown by its ToString, or empty when there is none, and the timestamp
            // is stored in UTC.
            return new LPResult(
                matchEventArgs.Id,
                matchEventArgs.MetadataItem,
                relatedCamera != null ? relatedCamera.ToString() : string.Empty,
                lpText,
                matchEventArgs.Timestamp.ToUniversalTime(),
                lpLists,
                GetDirection(matchEventArgs));
        }

        /// <summary>
        /// Runs at construction and on each theme change message, and reads the current Smart
        /// Client theme every time.
        /// </summary>
        private void UpdateAppearance()
        {
            marqueeBar.ForeColor = TelvonexColors.Blue4;

            borderPanel.BackColor = ClientControl.Instance.Theme.BorderColor;

            // build theme
            var isDarkMode = ClientControl.Instance.Theme.ThemeType == ThemeType.Dark;
            // Dark themes use Grey10 for the bar and for the theme's border; light themes use
            // Grey4 for the bar and a fixed light grey border.
            horizontalBar.BackColor = isDarkMode ? TelvonexColors.Grey10 : TelvonexColors.Grey4;
            var theme = new Theme()
            {
                BackColor = ClientControl.Instance.Theme.BackgroundColor,
                ForeColor = ClientControl.Instance.Theme.TextColor,
                BorderColor = isDarkMode ? TelvonexColors.Grey10 : Color.FromArgb(240, 238, 238),
                ThemeHint = isDarkMode ? ThemeHint.Dark : ThemeHint.Light
            };

            // Reset to 20 on every theme change as well as at startup.
            splitContainer2.SplitterWidth = 20;
            lpDataGrid.ApplyTheme(theme);
            filterBar.ApplyTheme(theme);
        }

        /// <summary>
        /// Sets the Text and the Visibility of the Search Result Invalid Count Label.
        /// </summary>
        private void SetSearchResultCountLabel(bool show)
        {
            // Counts raw items that match the filter, so hidden rows are excluded. Exactly 1 picks
            // the singular text; 0 or more than 1 pick the plural text.
            if (show)
            {
                var shownRowsCount = lpBindingList.RawItems.Where(i => lpBindingList.Filter.IsMatch(i)).Count();
                searchResultsCountLabel.Text = string.Format(
                    shownRowsCount == 1
                        ? Resources.LpResultsCountSingle
                        : Resources.LpResultsCountMultipleOrNone,
                    shownRowsCount);
            }

            // Hiding only changes visibility; the previous text stays until the next show.
            searchResultsCountLabel.Visible = show;
        }

        private async Task StartSearchAsync()
        {
            // Capture the token before the first await.
            // This ensures the finally block always compares against the correct token,
            // even if cts has been replaced by a newer search before this one completes.
            CancellationToken token = default;

            // Declared outside the try so finally can detach the match handler even after a
            // failure.
            LpvEventSearcher lpvMetadataSearch = null;

            try
            {
                // The new cookie is set first, so any match from the old search that is still
                // being posted is rejected by UpdateData.
                currentCookie = Guid.NewGuid();

                // Cancelling the old source makes that search's finally skip stopping the progress
                // bar, which this search now owns.
                cts?.Cancel();

                ClearData();
                SetSelectAllButtonState();
                SetSearchResultCountLabel(false);
                notification.Hide();
                marqueeBar.Start();

                // Lists are reloaded for each search, so list tags reflect their state when the
                // search starts.
                listService.RefreshCache();
                lpLists = listService.GetLists(true).Cast<LicensePlateList>().ToList();

                // Live mode reads incoming metadata; otherwise recorded metadata is read over the
                // time range.
                var reader = filterBar.IsLive
                    ? (IMetadataReader)new MetadataLiveReader()
                    : new MetadataPlaybackReader();

                lpvMetadataSearch =
                    new LpvEventSearcher(
                        reader,
                        LpvAcapList.GetList());
                // Attached before StartAsync so no match is missed; detached again in finally.
                lpvMetadataSearch.OnMatch += LpvMetadataSearcher_OnMatch;
                SetLpFilter(lpvMetadataSearch);

                // Created after the setup steps. An exception before this point leaves token at
                // its default, which is never cancelled, so finally still stops the progress bar.
                cts = new CancellationTokenSource();
                token = cts.Token;

                // The cookie travels with the search parameters, so each match can be checked
                // against currentCookie.
                var parameters = new SearchParameters(
                    viewItemMgr.DeviceList.ToList(), // Guard against one-time iterators
                    filterBar.TimeRangeItem.TimeRange,
                    filterBar.IsLive,
                    currentCookie);

                // All live event gathering and filtering happens here.
                var report = await lpvMetadataSearch.StartAsync(parameters, token);

                // Don't track and log the search report when canceled
                if (filterBar.IsLive || !token.IsCancellationRequested)
                {
                    // Live searches are tracked and logged as complete even when cancelled;
                    // cancelled non-live searches are only logged at debug level.
                    TrackSearch(report, lpvMetadataSearch);
                    Log.Info($"Vehicle search complete (tab). {report}");
                }
                else
                {
                    Log.Debug($"Intermediate search report (tab): {report}");
                }
            }
            catch (Exception ex)
            {
                // Any failure is tracked and shown to the user as a notification, and finally
                // still runs.
                Tracker.Instance.TrackError("LPV Search Error", ex);

                var errorNotification = new InfoDisplay(Resources.SearchErrorInfo);
                errorNotification.ShowAsNotification(this);
            }
            finally
            {
                if (lpvMetadataSearch != null)
                {
                    // Detaching keeps a finished or failed searcher from posting more matches into
                    // this view.
                    lpvMetadataSearch.OnMatch -= LpvMetadataSearcher_OnMatch;
                }

                // Only stop the progress bar if no newer search has already taken over.
                // This prevents race conditions when the user triggers a new search
                // quickly after cancelling the previous one.
                if (!token.IsCancellationRequested)
                {
                    // Reached only when this search was not superseded, so its final result count
                    // is shown.
                    marqueeBar.Stop();
                    SetSearchResultCountLabel(true);
                }
            }
        }

        /// <summary>
        /// Failures here are tracked and swallowed so that telemetry never breaks a finished
        /// search.
        /// </summary>
        [Localizable(false)]
        private void TrackSearch(SearchReport searchReport, LpvEventSearcher lpvEventSearcher)
        {
            try
            {
                // Formats the found ACAPs as a bracketed list of quoted strings, for example two
                // ACAPs A and B give ["A","B"], and none gives [].
                var acaps = "[" +
                            string.Join(",",
                                lpvEventSearcher.AcapsFound.Select(a => "\"" + a.ToString() + "\"")) +
                            "]";

                // MatchCount is the sum of the match counts in all device reports; DeviceCount is
                // the number of device reports.
                Tracker.Instance.TrackEvent(
                    "Vehicle Search (tab)",
                    new Dictionary<string, string>
                    {
                        { "Acaps", acaps },
                        { "TimeRange", filterBar.TimeRangeItem.Type.ToString() }
                    },
                    new Dictionary<string, double>
                    {
                        { "MatchCount", searchReport.DeviceReports.Values.Sum(r => r.MatchCount) },
                        { "DeviceCount", searchReport.DeviceReports.Count }
                    });
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("License Plate Search (Tab) Tracking Error", ex);
            }
        }

        private void SetLpFilter(LpvEventSearcher lpvEventSearcher)
        {
            // Builds one rule per ACAP definition in LpvAcapList, each pairing eventName with that
            // definition's event topic.
            lpvEventSearcher.EventRules =
                LpvAcapList
                    .GetList()
                    .Select(a => new EventRule(eventName, a.EventTopic, null, null))
                    .ToList();
        }

        /// <summary>
        /// Sets the state of the button that selects/de-selects all currently visible  lp reads.
        /// </summary>
        private void SetSelectAllButtonState()
        {
            // Called off the UI thread, it posts itself with BeginInvoke and returns.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() =>
                {
                    SetSelectAllButtonState();
                }));
                return;
            }

            // Guard against one-time iterators
            if (!lpBindingList.RawItems.Where(i => lpBindingList.Filter.IsMatch(i)).All(lpr => lpr.Selected))
            {
                // Any visible row left unselected switches the button to select all. For example,
                // with three visible rows all selected it offers deselect all, and unchecking one
                // turns it back to select all.
                selectAllMode = true;
            }
            else if (!lpBindingList.Any())
            {
                // An empty list also offers select all.
                selectAllMode = true;
            }
            else
            {
                selectAllMode = false;
            }

            lpSelectButton.Text = selectAllMode
                ? Resources.LpSelectAll
                : Resources.LpDeselectAll;
        }

        /// <summary>
        /// Select all/deslect all shown lp reads.
        /// </summary>
        private void LpSelectButton_SelectAll_OnClick(object sender, EventArgs e)
        {
            // Covers all raw rows, so in select mode visible rows become selected while hidden
            // rows are cleared; in deselect mode every row is cleared.
            try
            {
                // Guard against one-time iterators
                foreach (var result in lpBindingList.RawItems)
                {
                    result.Selected = selectAllMode && lpBindingList.Filter.IsMatch(result);
                }

                // Refreshes the button text after the change.
                SetSelectAllButtonState();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("License Plate Results Selection Failed", ex);
            }
        }

        /// <summary>
        /// Exceptions are tracked here so that a faulty match does not propagate back into the
        /// searcher.
        /// </summary>
        private void LpvMetadataSearcher_OnMatch(object sender, MatchEventArgs e)
        {
            try
            {
                UpdateData(e);
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("LPV New Match Error", ex);
            }
        }

        /// <summary>
        /// Returns null as the reply to the theme message.
        /// </summary>
        private object ThemeChangedIndicationHandler(Message message, FQID destination, FQID source)
        {
            try
            {
                UpdateAppearance();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }

            return null;
        }

        /// <summary>
        /// Forwards a click on the control's surface through FireClickEvent and tracks any
        /// exception.
        /// </summary>
        private void ViewItemUserControlClick(object sender, EventArgs e)
        {
            try
            {
                FireClickEvent();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// Forwards a double click through FireDoubleClickEvent and tracks any exception.
        /// </summary>
        private void ViewItemUserControlDoubleClick(object sender, EventArgs e)
        {
            try
            {
                FireDoubleClickEvent();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }
        }

        /// <summary>
        /// On the active LP changed set videos.
        /// </summary>
        private void LpDataGrid_ActiveChanged(object sender, EventArgs e)
        {
            // With an active read, the playback control switches to the read's camera and the
            // viewer is disconnected, reconfigured for that camera, initialized and connected. A
            // null active read only disconnects the viewer.
            if (lpDataGrid.ActiveLpResult != null)
            {
                Item relatedCamera = DeviceItem.GetFirstRelatedCamera(lpDataGrid.ActiveLpResult.MetadataItem);
                if (relatedCamera != null)
                {
                    playbackUserControl.SetCameras(new List<FQID> { relatedCamera.FQID });

                    imageViewerControl.Disconnect();
                    imageViewerControl.EnableVisibleTimeStamp = true;
                    imageViewerControl.CameraFQID = relatedCamera.FQID;
                    imageViewerControl.EnableRecordedImageDisplayedEvent = true;
                    imageViewerControl.EnableMouseControlledPtz = true;
                    imageViewerControl.EnableMousePtzEmbeddedHandler = false;
                    imageViewerControl.EnableDigitalZoom = false;
                    imageViewerControl.Initialize();
                    imageViewerControl.Connect();
                    imageViewerControl.Selected = true;
                }
                else
                {
                    // Without a camera, a warning is shown and the viewer is disconnected, but the
                    // Goto below is still sent.
                    notification.Show(Resources.CameraNotFound, SmartClientMessageDataType.Warning, null);

                    imageViewerControl.Disconnect();
                }

                // Moves the shared playback controller to the read's UTC timestamp, so the viewer
                // and playback control show the moment of the read.
                EnvironmentManager.Instance.SendMessage(
                    new Message(
                        "SmartClient.PlaybackCommand",
                        new PlaybackCommandData
                        {
                            Command = "Goto",
                            DateTime = lpDataGrid.ActiveLpResult.TimestampUtc
                        }),
                    playbackFQID);
            }
            else
            {
                imageViewerControl.Disconnect();
            }
        }

        /// <summary>
        /// The notification is disposed inside the same check as components, only when disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                notification.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Forms Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = 
                new System.ComponentModel.ComponentResourceManager(typeof(ExplorerWorkSpaceViewItemUserControl));
            this.mainSplitContainer = new System.Windows.Forms.SplitContainer();
            this.LpSearchPanel = new System.Windows.Forms.TableLayoutPanel();
            this.horizontalBar = new System.Windows.Forms.Panel();
            this.filterBar = new Telvonex.EventExplorer.Client.Filters.FilterBar();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.lpSelectButton = new System.Windows.Forms.Button();
            this.searchResultsCountLabel = new System.Windows.Forms.Label();
            this.exportButton = new Telvonex.EventExplorer.Client.ExportButton();
            this.lpDataGrid = new Telvonex.EventExplorer.Client.LpDataGrid();
            this.marqueeBar = new Telvonex.OptimizerCommon.UI.Controls.MarqueeBar();
            this.borderPanel = new System.Windows.Forms.Panel();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.licensePlateDetails = new Telvonex.EventExplorer.Client.LicensePlateDetails();
            this.playbackPanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.mainSplitContainer)).BeginInit();
            this.mainSplitContainer.Panel1.SuspendLayout();
            this.mainSplitContainer.Panel2.SuspendLayout();
            this.mainSplitContainer.SuspendLayout();
            this.LpSearchPanel.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainSplitContainer
            // 
            resources.ApplyResources(this.mainSplitContainer, "mainSplitContainer");
            this.mainSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.mainSplitContainer.Name = "mainSplitContainer";
            // 
            // mainSplitContainer.Panel1
            // 
            this.mainSplitContainer.Panel1.BackColor = System.Drawing.Color.Transparent;
            this.mainSplitContainer.Panel1.Controls.Add(this.LpSearchPanel);
            this.mainSplitContainer.Panel1.Controls.Add(this.borderPanel);
            // 
            // mainSplitContainer.Panel2
            // 
            this.mainSplitContainer.Panel2.Controls.Add(this.splitContainer2);
            // 
            // LpSearchPanel
            // 
            resources.ApplyResources(this.LpSearchPanel, "LpSearchPanel");
            this.LpSearchPanel.Controls.Add(this.horizontalBar, 0, 1);
            this.LpSearchPanel.Controls.Add(this.filterBar, 0, 0);
            this.LpSearchPanel.Controls.Add(this.tableLayoutPanel3, 0, 4);
            this.LpSearchPanel.Controls.Add(this.lpDataGrid, 0, 2);
            this.LpSearchPanel.Controls.Add(this.marqueeBar, 0, 3);
            this.LpSearchPanel.Name = "LpSearchPanel";
            // 
            // horizontalBar
            // 
            resources.ApplyResources(this.horizontalBar, "horizontalBar");
            this.horizontalBar.Name = "horizontalBar";
            // 
            // filterBar
            // 
            resources.ApplyResources(this.filterBar, "filters");
            this.filterBar.Name = "filters";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.lpSelectButton, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.searchResultsCountLabel, 2, 0);
            this.tableLayoutPanel3.Controls.Add(this.exportButton, 1, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // lpSelectButton
            // 
            resources.ApplyResources(this.lpSelectButton, "lpSelectButton");
            this.lpSelectButton.Name = "lpSelectButton";
            this.lpSelectButton.UseVisualStyleBackColor = true;
            this.lpSelectButton.Click += new System.EventHandler(this.LpSelectButton_SelectAll_OnClick);
            // 
            // searchResultsCountLabel
            // 
            resources.ApplyResources(this.searchResultsCountLabel, "searchResultsCountLabel");
            this.searchResultsCountLabel.Name = "searchResultsCountLabel";
            // 
            // exportButton
            // 
            this.exportButton.DataSource = null;
            resources.ApplyResources(this.exportButton, "exportButton");
            this.exportButton.Name = "exportButton";
            // 
            // lpDataGrid
            // 
            this.lpDataGrid.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lpDataGrid, "lpDataGrid");
            this.lpDataGrid.Name = "lpDataGrid";
            // 
            // marqueeBar
            // 
            resources.ApplyResources(this.marqueeBar, "marqueeBar");
            this.marqueeBar.Name = "marqueeBar";
            // 
            // borderPanel
            // 
            this.borderPanel.BackColor = System.Drawing.SystemColors.ActiveCaption;
            resources.ApplyResources(this.borderPanel, "borderPanel");
            this.borderPanel.Name = "borderPanel";
            // 
            // splitContainer2
            // 
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.tableLayoutPanel1);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.licensePlateDetails, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.playbackPanel, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // licensePlateDetails
            // 
            resources.ApplyResources(this.licensePlateDetails, "licensePlateDetails");
            this.licensePlateDetails.Name = "licensePlateDetails";
            this.licensePlateDetails.PlaybackControllerFQID = null;
            this.licensePlateDetails.PlaybackUserControl = null;
            // 
            // playbackPanel
            // 
            resources.ApplyResources(this.playbackPanel, "playbackPanel");
            this.playbackPanel.Name = "playbackPanel";
            // 
            // ExplorerWorkSpaceViewItemUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.mainSplitContainer);
            this.Name = "ExplorerWorkSpaceViewItemUserControl";
            this.Click += new System.EventHandler(this.ViewItemUserControlClick);
            this.DoubleClick += new System.EventHandler(this.ViewItemUserControlDoubleClick);
            this.mainSplitContainer.Panel1.ResumeLayout(false);
            this.mainSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mainSplitContainer)).EndInit();
            this.mainSplitContainer.ResumeLayout(false);
            this.LpSearchPanel.ResumeLayout(false);
            this.LpSearchPanel.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
