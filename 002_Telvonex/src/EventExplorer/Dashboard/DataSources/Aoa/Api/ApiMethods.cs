/*
 * Names two API calls: one for API versions, one for configuration.
 */
namespace Telvonex.EventExplorer.Dashboard.DataSources.Aoa.Api
{
    internal enum ApiMethods
    {
        GetApiVersions,
        GetConfiguration
    }
}
