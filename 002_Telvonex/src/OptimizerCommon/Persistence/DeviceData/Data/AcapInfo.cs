/*
 * Holds one camera application's number, name and running state, set once in the constructor and
 * read-only afterwards.
 */
namespace Telvonex.OptimizerCommon.Persistence.DeviceData.Data
{
    /// <summary>
    /// One application installed on a camera.
    /// </summary>
    public class AcapInfo
    {
        public AcapInfo(string acapNumber, string name, bool isRunning)
        {
            AcapNumber = acapNumber;
            Name = name;
            IsRunning = isRunning;
        }

        public string AcapNumber { get; }

        public string Name { get; }

        public bool IsRunning { get; }
    }
}
