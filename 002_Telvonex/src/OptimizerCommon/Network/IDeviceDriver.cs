/*
 * Declares a device driver that sends GET, POST and custom-method commands asynchronously, each
 * returning a string result and taking an optional cancellation token. Capabilities reports, as
 * bit flags, which optional features the driver has, and the logging settings can be changed at
 * run time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.OptimizerCommon.Network
{
    /// <summary>
    /// Each capability is a separate bit, so several combine with OR; None is zero.
    /// </summary>
    [Flags]
    internal enum DeviceDriverCapability
    {
        None,
        ContentType = (1 << 0),
        BinaryPost = (1 << 1),
        /// <summary>
        /// Has its own bit, so a flag test for CustomMethod is independent of the other flags.
        /// </summary>
        CustomMethod = (1 << 2)
    }

    internal interface IDeviceDriver
    {
        bool LoggingEnabled { get; set; }
        int LoggingMaxResponseLength { get; set; }
        DeviceDriverCapability Capabilities { get; }

        Task<string> SendGetCommandAsync(string path, string query, CancellationToken ct = default(CancellationToken));
        Task<string> SendPostCommandAsync(string path, string postData, CancellationToken ct = default(CancellationToken));
        /// <summary>
        /// Unlike the string overload, this one takes raw bytes, a query string and an optional
        /// content type.
        /// </summary>
        Task<string> SendPostCommandAsync(string path, string query, byte[] postData, string contentType = null, CancellationToken ct = default(CancellationToken));
        Task<string> SendCustomCommandAsync(string path, string query, string postData, string method, string contentType = null, CancellationToken ct = default(CancellationToken));
    }
}
