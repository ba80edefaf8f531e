/*
 * Scans for cameras that report one of a fixed set of application IDs and adds their metadata
 * items to the view item manager. The constructor starts the progress timer and a driver command
 * service, registers itself as a sender, and starts FindAllLprDevices. The background task maps
 * each related camera FQID to its metadata item in metadataItemList and raises a GET for the
 * application list on that camera. HandleResponse parses each reply and removes that camera's
 * entry. The task polls once a second until the map is empty or cancelSearch is set, then closes
 * the form on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Telvonex.EventExplorer.Devices;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.DriverCommands;
using Telvonex.OptimizerCommon.Tracking;
using Telvonex.OptimizerCommon.Vapix.Applications;
using Telvonex.SearchAgents;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace Telvonex.EventExplorer.Client {
    internal partial class ScanCamerasForm : Form, ISendDriverCommands
    {

        /// <summary>
        /// Built once for ApplicationListResponse and reused for every reply.
        /// </summary>
        private readonly XmlSerializer xmlSerializer;


        private ExplorerWorkSpaceViewItemManager viewItemMgr;

        private IDriverCommandService driverCommandService;

        /// <summary>
        /// Set by the cancel button and by form closing. Once set, later replies are dropped
        /// unparsed and the polling loop ends.
        /// </summary>
        private bool cancelSearch;
        /// <summary>
        /// A dictionary containing camera metadata pairs
        /// </summary>
        private Dictionary<FQID, Item> metadataItemList = new Dictionary<FQID, Item>();
        /// <summary>
        /// A path on the camera, sent as a GET to every queried camera.
        /// </summary>
        [Localizable(false)]
        private readonly string applicationCgiPath = "telvonex-cgi/applications/list.cgi";

        public ScanCamerasForm(ExplorerWorkSpaceViewItemManager viewItemMgr)  {

            // Must run before timer1.Start, because the timer is created here.
            InitializeComponent();
            xmlSerializer = new XmlSerializer(typeof(ApplicationListResponse));
            ClientControl.Instance.RegisterUIControlForAutoTheming(this);
            cancelSearch = false;
            timer1.Start();
            this.viewItemMgr = viewItemMgr;
            driverCommandService = new DriverCommandService();
            driverCommandService.Start();
            // The service is started and this form added as a sender before the scan raises its
            // first command.
            driverCommandService.AddSender(this);
            FindAllLprDevices(); 
        }

        // For requests
        public event SendCommandEventHandler OnSendDriverCommand;

        /// <summary>
        /// Response handler
        /// </summary>
        /// <param name="response"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void HandleResponse(Response response) {

            // An error reply is only logged here. It then falls to the else branch, which removes
            // the entry, so that camera counts as answered.
            if (response.IsError) {
                Log.Error("Response failed: {0}", response.Message);
            }

            // Empty or cancelled replies also remove their entry without parsing.
            if (!response.IsError && response.Message != String.Empty && !cancelSearch) {
                try {
                 
                    ApplicationListResponse applicationList;

                    using (TextReader XmlStringReader = new StringReader(response.Message.ToString())) {
                        applicationList = (ApplicationListResponse)xmlSerializer.Deserialize(XmlStringReader);
                    }

                    foreach (ApplicationInfo i in applicationList.ApplicationsList) {

                        if (i.ApplicationID != null) {
                            // Each matching entry in the list leads to one AddDevice call for that
                            // camera.
                            if (i.ApplicationID.Equals("333330") || i.ApplicationID.Equals("150750") || i.ApplicationID.Equals("50156") || i.ApplicationID.Equals("413409") || i.ApplicationID.Equals("412842")) {
                                Log.Debug("This camera is running LPR");

                                // The reply's CameraId is the camera FQID the command was sent
                                // with, which is the dictionary key.
                                viewItemMgr.AddDevice(metadataItemList[response.CameraId]);

                            }
                        }
                    }
               
                }
                catch (Exception ex) {
                    // XmlSerializer reports malformed XML as InvalidOperationException. Both parse
                    // errors are logged with the camera name, and any other exception goes to the
                    // tracker.
                    if (ex is XmlException || ex is InvalidOperationException) {
                        string errorCameraName = metadataItemList[response.CameraId].Name;

                        Log.Error("Failed to parse application list for " + errorCameraName + ". " + ex.Message);
                    }
                    else {
                        Tracker.Instance.TrackError("Application List Parse Error", ex);
                    }
                }

                // Removing the entry whether parsing succeeded or not shrinks the count that the
                // polling loop waits on.
                metadataItemList.Remove(response.CameraId);
            }
            else {
                metadataItemList.Remove(response.CameraId);
            }
        }


        private void FindAllLprDevices() {
            IList<Device> deviceList = null;

            Task.Factory.StartNew(() => {
                var operation = Tracker.Instance.StartMeasureOperation("Scan For Devices");
                try {
                    // Find all metadata capable devices
                    deviceList = DeviceFinder.Instance.FindAllMetadataDevices();
                    List<Device> devices = (List<Device>)deviceList;
                    // Get a list of metadata items
                    metadataItemList.Clear();
                    foreach (Device d in devices) {

                        // Devices without a metadata ID are skipped.
                        if (d.MetaDataId != string.Empty) {

                            Item device = DeviceItem.GetMetaDataItem(d.MetaDataId);
                            if (device != null) {
                                // Only metadata items with a related camera are queried, since the
                                // camera FQID is the key used to match replies.
                                Item deviceCamera = DeviceItem.GetFirstRelatedCamera(device);
                                if (deviceCamera != null) {
                                    // Create a dictionary item containing the camera FQID and metadata item
                                    lock (this)
                                    metadataItemList.Add(deviceCamera.FQID, device);
                                    // Send a command to the plugin for each device camera
                                    OnSendDriverCommand.Invoke(this, new SendCommandEventArgs(deviceCamera.FQID, Verb.GET, applicationCgiPath, String.Empty, deviceCamera.Name));

                                }
                            }
                        }
                    }

                    // Wait for answers
                    while (metadataItemList.Count > 0 && !cancelSearch) {
                        // Checks once a second, so a cancel or the last reply ends the wait within
                        // about a second.
                        System.Threading.Thread.Sleep(1000);
                    }
                } catch (Exception ex) {
                    Tracker.Instance.TrackError("Exception at FindAllLprDevices", ex);
                } finally {
                    // In finally, so the measurement is stopped even when the scan throws.
                    Tracker.Instance.StopMeasureOperation(operation);
                }
            }, TaskCreationOptions.LongRunning).ContinueWith((a) => {
                // The continuation runs on the UI context captured when the form was created, so
                // Close runs on the UI thread.
                Tracker.TrackTaskResult(a, "Scan For Devices", () => {
                    Close();
                });
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void CancelButton_Click(object sender, EventArgs e) {

            cancelSearch = true;
            Close();
        }

        private void Timer1_Tick(object sender, EventArgs e) {

            // Each tick adds one, and the bar wraps from 100 back to 0, giving a looping animation
            // while the scan runs.
            if (progressBar.Value < 100) {

                progressBar.Value++;

            } else {

                progressBar.Value = 0;
            }
        }

        /// <summary>
        /// Wired to the cancel button in the designer.
        /// </summary>
        private void CancelButton_Click_1(object sender, EventArgs e) {
            cancelSearch = true;
            Close();
        }

        
        /// <summary>
        /// Any close sets the flag, so the background loop stops after the form goes away.
        /// </summary>
        private void ScanCamerasForm_Close(object sender, FormClosingEventArgs e) {

            cancelSearch = true;
        }
    }
}
