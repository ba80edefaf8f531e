/*
 * A cached value and the UTC time it was stored.
 */
using System;

namespace Telvonex.OptimizerCommon.Persistence.DeviceData
{
    public interface IDeviceData<T>
    {
        T Value { get; }

        DateTime TimestampUtc { get; }
    }
}
