namespace Telvonex.OptimizerCommon.Metadata.VideoObjectSearch
{
    /// <summary>
    /// An object's movement measured in the scene.
    /// </summary>
    internal class AbsoluteMovement
    {
        public SpeedStatistics SpeedMetersPerSecond { get; }
    }

    internal class SpeedStatistics
    {
        public double Max { get; }
    }
}
