/*
 * Internal enum values: Live, four fixed spans, and Custom.
 */
namespace Telvonex.EventExplorer.Client
{
    public enum SearchTimeRange
    {
        Live,
        Hour,
        Day,
        Week,
        Month,
        Year,
        Custom
    }
}
