/*
 * Internal error kinds; None is zero, so it is the enum's default value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate.Services
{
    internal enum LicensePlateDeviceErrorType
    {
        None,
        TooManyPlates,
        NoAcapFound,
        DriverError
    }
}
