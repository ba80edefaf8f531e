/*
 * Internal enum with three statuses: unsupported, list empty, or list holding plates.
 */
using System.Collections.Concurrent;
using Newtonsoft.Json;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.Administration.ListManagement.LicensePlate.Services
{
    internal enum ApiStatus
    {
        Unsupported,
        ListEmpty,
        HasPlates
    }
}
