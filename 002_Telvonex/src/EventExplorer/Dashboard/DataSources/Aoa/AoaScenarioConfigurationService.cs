/*
 * Turns a camera data source into the analytics scenarios configured on that camera.
 * GetScenarioDataSourcesAsync checks the source type and looks the camera up in CameraDataCache.
 * It then builds a DriverCommandSender addressed by the camera's FQID and hands that driver to
 * ApiService, which sends the requests. A wrong source type raises ArgumentException, while an
 * unknown camera or a failed request raises AoaApiException.
 */
using Telvonex.EventExplorer.Dashboard.DataSources.Aoa.Api;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.EventExplorer.Dashboard.DataSources.Camera;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Network;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Aoa
{
    [System.ComponentModel.Localizable(false)]
    internal class AoaScenarioConfigurationService : IAoaScenarioConfigurationService
    {
        private readonly IApiService apiService = new ApiService();

        public async Task<IEnumerable<AoaScenario>> GetScenarioDataSourcesAsync(IDataSource cameraDataSource,
            CancellationToken ct) {
            // Only camera sources can be resolved to a device driver, so any other type is
            // rejected before any network call.
            if (cameraDataSource.Type != DataSourceTypeIds.Camera) {
                throw new ArgumentException(string.Format("Data source type ({0}) must be CameraDataSource",
                                                           cameraDataSource.Type));
            }

            IDeviceDriver sender = CreateDeviceDriver(cameraDataSource);
            return await apiService.RequestScenariosAsync(sender, ct);
        }

        private IDeviceDriver CreateDeviceDriver(IDataSource cameraDataSource) {
            var item = CameraDataCache.Instance.GetCamera(cameraDataSource);

            if (item == null)
                throw new Api.AoaApiException($"Camera ({cameraDataSource.Id}) could not be found");

            return new DriverCommandSender(item.FQID);
        }
    }
}
