/*
 * Contract that renders a list of LPResult values as CSV text.
 */
using System.Collections.Generic;

namespace Telvonex.EventExplorer.Client
{
    interface ILpExportService
    {
        string GetCsvContentAsString(List<LPResult> licensePlateResults);
    }
}
