/*
 * User control around a split button whose menu exports the selected license plate results in
 * DataSource. CSV export takes the selected items from RawItems, including rows hidden by the
 * filter or page limit, and writes UTF-8 text after a save dialog. PDF export takes the selected
 * visible items, turns them into video search items, lets the report wizard configure the report,
 * and writes it asynchronously through CreateReportAsync. Both paths report progress and errors
 * through one Smart Client notification, whose button opens Explorer at lastReportLocation, and
 * both track an event with the item count.
 */
using Telvonex.ApplicationTracking;
using Telvonex.EventExplorer.Properties;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Controls;
using Telvonex.OptimizerCommon.UI.Elements;
using Telvonex.OptimizerCommon.Util.Reports;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.EventExplorer.Client
{
    class ExportButton : UserControl
    {
        /// <summary>
        /// Created only at run time, shared by both export paths and disposed with the control.
        /// </summary>
        readonly SmartClientNotification exportNotification;

        /// <summary>
        /// The date time format, when updating remember to update component
        /// </summary>
        [Localizable(false)]
        readonly string dateTimeFormat = "yyyy-MM-dd--HH-mm-ss";

        /// <summary>
        /// Used in the save dialog filter and to complete a chosen name that lacks the extension.
        /// </summary>
        [Localizable(false)]
        readonly string csvSuffix = ".csv";

        /// <summary>
        /// The default CSV name is this prefix, an underscore, the current local time in
        /// dateTimeFormat, and the suffix.
        /// </summary>
        [Localizable(false)]
        readonly string lpPrefix = "LicensePlatesExport";

        /// <summary>
        /// The file the notification's button selects in Explorer; a PDF export clears it first and
        /// sets it once the file is written.
        /// </summary>
        string lastReportLocation;
        readonly PdfExportService pdfExportService = new PdfExportService();

        public ExportButton()
        {
            this.InitializeComponent();
            ClientControl.Instance.RegisterUIControlForAutoTheming(this);
            
            // pdf export item
            this.button.AddMenuOption("PDF...", this.LpExportButton_ExportPdf_Clicked, null);
            // csv
            this.button.AddMenuOption("CSV...", this.LpExportButton_ExportCsv_Clicked, null);

            // In the designer the notification is not created, so exportNotification stays null
            // there.
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                this.exportNotification = new SmartClientNotification(this);
                this.exportNotification.OnButtonClicked += this.ExportNotification_OnButtonClicked;
            }
        }

        /// <summary>
        /// Assigned by the owning view. Enumerating it gives only visible rows, which the PDF path
        /// uses, while the CSV path reads RawItems.
        /// </summary>
        public DataGridViewBindingList<LPResult> DataSource { get; set; }

      
        /// <summary>
        /// Export LPs to CSV
        /// </summary>
        /// <param name="licensePlatesToExport"></param>
        void ExportToCsv(List<LPResult> licensePlatesToExport)
        {
            // A null or empty list shows the no-selection message instead of the save dialog.
            if (licensePlatesToExport != null && licensePlatesToExport.Any())
            {
                // The CSV text is built before the dialog opens and is discarded if the user
                // cancels.
                string csvString = new LpExportService().GetCsvContentAsString(licensePlatesToExport.Where(lp => lp.Selected).ToList());

                SaveFileDialog sfd = new SaveFileDialog
                {
                    Filter = Resources.CsvFilter + "|*" + this.csvSuffix,
                    Title = Resources.LpSaveExport,
                    FileName = this.lpPrefix + "_" +
                        DateTime.Now.ToString(this.dateTimeFormat)
                        + csvSuffix
                };

                var result = sfd.ShowDialog();
                var fileName = sfd.FileName;

                if (result == DialogResult.OK && !string.IsNullOrEmpty(fileName))
                {
                    // Completes a name typed without the extension, e.g. "plates" becomes
                    // "plates.csv".
                    if (!fileName.EndsWith(this.csvSuffix))
                    {
                        fileName += this.csvSuffix;
                    }

                    this.lastReportLocation = Path.GetFullPath(sfd.FileName);
                    try
                    {
                        // Tracked before the file is written, with the number of items passed in.
                        this.TrackExport(licensePlatesToExport.Count, "CSV Export Created");
                        this.exportNotification.Show(Resources.ExportNotificationLpExporting, SmartClientMessageDataType.Info);
                        File.WriteAllText(fileName, csvString, Encoding.UTF8);
                        this.exportNotification.Show(string.Format(Resources.ExportNotificationLpExported, licensePlatesToExport.Count, Path.GetFileName(fileName)),
                            SmartClientMessageDataType.Info,
                            Resources.ExportNotificationOpenFolder);
                        this.exportNotification.Report(1);
                    }
                    catch (Exception err)
                    {
                        Log.Error("Error when exporting to CSV", err);
                        this.exportNotification.Show(string.Format(Resources.ExportNotificationLpError, err.Message), SmartClientMessageDataType.Alert);
                        // Permission and I/O failures are shown to the user and absorbed; other
                        // exceptions go on to the click handler, which tracks them.
                        if (err is IOException || err is UnauthorizedAccessException)
                        {
                            // some expected errors when trying to save a file to a directory where we don't have permission
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }
            else
            {
                new InfoDisplay(Resources.ExportNoSelectionLp).ShowDialog();
            }
        }

      

        [Localizable(false)]
        void TrackExport(int itemCount, string exportName)
        {
            // Every export event carries IsTab set to "True" and the item count as a metric.
            Tracker.Instance.TrackEvent(exportName,
                              new Dictionary<string, string>
                              {
                                  { "IsTab", true.ToString() },
                              },
                              new Dictionary<string, double>
                              {
                                  { "ItemCount", itemCount }
                              });
        }

        void LpExportButton_ExportPdf_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Hides any message left from an earlier export before this one starts.
                this.exportNotification.Hide();

                // Enumerating DataSource yields only filtered, page-limited rows, unlike the CSV
                // path.
                List<LPResult> lpsToExport = this.DataSource.Where(lpr => lpr.Selected).ToList();
                if (!lpsToExport.Any())
                {
                    new InfoDisplay(Resources.ExportNoSelection).ShowDialog();
                    return;
                }

                // gather video search items
                List<VideoSearchItem> videoSearchItems = pdfExportService.CreateVideoSearchItems(lpsToExport);
                if (!videoSearchItems.Any())
                {
                    new InfoDisplay(Resources.ExportCameraNotFound).ShowDialog();
                    return;
                }


                // Fewer search items than selected results means some results could not be mapped.
                // With 10 selected and 8 mapped, the warning shows and the report continues with
                // the 8.
                if (videoSearchItems.Count < lpsToExport.Count)
                {
                    new InfoDisplay(Resources.ExportResultsExcluded).ShowDialog();
                }


                // create report
                CreateVideoSearchReportWizard wizard = new CreateVideoSearchReportWizard(videoSearchItems);
                var result = wizard.ShowDialog();
                if (DialogResult.OK == result)
                {
                    this.TrackExport(videoSearchItems.Count, "PDF Report Created");

                    var toFileName = wizard.CreateOutputFileName();
                    // The report task is not awaited, so the handler returns while the file is
                    // written; the task is handed to Track with the tracker.
                    CreateReportAsync(toFileName, wizard.VideoSearchReport).Track(Tracker.Instance, "Create Report");
                }
            }
            catch (Exception err)
             {
                Tracker.Instance.TrackException(err);
            }
        }


        void LpExportButton_ExportCsv_Clicked(object sender, EventArgs e)
        {
            try
            {
                // RawItems also covers selected results hidden by the filter or beyond the page
                // limit.
                ExportToCsv(DataSource.RawItems.Where(lp => lp.Selected).ToList());
            }
            catch (Exception err)
            {
                Tracker.Instance.TrackException(err);
            }
        }

        void ExportNotification_OnButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // Opens Explorer with the last exported file selected.
                Process.Start("explorer.exe", "/select,\"" + this.lastReportLocation + "\"" );
            }
            catch (Exception err)
            {
                Tracker.Instance.TrackException(err);
            }
        }

        async Task CreateReportAsync(string fileName, VideoSearchReport videoSearchReport)
        {
            try
            {
                // Cleared first, so the open-folder button doesn't point at an earlier report
                // while this one is created.
                this.lastReportLocation = string.Empty;

                this.exportNotification.Show(Resources.ExportNotificationCreating, SmartClientMessageDataType.Info);
                FileInfo fileInfo = new FileInfo(fileName);

                // Creates the whole missing folder path before the file is opened.
                if (!fileInfo.Directory.Exists)
                {
                    fileInfo.Directory.Create();
                }

                // create file and pass stream
                using (FileStream stream = fileInfo.Create())
                {
                    PdfSearchReportService reportService = new PdfSearchReportService();
                    await reportService.CreateAsync(videoSearchReport, stream, this.exportNotification);
                 }

                this.lastReportLocation = fileName;

                this.exportNotification.Show(string.Format(Resources.ExportNotificationCreated, Path.GetFileName(fileName)), 
                    SmartClientMessageDataType.Info, 
                    Resources.ExportNotificationOpenFolder);

                Tracker.Instance.TrackEvent("Created PDF Search Report", "Context", "LpvTab");
            }
            catch (Exception err)
            {
                this.exportNotification.Show(string.Format(Resources.ExportNotificationError, err.Message), SmartClientMessageDataType.Alert);
                // Permission and I/O failures end here after the alert; other exceptions fault the
                // returned task, which is observed only through Track.
                if (err is IOException || err is UnauthorizedAccessException)
                {
                    // some expected errors when trying to save a file to a directory where we don't have permission
                }
                else
                {
                    throw;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
                // The null-conditional call covers design mode, where the notification was never
                // created.
                this.exportNotification?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.button = new SplitButton();
            this.SuspendLayout();
            // 
            // button
            // 
            this.button.AutoSize = true;
            this.button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.button.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.button.ForceToolStrip = true;
            this.button.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.button.Location = new System.Drawing.Point(0, 0);
            this.button.Name = "lpExportButton";
            this.button.Padding = new System.Windows.Forms.Padding(0, 0, 18, 0);
            this.button.Size = new System.Drawing.Size(150, 150);
            this.button.TabIndex = 9;
            this.button.Text = "Export...";
            this.button.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.button.UseVisualStyleBackColor = true;
            // 
            // ExportButton
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.button);
            this.Name = "ExportButton";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        private System.ComponentModel.IContainer components;
        private SplitButton button;
    }
}
