using System;

namespace Telvonex.OptimizerCommon.DriverCommands
{
    /// <summary>
    /// A device request that failed or that the device answered with an error.
    /// </summary>
    internal class DeviceDriverException : Exception
    {
        public DeviceDriverException(string message) : base(message)
        {
        }
    }
}
