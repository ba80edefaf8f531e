/*
 * Keeps a process-wide inventory of machines, built from replies to messages sent through
 * Communicator, and answers hello requests from other modules. Init creates the single instance
 * for the master site's server; Instance throws until then, and Release disposes it.
 * RequestMachineListAsync clears the inventory and subscribes to three reply ids. It then
 * broadcasts the requests, sleeps for the given wait, unsubscribes, and returns what the handlers
 * gathered. The handlers merge sessions, server states and modules into Machine entries keyed by
 * short upper-case host names, and hosts that resolve to a shared IP address are folded together.
 */
using Telvonex.OptimizerCommon.SystemControl.Communication;
using Telvonex.OptimizerCommon.SystemControl.Communication.Hello;
using Telvonex.OptimizerCommon.Tracking;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Data;

namespace Telvonex.OptimizerCommon.SystemControl
{
    [System.ComponentModel.Localizable(false)]
    class SystemManager : ISystemManager, IDisposable
    {
        /// <summary>
        /// UpdateServerState compares state text against this exact value; any other text counts as
        /// a running server.
        /// </summary>
        private const string ServerNotRespondingMessage = "Server Not Responding";

        /// <summary>
        /// Supplies the local module's type, version and status for hello requests and responses.
        /// Set by Init before the instance is created.
        /// </summary>
        private static ModuleInfoCallback moduleInfoCallback;
        private static SystemManager instance;

        private IHelloMessageService helloMessageService;
        private List<Communicator> communicatorList = new List<Communicator>();
        /// <summary>
        /// Keyed by the name that FindMachineDnsCommonName returns. Written by message handlers and
        /// read by RequestMachineListAsync.
        /// </summary>
        private ConcurrentDictionary<string, Machine> machineList = new ConcurrentDictionary<string, Machine>();
        /// <summary>
        /// Set by the first connected notification, so a disconnect before any connection does not
        /// trigger the hello re-registration.
        /// </summary>
        private bool hasBeenConnected;

        /// <summary>
        /// The HelloRequest receiver stays for the instance's lifetime, so hellos are answered even
        /// outside RequestMachineListAsync.
        /// </summary>
        SystemManager(List<ServerId> serverIdList)
        {
            helloMessageService = new HelloMessageService();
            foreach (var id in serverIdList)
            {
                var communicator = Communicator.GetInstance(id);
                communicator.OnConnectedStateChanged += Communicator_OnConnectedStateChanged;
                communicatorList.Add(communicator);
                communicator.AddFilter(OptimizerMessages.HelloRequest, OnOptimizerHello);
            }
        }

        public static ISystemManager Instance
        {
            get
            {
                if (instance == null)
                {
                    throw new Exception("System manager must be initialized");
                }
                return instance;
            }
        }

        /// <summary>
        /// Counts only the communicators connected right now; with the single server from Init this
        /// is 0 or 1.
        /// </summary>
        public int ConnectionCount { get { return communicatorList.Count(c => c.IsConnected); } }

        /// <summary>
        /// Throws on a second call; after Release, Init may run again.
        /// </summary>
        public static void Init(ModuleInfoCallback moduleInfoCallback)
        {
            if (instance != null)
            {
                throw new Exception("Already initialized");
            }
            SystemManager.moduleInfoCallback = moduleInfoCallback;
            if (instance == null)
            {
                instance = new SystemManager(new List<ServerId>() { EnvironmentManager.Instance.MasterSite.ServerId });
            }
        }

        public static void Release()
        {
            if (instance != null)
            {
                instance.Dispose();
                instance = null;
            }
        }

        /// <summary>
        /// The clear runs on the caller's thread before the task starts; the task then blocks a
        /// thread-pool thread for the whole wait.
        /// </summary>
        public Task<ICollection<Machine>> RequestMachineListAsync(TimeSpan wait)
        {
            machineList.Clear();
            return Task.Run(() =>
            {
                foreach (var communicator in communicatorList)
                {
                    // Receivers are added before any request is sent, so replies that arrive at
                    // once are not missed. HelloResponse shares OnOptimizerHello with the lasting
                    // HelloRequest receiver.
                    communicator.AddFilter("MessageCommunication.WhoAreOnlineResponse", OnWhoAreOnlineResponse);
                    communicator.AddFilter("MessageCommunication.ProvideCurrentStateResponse", OnProvideCurrentStateResponse);
                    communicator.AddFilter(OptimizerMessages.HelloResponse, OnOptimizerHello);
                }
                try
                {
                    Module embeddedModule = moduleInfoCallback();
                    TransmitMessage(helloMessageService.CreateRequest(embeddedModule.Type, embeddedModule.Version));
                    TransmitMessage(new VideoOS.Platform.Messaging.Message("MessageCommunication.WhoAreOnlineRequest"));
                    TransmitMessage(new VideoOS.Platform.Messaging.Message("MessageCommunication.ProvideCurrentStateRequest"));
                    // Replies are gathered only during this sleep; once the finally block removes
                    // the filters, later replies of these three kinds are not recorded.
                    Thread.Sleep(wait);
                }
                finally
                {
                    // Runs even if moduleInfoCallback or a transmit throws, so each communicator's
                    // receiver lists return to their earlier state.
                    foreach (var communicator in communicatorList)
                    {
                        communicator.RemoveFilter("MessageCommunication.WhoAreOnlineResponse", OnWhoAreOnlineResponse);
                        communicator.RemoveFilter("MessageCommunication.ProvideCurrentStateResponse", OnProvideCurrentStateResponse);
                        communicator.RemoveFilter(OptimizerMessages.HelloResponse, OnOptimizerHello);
                    }
                }
                return machineList.Values;
            });
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Detaches only this instance's handler and HelloRequest receiver; the communicators stay
        /// in Communicator's static map.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var communicator in communicatorList)
                {
                    communicator.OnConnectedStateChanged -= Communicator_OnConnectedStateChanged;
                    communicator.RemoveFilter(OptimizerMessages.HelloRequest, OnOptimizerHello);
                }
            }
        }

        private void TransmitMessage(Message message, FQID destinationEndPoint = null)
        {
            foreach (var communicator in communicatorList)
            {
                communicator.TransmitMessage(message, destinationEndPoint);
            }
        }

        /// <summary>
        /// Normalizes the name first. If the name is new and resolves through DNS, an existing
        /// machine sharing any of its addresses is reused by that machine's name, so a host
        /// reported under two names ends up in one entry. If several addresses match different
        /// machines, the last match wins.
        /// </summary>
        private Machine AddOrGetMachine(string hostname)
        {
            List<IPAddress> ipAddresses = new List<IPAddress>();
            hostname = FindMachineDnsCommonName(hostname);
            // No DNS lookup is made when the normalized name is already known.
            if (!machineList.ContainsKey(hostname) && DnsNameHelper.TryGetIpAddressesFromDnsName(hostname, out ipAddresses))
            {
                //Check if machine already exists under another name
                foreach (var ipAddress in ipAddresses)
                {
                    var machine = machineList
                        .Where(m => m.Value.IpAddresses.Any(ha => ha.Equals(ipAddress)))
                        .Select(m => m.Value);
                    if (machine.Count() > 0)
                    {
                        hostname = machine.First().Name;
                    }
                }
            }
            // A Machine is constructed on every call; when the key already exists, GetOrAdd
            // returns the stored one and the new object is discarded.
            return machineList.GetOrAdd(hostname, new Machine(hostname, ipAddresses));
        }

        /// <summary>
        /// A DNS-style name is used as given, while anything else, such as an IP address, goes
        /// through GetHostEntry. For example, "rec01.site.local" becomes "REC01". On any exception,
        /// the whole input is returned in upper case.
        /// </summary>
        private string FindMachineDnsCommonName(string hostname)
        {
            try
            {
                string dnsName;
                if (Uri.CheckHostName(hostname) == UriHostNameType.Dns)
                {
                    dnsName = hostname;
                }
                else
                {
                    dnsName = Dns.GetHostEntry(hostname).HostName;
                }
                return dnsName.Split(new char[] { '.' })[0].ToUpperInvariant();
            }
            catch (Exception)
            {
                return hostname.ToUpperInvariant();
            }
        }

        /// <summary>
        /// Records the server as a Service keyed by its ObjectId, with status false only for
        /// ServerNotRespondingMessage, replacing any earlier entry with that id.
        /// </summary>
        private void UpdateServerState(FQID server, string message)
        {
            var serverStatus = message != ServerNotRespondingMessage;
            var recordingServer = new Service(server.ObjectId.ToString(), server.ServerId.ServerType, serverStatus);
            var machine = AddOrGetMachine(server.ServerId.ServerHostname);
            machine.ServiceList.AddOrUpdate(recordingServer.Id, recordingServer, (key, oldValue) => recordingServer);
        }

        /// <summary>
        /// After a connection has existed, each disconnect starts a background re-registration:
        /// wait 5 s, remove the HelloRequest receiver, wait 1 s, and add it back. Removing the last
        /// receiver makes Communicator unregister the platform filter, so the add registers a new
        /// one; if no communication exists at that moment, AddFilter drops the receiver.
        /// </summary>
        private void Communicator_OnConnectedStateChanged(object sender, EventArgs e)
        {
            Communicator communicator;
            try
            {
                communicator = (Communicator)sender;
                if (communicator.IsConnected)
                {
                    hasBeenConnected = true;
                }
                else if (hasBeenConnected)
                {
                    Task.Run(() =>
                    {
                        Thread.Sleep(5000);
                        communicator.RemoveFilter(OptimizerMessages.HelloRequest, OnOptimizerHello);
                        Thread.Sleep(1000);
                        communicator.AddFilter(OptimizerMessages.HelloRequest, OnOptimizerHello);
                    });
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("CommunicationLost Handler Error", ex);
            }
        }

        /// <summary>
        /// Each endpoint becomes a Session on the machine of its server's host, replacing any
        /// session with the same id. Data that is not a Collection&lt;EndPointIdentityData&gt; is
        /// ignored.
        /// </summary>
        object OnWhoAreOnlineResponse(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
        {
            try
            {
                var endpointList = message?.Data as System.Collections.ObjectModel.Collection<EndPointIdentityData>;
                if (endpointList != null)
                {
                    foreach (var endpointIdentityData in endpointList)
                    {
                        var id = endpointIdentityData.EndPointFQID.ObjectId.ToString();
                        var session = new Session(id, endpointIdentityData.IdentityName, endpointIdentityData.EndPointFQID.ServerId.ServerType);
                        var machine = AddOrGetMachine(endpointIdentityData.EndPointFQID.ServerId.ServerHostname);
                        machine.SessionList.AddOrUpdate(session.Id, session, (key, oldValue) => session);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("WhoAreOnlineResponse Error", ex);
            }
            return null;
        }

        /// <summary>
        /// Only items of Kind.Server are used, and their state text decides the status in
        /// UpdateServerState.
        /// </summary>
        object OnProvideCurrentStateResponse(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
        {
            try
            {
                var itemStateCollection = message?.Data as System.Collections.ObjectModel.Collection<ItemState>;
                if (itemStateCollection != null)
                {
                    foreach (var itemState in itemStateCollection)
                    {
                        if (itemState.FQID.Kind == Kind.Server)
                        {
                            UpdateServerState(itemState.FQID, itemState.State);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("ProvideCurrentStateResponse Error", ex);
            }
            return null;
        }

        /// <summary>
        /// Acts only on "Server.NewEventIndication" events whose source is a server. The event
        /// header's message is treated as state text, so "Server Not Responding" marks that server
        /// as down.
        /// </summary>
        object OnNewEventIndication(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
        {
            try
            {
                if (message.MessageId == "Server.NewEventIndication")
                {
                    var eventData = message.Data as BaseEvent;
                    var fqid = eventData?.EventHeader.Source.FQID;
                    if (eventData != null && fqid.Kind == Kind.Server)
                    {
                        UpdateServerState(fqid, eventData.EventHeader.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("NewEventIndication Error", ex);
            }
            return null;
        }

        /// <summary>
        /// A HelloRequest is answered with the local module's details, sent through every
        /// communicator to the requester. A HelloResponse is stored on the sender's machine, keyed
        /// by module name; a response with a null source is parsed but not stored.
        /// </summary>
        object OnOptimizerHello(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
        {
            try
            {
                if (message.MessageId == OptimizerMessages.HelloRequest)
                {
                    Module embeddedModule = moduleInfoCallback();
                    TransmitMessage(helloMessageService.CreateResponse(embeddedModule.Type, embeddedModule.Version, embeddedModule.Status), source);
                }
                else if (message.MessageId == OptimizerMessages.HelloResponse)
                {
                    var helloData = helloMessageService.ParseMessage(message);
                    var module = new Module(helloData.KnownModuleType, helloData.ModuleVersion, helloData.ModuleName, helloData.Status);
                    if (source != null)
                    {
                        var machine = AddOrGetMachine(source.ServerId.ServerHostname);
                        machine.ModuleList.AddOrUpdate(module.Name, module, (key, oldValue) => module);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackError("OptimizerHello Error", ex);
            }
            return null;
        }
    }
}
