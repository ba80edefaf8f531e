/*
 * Reads the scenario list from the camera's object analytics control endpoint with two POSTs over
 * the given driver. The first calls getSupportedVersions and requires version 1.2 to be offered.
 * The second calls getConfiguration at that version. Each scenario with at least one device
 * becomes an AoaScenario tagged with its lowest device id. HTTP, JSON and driver errors are
 * rewrapped as AoaApiException, while cancellation returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Network;
using Telvonex.OptimizerCommon.Tracking;
using Newtonsoft.Json;

namespace Telvonex.EventExplorer.Dashboard.DataSources.Aoa.Api
{
    [System.ComponentModel.Localizable(false)]
    internal class ApiService : IApiService
    {
        private string endpoint = "/local/objectanalytics/control.cgi";
        private string methodGetVersions = "getSupportedVersions";
        private string methodGetConfig = "getConfiguration";

        public async Task<IList<AoaScenario>> RequestScenariosAsync(IDeviceDriver driver, CancellationToken ct) {
            try {
                // The version must be confirmed first because its exact reported string is sent in
                // the configuration request.
                string apiVersion = await RequestApiVersionAsync(driver, ct);

                string requestData = JsonConvert.SerializeObject(new ApiRequestData(methodGetConfig, apiVersion));
                string response = await driver.SendPostCommandAsync(endpoint, requestData, ct);
                var apiResponse = JsonConvert.DeserializeObject<ApiResponseData<ApiResponseScenarioList>>(response);

                var scenarios = apiResponse?.Data?.Scenarios;
                if (scenarios == null) {
                    throw new AoaApiException("Couldn't get scenarios from camera");
                }
                // Scenarios without devices are dropped, since Min throws on an empty sequence.
                // For example, devices 4 and 2 give device id 2.
                return scenarios
                    .Where(r => r.Devices.Count >= 1)
                    .Select(r => new AoaScenario(r.Name, r.Devices.Select(d => d.Id).Min(), r.Id, r.Type))
                    .ToList();
            } catch (System.Web.HttpException ex) {
                throw new AoaApiException($"Couldn't get scenarios from camera: {ex.Message} {ex.ErrorCode}");
            } catch (JsonException ex) {
                throw new AoaApiException($"Couldn't get scenarios from camera: {ex.Message}");
            } catch (DeviceDriverException ex) {
                throw new AoaApiException($"Couldn't get scenarios from camera: {ex.Message}");
            } catch (OperationCanceledException) {
                // Cancellation is a normal process and yields no scenarios.
                return new List<AoaScenario>();
            }
        }

        private async Task<string> RequestApiVersionAsync(IDeviceDriver driver, CancellationToken ct) {
            string requestData = JsonConvert.SerializeObject(new ApiRequestData(methodGetVersions));
            string response = await driver.SendPostCommandAsync(endpoint, requestData, ct);
            var json = JsonConvert.DeserializeObject<ApiResponseData<ApiResponseVersions>>(response);
            // Each reported string is parsed with System.Version and compared to 1.2, and the
            // camera's own string is returned. "1.2" matches but "1.2.0" does not, because the
            // build component differs (0 versus undefined).
            var supportedVersion = json?.Data?.Versions?
                .FirstOrDefault(v => new Version(v).Equals(new Version(1, 2)));

            if (supportedVersion == null) {
                if (json?.Data?.Versions != null) {
                    // The offered versions are tracked only when the camera reported some but none
                    // matched; a reply with no list just fails.
                    Tracker.Instance.TrackError("Supported AOA API Version Not Found",
                        details: "Supported versions: " + string.Join(",", json.Data.Versions));
                }
                throw new AoaApiException("Couldn't get api version from camera");
            }
            return supportedVersion;
        }
    }
}
