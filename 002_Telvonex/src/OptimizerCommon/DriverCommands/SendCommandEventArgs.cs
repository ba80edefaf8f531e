/*
 * Carries one camera request from a sender to the command service: the device, method, path, query
 * and a display name.
 */
using System;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.DriverCommands
{
    /// <summary>
    /// A request for one camera's HTTP API.
    /// </summary>
    internal class SendCommandEventArgs : EventArgs
    {
        /// <summary>
        /// The values are stored as given; none is checked for null.
        /// </summary>
        public SendCommandEventArgs(FQID device, Verb verb, string path, string query, string deviceName)
        {
            Device = device;
            Verb = verb;
            Path = path;
            Query = query;
            DeviceName = deviceName;
        }

        public FQID Device { get; }

        public Verb Verb { get; }

        public string Path { get; }

        public string Query { get; }

        public string DeviceName { get; }
    }
}
