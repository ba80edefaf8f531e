/*
 * Lists scenario kinds, with None as the default zero value.
 */
namespace Telvonex.EventExplorer.Dashboard.DataSources.Aoa
{
    internal enum ScenarioType
    {
        None,
        CrosslineCounting,
        Occupancy,
        Motion,
        Fence
    }
}
