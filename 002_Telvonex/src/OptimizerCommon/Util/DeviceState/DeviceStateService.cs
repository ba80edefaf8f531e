using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.OptimizerCommon.SystemControl.Communication;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.Util.DeviceState
{
    /// <summary>
    /// Device states from the host: each server of the requested devices is asked for its
    /// current states (ProvideCurrentStateRequest). A device the server does not report, or a
    /// server that does not answer within the wait, gives Unknown.
    /// </summary>
    [Localizable(false)]
    internal class DeviceStateService
    {
        private const string RequestId = "MessageCommunication.ProvideCurrentStateRequest";
        private const string ResponseId = "MessageCommunication.ProvideCurrentStateResponse";

        private static readonly TimeSpan ResponseWait = TimeSpan.FromSeconds(10);

        public static DeviceStateService Instance { get; } = new DeviceStateService();

        public event EventHandler<DeviceStateChangeEventArgs> DeviceStateChange;

        public event EventHandler<ConnectionStatusChangeEventArgs> ConnectionStatusChange;

        /// <summary>
        /// Each distinct server is asked once, one after another, so every silent server adds up to
        /// ten seconds. The result keeps the order and duplicates of fqids. A device counts as
        /// disabled only when its configuration item has Enabled false; a device with no item
        /// counts as enabled.
        /// </summary>
        public async Task<IList<FqidState>> GetStatesForFqidsAsync(IList<FQID> fqids, CancellationToken ct)
        {
            var states = new Dictionary<Guid, string>();
            foreach (var serverId in fqids.Select(f => f.ServerId).Distinct())
            {
                foreach (var itemState in await RequestStatesAsync(serverId, ct))
                {
                    // Keyed by object id alone: when two servers report the same id, the state
                    // from the server asked later wins.
                    states[itemState.FQID.ObjectId] = itemState.State;
                }
            }

            return fqids.Select(f => new FqidState(
                    f,
                    states.TryGetValue(f.ObjectId, out var state) ? ToStatus(state) : DeviceStatus.Unknown,
                    !(Configuration.Instance.GetItem(f)?.Enabled ?? true)))
                .ToList();
        }

        private static async Task<Collection<ItemState>> RequestStatesAsync(ServerId serverId, CancellationToken ct)
        {
            var communicator = Communicator.GetInstance(serverId);
            // Continuations run asynchronously, so the awaiting code does not run inside the
            // message callback.
            var response = new TaskCompletionSource<Collection<ItemState>>(TaskCreationOptions.RunContinuationsAsynchronously);
            MessageReceiver onResponse = (message, destination, sender) =>
            {
                response.TrySetResult(message.Data as Collection<ItemState>);
                return null;
            };
            // The filter is added before the request is sent, so a quick reply is not missed.
            communicator.AddFilter(ResponseId, onResponse);
            try
            {
                communicator.TransmitMessage(new Message(RequestId));
                var answered = await Task.WhenAny(response.Task, Task.Delay(ResponseWait, ct));
                // Cancelling ends the delay early, and this line turns that into
                // OperationCanceledException rather than an empty reply. It throws even when a
                // reply has already arrived.
                ct.ThrowIfCancellationRequested();
                // A timeout, or reply data that is not a state collection, gives an empty
                // collection, so those devices come out Unknown.
                return answered == response.Task ? response.Task.Result ?? new Collection<ItemState>() : new Collection<ItemState>();
            }
            finally
            {
                communicator.RemoveFilter(ResponseId, onResponse);
            }
        }

        private static DeviceStatus ToStatus(string state)
        {
            // Any other text, null included, maps to Unknown.
            switch (state)
            {
                case "Responding":
                    return DeviceStatus.Online;
                case "Not Responding":
                    return DeviceStatus.Offline;
                default:
                    return DeviceStatus.Unknown;
            }
        }
    }
}
