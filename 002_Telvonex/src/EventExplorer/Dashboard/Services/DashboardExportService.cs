/*
 * Exports a chart as a PNG image to the clipboard or to a file, or exports chart data rows as CSV
 * text to a file. Both file exports go through ExportToFile. It asks GetFileName for a path
 * through a save dialog and stops silently if the dialog is cancelled. Otherwise it runs the
 * supplied write action while a Smart Client notification reports progress, success or error. The
 * chosen path is kept so that the notification's button can open Explorer with the exported file
 * selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Telvonex.EventExplorer.Dashboard.Data;
using Telvonex.EventExplorer.Properties;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.UI.Elements;
using Microsoft.Win32;
using VideoOS.Platform.Messaging;

namespace Telvonex.EventExplorer.Dashboard.Services
{
    [Localizable(false)]
    internal class DashboardExportService : IDashboardExportService, IDisposable
    {
        /// <summary>
        /// Uses hyphens because colons are not allowed in Windows file names; hour 14 and minute 05
        /// give "14-05".
        /// </summary>
        private const string DateTimeFormat = "yyyy-MM-dd HH-mm";
        /// <summary>
        /// Taken from the current culture's list separator, such as a comma or a semicolon. Both
        /// the CSV join and the quoting check use it.
        /// </summary>
        private readonly string csvSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        private readonly SmartClientNotification exportNotification;
        /// <summary>
        /// Set when the save dialog is confirmed and read by the notification button handler; null
        /// before the first file export.
        /// </summary>
        private string lastExportLocation;

        public DashboardExportService()
        {
            exportNotification = new SmartClientNotification(this);
            exportNotification.OnButtonClicked += ExportNotification_OnButtonClicked;
        }

        public void Dispose()
        {
            exportNotification.OnButtonClicked -= ExportNotification_OnButtonClicked;
            exportNotification.Dispose();
        }

        public void ExportAsPngToClipboard(BitmapSource chartBitmap)
        {
            // Goes straight to the clipboard with no dialog or notification.
            Clipboard.SetImage(chartBitmap);
        }

        public void ExportAsPngToFile(BitmapSource chartBitmap, string chartName, TimeInfo timeInfo)
        {
            // Encoding happens inside the action, so it runs only after a file name is chosen, and
            // ExportToFile catches its errors.
            ExportToFile(chartName, "PNG", Resources.PngFilter, timeInfo, fileName => { File.WriteAllBytes(fileName, GetPng(chartBitmap)); });
        }

        public void ExportAsCsv(IEnumerable<DataRow> dataRows, IEnumerable<TransformedColumn> columns, string chartName, TimeInfo timeInfo)
        {
            // Header names are wrapped in single quotes. Cell values are written with ToString and
            // are quoted when they contain the separator, a double quote or a line break.
            var headers = string.Join(csvSeparator, columns.Select(c => $"'{c.DisplayName}'"));
            var content = headers + Environment.NewLine;
            // Each row's cells are read by column key in column order, and rows are joined with
            // Environment.NewLine. The text is built before the dialog opens.
            content += string.Join(Environment.NewLine, dataRows.Select(row => string.Join(csvSeparator, columns.Select(c => QuoteCsvValue(row[c.Key].ToString())))));

            ExportToFile(chartName, "CSV", Resources.CsvFilter, timeInfo, fileName => { File.WriteAllText(fileName, content); });
        }

        private void ExportToFile(string chartName, string type, string filterString, TimeInfo timeInfo, Action<string> exportAction)
        {
            var fileName = GetFileName(chartName, type, filterString, timeInfo);
            if (string.IsNullOrEmpty(fileName))
            {
                // A cancelled dialog ends the export with no notification.
                return;
            }

            try
            {
                exportNotification.Show(string.Format(Resources.DashboardExportChartLoading, type), SmartClientMessageDataType.Info, null);

                // The success notification below carries the open-folder button text, which leads
                // to ExportNotification_OnButtonClicked.
                exportAction.Invoke(fileName);
                exportNotification.Show(
                    string.Format(Resources.DashboardExportChartSuccess, chartName, type, Path.GetFileName(fileName)),
                    SmartClientMessageDataType.Info,
                    Resources.ExportNotificationOpenFolder);

                // Report(1) runs only after the success message, so a failed write never reports
                // completion.
                exportNotification.Report(1);
            }
            catch (Exception e)
            {
                Log.Error("Error when exporting chart to PNG", e);

                exportNotification.Show(
                    string.Format(Resources.DashboardExportChartError, type, e.Message),
                    SmartClientMessageDataType.Error,
                    null);

                // IO and access errors are shown to the user and swallowed; any other exception is
                // rethrown after the error notification, and the bare throw keeps its stack trace.
                if (!(e is IOException || e is UnauthorizedAccessException))
                    throw;
            }
        }

        private string GetFileName(string chartName, string type, string filterString, TimeInfo timeInfo)
        {
            // "PNG" becomes ".png", which is used in the dialog filter, the default name and the
            // suffix check.
            var fileExtension = "." + type.ToLower();

            var saveFileDialog = new SaveFileDialog
            {
                Filter = filterString + "|*" + fileExtension,
                Title = string.Format(Resources.DashboardExportChartDialogTitle, chartName, type),
                FileName = $"{chartName} ({timeInfo.TimeRanges.From.ToLocalTime().ToString(DateTimeFormat)} - {timeInfo.TimeRanges.To.ToLocalTime().ToString(DateTimeFormat)}){fileExtension}"
            };

            var isOk = saveFileDialog.ShowDialog();
            string fileName = null;
            if (isOk == true && !string.IsNullOrEmpty(saveFileDialog.FileName))
            {
                lastExportLocation = Path.GetFullPath(saveFileDialog.FileName);
                fileName = saveFileDialog.FileName;

                // The check is case-sensitive, so "chart.PNG" becomes "chart.PNG.png".
                if (!fileName.EndsWith(fileExtension))
                    fileName += fileExtension;
            }

            return fileName;
        }

        private string QuoteCsvValue(string value)
        {
            // Values are quoted and inner quotes are doubled, so with a ";" separator, a;"b"
            // becomes "a;""b""".
            if (value.Contains(csvSeparator) || value.Contains("\"") || value.Contains("\n") || value.Contains("\r"))
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            return value;
        }

        private byte[] GetPng(BitmapSource bitmapSource)
        {
            // Encodes the bitmap as a single-frame PNG held in memory.
            var frame = BitmapFrame.Create(bitmapSource);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(frame);

            var stream = new MemoryStream();
            encoder.Save(stream);

            return stream.ToArray();
        }

        private void ExportNotification_OnButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // The /select switch opens the containing folder with the file highlighted.
                // Failures are sent to the tracker and are not rethrown.
                Process.Start("explorer.exe", "/select,\"" + lastExportLocation + "\"");
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex, null, null, null);
            }
        }
    }
}
