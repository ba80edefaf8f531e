/*
 * Lists the dashboard kinds, with None as the default zero value.
 */
namespace Telvonex.EventExplorer.Dashboard
{
    public enum DashboardType
    {
        None,
        OperatorView,
        AdminView
    }
}
