/*
 * Builds CSV text for license plate results. The header cells come from localized resources, then
 * each result gets one line in the same seven-field order. Every result in the list is written,
 * whether or not it is Selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Telvonex.EventExplorer.Client
{
    internal class LpExportService : ILpExportService
    {
        public String GetCsvContentAsString(List<LPResult> licensePlateResults)
        {
            var csvHeader = string.Join(",", Properties.Resources.ExportCsvHeaderDateTime,
                                        Properties.Resources.ExportCsvHeaderLicensePlate,
                                        Properties.Resources.ExportCsvHeaderDeviceName,
                                        Properties.Resources.ExportCsvHeaderDirection,
                                        Properties.Resources.ExportCsvHeaderList,
                                        Properties.Resources.ExportCsvHeaderOwner,
                                        Properties.Resources.ExportCsvHeaderComment);

            // Commas are removed rather than quoted, so a plate "AB,123" is written as AB123. Each
            // text field must be non-null because Replace is called on it. An empty list gives
            // just the header followed by one line break.
            var csvBody = string.Join(Environment.NewLine, licensePlateResults.Select(
                el => el.TimestampUtc.ToLocalTime().ToString(dateTimeFormat) + "," +
                      el.LicensePlate.Replace(",", string.Empty) + "," +
                      el.DeviceName.Replace(",", string.Empty) + "," +
                      el.DirectionString.Replace(",", string.Empty) + "," +
                      el.Lists.Replace(",", string.Empty) + "," +
                      el.Owners.Replace(",", string.Empty) + "," +
                      el.Comments.Replace(",", string.Empty)));
            return csvHeader + Environment.NewLine + csvBody;
        }

        /// <summary>
        /// The zzz part appends the local UTC offset, such as +02:00, so exported times stay
        /// unambiguous after the ToLocalTime conversion.
        /// </summary>
        [Localizable(false)]
        private readonly string dateTimeFormat = "yyyy-MM-dd HH:mm:ss zzz";
    }
}
