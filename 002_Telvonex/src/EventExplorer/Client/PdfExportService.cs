/*
 * Turns the selected license plate results into VideoSearchItems for a report. Each item pairs a
 * result with the first camera related to its metadata item, plus a details dictionary keyed by
 * localized labels.
 */
using System.Collections.Generic;
using System.Linq;
using Telvonex.SearchAgents;
using Telvonex.EventExplorer.Properties;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.Util.Reports;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Client
{
    internal class PdfExportService
    {
        public List<VideoSearchItem> CreateVideoSearchItems(List<LPResult> lpResults)
        {
            var items = new List<VideoSearchItem>();

            // Unselected results are skipped, so an empty selection returns an empty list.
            foreach (var lp in lpResults.Where(lp => lp.Selected))
            {
                var camera = DeviceItem.GetFirstRelatedCamera(lp.MetadataItem);
                // Results with no related camera are logged by plate and left out, so the item
                // count can be lower than the selected count.
                if (camera == null)
                {
                    Log.Error("Could not find camera for search result: " + lp.LicensePlate);
                    continue;
                }

                var detailsDict = new Dictionary<string, string>{
                                        {Resources.ExportItemLicensePlate, lp.LicensePlate},
                                       };

                // Direction is added only when known, and the list fields only when ListInfo has
                // entries, so a result with neither carries just its plate.
                if (lp.Direction != Direction.Unknown)
                {
                    detailsDict.Add(Resources.ExportItemDirection, lp.DirectionString);
                }

                if (lp.ListInfo.Any())
                {
                    detailsDict.Add(Resources.ExportItemList, lp.Lists);
                    detailsDict.Add(Resources.ExportItemOwner, lp.Owners);
                    detailsDict.Add(Resources.ExportItemComment, lp.Comments);
                }

                // The plate, UTC timestamp, camera and details go into the item in that order.
                items.Add(new VideoSearchItem(lp.LicensePlate, lp.TimestampUtc, camera, detailsDict));

            }

            return items;
        }
    }
}
