/*
 * Bit flags for chart errors, so both can be set at once; None is zero.
 */
using System;

namespace Telvonex.EventExplorer.Dashboard.Data.Charts
{
    [Flags]
    internal enum ChartErrorKind
    {
        None = 0,
        ChartTemplateNotFound = 1 << 0,
        FilterTemplateNotFound = 1 << 1,
    }
}
