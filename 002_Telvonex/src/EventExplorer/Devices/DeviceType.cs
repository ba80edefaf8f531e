namespace Telvonex.EventExplorer.Devices
{
    /// <summary>
    /// Used to distinguish between different cameras, which mostly entails differences between operational
    /// characteristics as in key events of interest e.g. A3D or radar cameras.
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// Radar cameras differ in which key events are of interest.
        /// </summary>
        Generic,
        Radar
    }
}
