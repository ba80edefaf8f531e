/*
 * Implements the device-driver interface over the host's device channel. GET and string POST both
 * go through SendAsync, which sends synchronously and wraps the answer body in a completed task.
 * Binary posts and custom methods throw DeviceDriverException before anything is sent.
 */
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Network;
using VideoOS.Platform;
using VideoOS.Platform.StandIn;

namespace Telvonex.OptimizerCommon.DriverCommands
{
    /// <summary>
    /// Sends HTTP requests to one camera's API through the host's driver-command channel. An
    /// answer other than 200 throws DeviceDriverException.
    /// </summary>
    internal class DriverCommandSender : IDeviceDriver
    {
        private readonly FQID device;

        public DriverCommandSender(FQID device)
        {
            this.device = device;
        }

        public bool LoggingEnabled { get; set; }

        public int LoggingMaxResponseLength { get; set; }

        public DeviceDriverCapability Capabilities => DeviceDriverCapability.None;

        public Task<string> SendGetCommandAsync(string path, string query, CancellationToken ct = default(CancellationToken))
        {
            // A GET sends no body.
            return SendAsync("GET", path, query, null, ct);
        }

        public Task<string> SendPostCommandAsync(string path, string postData, CancellationToken ct = default(CancellationToken))
        {
            // A POST sends an empty query string.
            return SendAsync("POST", path, string.Empty, postData, ct);
        }

        public Task<string> SendPostCommandAsync(string path, string query, byte[] postData, string contentType = null, CancellationToken ct = default(CancellationToken))
        {
            throw new DeviceDriverException("Binary post is not supported by this driver.");
        }

        public Task<string> SendCustomCommandAsync(string path, string query, string postData, string method, string contentType = null, CancellationToken ct = default(CancellationToken))
        {
            throw new DeviceDriverException("Custom methods are not supported by this driver.");
        }

        private Task<string> SendAsync(string verb, string path, string query, string body, CancellationToken ct)
        {
            // Cancellation is checked only before sending; a token cancelled during the send has
            // no effect.
            ct.ThrowIfCancellationRequested();
            // The call blocks the caller's thread until the device answers, even though the method
            // returns a Task.
            var response = DeviceChannel.Send(device, verb, path, query, body);
            if (response.StatusCode != 200)
            {
                // Any status other than 200 becomes an exception naming the verb, path and code.
                // For example, a 404 on local/x gives "GET local/x answered 404".
                throw new DeviceDriverException($"{verb} {path} answered {response.StatusCode}");
            }

            return Task.FromResult(response.Body);
        }
    }
}
