/*
 * Declares a disposable, asynchronous and cancellable service that checks whether the acap given
 * by acapNumber runs on a camera item, and lists that camera's AcapInfo entries.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.Persistence.DeviceData.Data;
using VideoOS.Platform;

namespace Telvonex.EventExplorer.Dashboard.DataProviders.Device
{
    internal interface IAcapInfoService : IDisposable
    {
        Task<bool> IsAcapRunningAsync(VideoOS.Platform.Item camera, string acapNumber, CancellationToken ct);

        Task<IEnumerable<AcapInfo>> GetAcapInfoAsync(VideoOS.Platform.Item camera, CancellationToken ct);
    }
}
