namespace Telvonex.OptimizerCommon.Persistence.DeviceData.Data
{
    /// <summary>
    /// A camera's SD card: its type as the camera names it, and the days it can still store data
    /// (null or NaN when not known).
    /// </summary>
    public class SdCardInfo
    {
        public SdCardInfo(string cardType, double? daysRemaining)
        {
            CardType = cardType;
            DaysRemaining = daysRemaining;
        }

        public string CardType { get; }

        public double? DaysRemaining { get; }
    }
}
