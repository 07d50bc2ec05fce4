/*
 * Drives the tray application's main window: it keeps a tree of each port's device chain in step
 * with the service, and it decides when to raise approval, peer, helper and error windows. Service
 * events arrive through the WMI watchers as DoRefresh, DoGoDown and DoHandleInstability, and
 * notifications arrive through a named-pipe thread. Refreshes run on worker threads and are merged
 * under the TBTLocks locks. Once the ports are re-read, per-port work is posted back to the UI
 * thread, where UpdateFormsAndErrors handles approval, the tree, the ACL, peers and errors in that
 * order. The last state seen for each port is kept in baselinePort0/baselinePort1 and compared on
 * the next pass to find the depth that changed. When the user lacks required admin rights, actions
 * relaunch the program elevated with a command word that Load acts on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.IO;
using System.Security.Principal;
using Thunderbolt.Resources;
using Thunderbolt.Model;
using System.IO.Pipes;

namespace Thunderbolt
{
    public partial class frmConnectedDevices : Form
    {
        /// <summary>
        /// Callback that UIPort, frmManageACL and frmP2PManager receive so they can ask for a
        /// refresh; every instance is wired to updateOtherScreens, which ignores the form argument.
        /// </summary>
        public delegate void OtherFormsUpdater(System.Windows.Forms.Form updated);

        /// <summary>
        /// Tree images indices
        /// </summary>
        private const int TREE_IMAGE_INDEX_TBT_ICON = 0; // Thunderbolt image
        /// <summary>
        /// Indices 0 to 3 follow the key order set on the ImageList in InitializeComponent;
        /// reordering those images changes every icon chosen here.
        /// </summary>
        private const int TREE_IMAGE_INDEX_TBT_WARNING_ICON = 1; // Warning image
        private const int TREE_IMAGE_INDEX_TBT_ERROR_ICON = 2; // Error icon image
        private const int TREE_IMAGE_INDEX_P2P_ICON = 3; // Thunderbolt peer computer image

        /// <summary>
        /// Names longer than this many characters are cut by DeviceNameFormat before they reach the
        /// tree or the info labels.
        /// </summary>
        private const int MAX_LENGHT_DEVICE_STR_DEVINFO = 50;
        /// <summary>
        /// Prefixes that HideAllInfoLabels matches against control names; they must stay in step
        /// with the designer names lblInfo_N and lblValue_N.
        /// </summary>
        private const string PREFIX_INFO_HEADING = "lblInfo_";
        private const string PREFIX_INFO_VALUE = "lblValue_";

        /// <summary>
        /// Sizes ApprovalBoxes and bounds the loops over approval boxes and displayed errors;
        /// errorsBeingDisplayed is written out with exactly this many entries.
        /// </summary>
        private const int MAX_HOST_PORTS = 2; // always set to 2 - the number of Thunderbolt ports


        /// <summary>
        /// First command-line words: the constructor checks IF_SERVICE, Load dispatches the rest,
        /// and RunApplicationElevated passes them to the relaunched process.
        /// </summary>
        private const string COMMANDLINE_MANAGE = "MANAGE";
        private const string COMMANDLINE_APPROVE = "APPROVE";
        private const string COMMANDLINE_APPROVE_TOASTED = "APPROVE_TOASTED";
        private const string COMMANDLINE_PEER = "PEER";
        private const string COMMANDLINE_CONNECTED = "CONNECTED";
        private const string COMMANDLINE_SETTINGS = "SETTINGS";
        private const string COMMANDLINE_CHECK_SERVICE = "IF_SERVICE";
        private const string COMMANDLINE_RUN_YOURSELF_2 = "RUN_YOURSELF_2";

        /// <summary>
        /// One approval controller per port, indexed by Port.PortNum and created lazily by
        /// AddNewApprovalForm; a null slot means no approval UI exists yet for that port.
        /// </summary>
        static private UIPort[] ApprovalBoxes = new UIPort[MAX_HOST_PORTS];
        static private frmManageACL ManageAclBox = null;
        static private frmSettings SettingsForm = null;
        static private frmP2PManager P2PManager = null;
        /// <summary>
        /// Arguments this instance started with; an empty array or IF_SERVICE or RUN_YOURSELF_2
        /// marks the tray instance that may relaunch itself elevated.
        /// </summary>
        private string[] mCommandLineArgs;
        /// <summary>
        /// Error text currently shown for each port, empty when none; ShowPortErrors compares
        /// against it to decide whether to open, update or close the error box.
        /// </summary>
        static private string[] errorsBeingDisplayed = new string[] { string.Empty, string.Empty };
        /// <summary>
        /// Baselines for port 0 and port 1, replaced at the end of each UpdateDevicesTree;
        /// UpdateApproveDevicesBox reads them as the previous state before that happens.
        /// </summary>
        private Port baselinePort0;
        private Port baselinePort1;
        /// <summary>
        /// Devices gathered while an error dialog is up, keyed by depth; after the dialog closes
        /// they are marked as notified and the map is emptied.
        /// </summary>
        private SortedDictionary<UInt32, Device> DevicesInError = new SortedDictionary<UInt32, Device>();
        /// <summary>
        /// The single open error dialog, or null; reads and writes go through MsgBoxLock so
        /// MessageKiller and UpdateErrorMessage can act on it while ShowDialog is blocking.
        /// </summary>
        private frmMessageBox currErrorBox = null;
        static private object MsgBoxLock = new object();
        /// <summary>
        /// True while a refresh is waiting for the update locks, so further refresh requests can
        /// return at once instead of queuing behind it.
        /// </summary>
        private static bool PendingRefresh = false;
        private static bool PendingUpdate = false;
        /// <summary>
        /// Lets only one toast result callback run an elevation at a time; a second callback that
        /// cannot take it does nothing.
        /// </summary>
        private object UACLock = new object();
        /// <summary>
        /// Keeps at most one connected-devices toast open; each toast result callback clears it.
        /// </summary>
        private static bool showingConnectedToast = false;
        /// <summary>
        /// Set by DoHandleInstability for a short window during which DoRefresh drops requests.
        /// </summary>
        private bool serviceInstable = false;
        private static frmNonAdminHelper theNonAdminForm = null;
        /// <summary>
        /// Pre-order list of node expansion flags saved by UpdateExpanded and replayed by
        /// ExpandTree.
        /// </summary>
        private List<bool> expanded = new List<bool>();
        private bool loaded = false;


        /// <summary>
        /// Compares exact runtime types, so a subclass of FormType does not count; scans
        /// Application.OpenForms and returns false when nothing matches.
        /// </summary>
        public static bool IsFormAlreadyOpen(Type FormType)
        {
            foreach (Form OpenForm in Application.OpenForms)
            {
                if (OpenForm.GetType() == FormType)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Brings one port's branch of the tree in line with the new port state. It works against
        /// the stored baseline, removing and re-adding only from the changed depth down. Any
        /// exception is logged, and that skips the baseline update.
        /// </summary>
        private void UpdateDevicesTree(Port port)
        {
            try
            {
                Int32 nChangedDepth;
                Port portToCmp;
                // if it is not the first run
                portToCmp = (port.PortNum == 0) ? baselinePort0 : baselinePort1;
                Logger.Instance.WriteLog ("UpdateDevicesTree will update x devices  " + port.Devices.Count);
                // An absent or empty baseline goes through the full rebuild branch below rather
                // than a diff.
                if ((portToCmp != null) && (portToCmp.Devices.Count > 0))
                {
                    // ComparePorts reports whether the chains match and, when they don't, the
                    // first depth that differs; -1 leaves the tree as it is.
                    var eqv = port.ComparePorts(portToCmp, false, out nChangedDepth);
                    if (!eqv)
                    {
                        // Checking that ports ara not identical needs to break on p2p or nch device
                        if (nChangedDepth > -1)
                        {
                            // The selected node's UUID is saved so selection can be restored after
                            // its node is rebuilt; the catch covers no selection and port nodes,
                            // whose Tag is not a device pair.
                            string selected_UUID = "";
                            try
                            {
                                selected_UUID = ((KeyValuePair<uint, Device>)(treeConnectedDevices.SelectedNode.Tag)).Value.UUID;
                            }
                            catch { }
                            // Device chain is attached
                            // we need to remove Thunderbolt devices from ports, and add them again, since there is new one/s
                            if (nChangedDepth > 0)
                                RemoveThunderboltDevices(port.PortNum, nChangedDepth);
                            else
                                RemoveAllThunderboltDevices(port.PortNum);

                            // we need to add Thunderbolt devices into ports
                            foreach (KeyValuePair<uint, Device> keyValuePair in port.Devices)
                            {
                                // The chain shown stops at the first device that is not
                                // approvable; devices after it are never added.
                                if (!keyValuePair.Value.ApprovableDevice)
                                    break;
                                // Devices above the changed depth were kept in the tree, so only
                                // those at or below it are appended. For example, with depth 2 the
                                // devices at keys 2, 3, and so on are re-added.
                                if (keyValuePair.Key >= nChangedDepth)
                                {
                                    TreeNode node = AddThunderboltDevice((port.PortNum + 1), keyValuePair);
                                    if (keyValuePair.Value.UUID == selected_UUID)
                                        treeConnectedDevices.SelectedNode = node;
                                }

                            }
                            if (port.P2PDevice != null)
                            {
                                // The peer always goes after the devices, keyed with Devices.Count
                                // as its depth, so it sits at the end of the branch.
                                AddThunderboltDevice((port.PortNum + 1), new KeyValuePair<uint, Device>((uint)port.Devices.Count, port.P2PDevice));
                            }
                        }
                    }
                    else // Chains are identical
                    {
                        // When the device chain is unchanged only the peer can differ, so the old
                        // peer is dropped and the current one, if any, is appended.
                        if (portToCmp.P2PDevice != null)
                        {
                            RemoveThunderboltPeer(port.PortNum);
                        }
                        if (port.P2PDevice != null)
                        {
                            AddThunderboltDevice((port.PortNum + 1), new KeyValuePair<uint, Device>((uint)port.Devices.Count, port.P2PDevice));
                        }
                    }
                }
                else // First time run or one of the ports was invisible and now appeared
                {
                    // A baseline that had no devices may still hold a peer node, which must go
                    // before the chain is rebuilt.
                    if (portToCmp != null && portToCmp.P2PDevice != null)
                    {
                        RemoveThunderboltPeer(port.PortNum);
                    }

                    foreach (KeyValuePair<uint, Device> keyValuePair in port.Devices)
                    {
                        if (!keyValuePair.Value.ApprovableDevice)
                            break;
                        AddThunderboltDevice((port.PortNum + 1), keyValuePair);

                    }
                    if (port.P2PDevice != null)
                    {
                        AddThunderboltDevice((port.PortNum + 1), new KeyValuePair<uint, Device>((uint)port.Devices.Count, port.P2PDevice));
                    }
                }
                // The new Port built from the current state becomes the baseline for the next call
                // and for UpdateApproveDevicesBox.
                if (port.PortNum == 0)
                    baselinePort0 = new Port(port);
                else
                    baselinePort1 = new Port(port);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteLog("UpdateDevicesTree failed : " + ex.ToString());
            }
        }

        /// <summary>
        /// Runs refreshPorts on the caller's thread; the per-port UI work it posts still arrives
        /// through BeginInvoke.
        /// </summary>
        private void updateOtherScreens(System.Windows.Forms.Form updated)
        {
            refreshPorts();
        }

        /// <summary>
        /// Setup of approval logic and UI
        /// </summary>
        private void UpdateApproveDevicesBox(Port port)
        {
            // Decides whether to create, update, toast about or show the port's approval window.
            // It compares the port against the baseline that UpdateDevicesTree has not yet
            // replaced. A non-admin user on a system that requires admin only gets an elevation
            // toast and the helper window.
            Logger.Instance.WriteLog("UpdateApproveDevicesBox - Entry");
            try
            {
                Port previousPort = port.PortNum == 0 ? baselinePort0 : baselinePort1;
                int changedDepth = -1;
                
                // With true as second argument this comparison is the approval-oriented one; a
                // match means nothing to do, which also happens on the second of two identical
                // refreshes.
                bool areTheSame = port.ComparePorts(previousPort, true, out changedDepth);

                if (areTheSame)
                {
                    Logger.Instance.WriteLog("Port hasn't changed");
                    return;
                }
                bool formClosed = false;
                Logger.Instance.WriteLog("Updating Approval form, device count is: " + port.Devices.Count);
                // The controller is created even when approval is not needed yet, so a later menu
                // click or link has something to open.
                if (port.IsDevicesApprovalRelevant)
                    if (ApprovalBoxes[port.PortNum] == null)
                    {
                        Logger.Instance.WriteLog("adding a form in case someone opens it");
                        AddNewApprovalForm(port);
                    }
                // Non-admin path: approval windows are not updated or shown here, since approving
                // needs an elevated instance.
                if (!LowLevelUtils.IsAdmin() && DataStore.Me.deviceManagementRequiresAdmin)
                {
                    Logger.Instance.WriteLog("User is not admin and the system requires admin privileges; changed depth: " + changedDepth);
                    if (port.IsApprovalNeededFromDepth(changedDepth))
                    {
                        // Toast only for approval needed at or after the changed depth, so
                        // re-seeing an already pending device does not toast again.
                        ToastToElevate(DeviceType.EP);
                    }
                    if (port.IsDevicesApprovalNeeded)
                    {
                        HelpNonAdmin();
                    }
                    else
                    {
                        CloseNonAdminHelperForm();
                    }
                        
                    return;
                }
                if (ApprovalBoxes[port.PortNum] != null)
                {
                    Logger.Instance.WriteLog("form is alive already, update it");
                    ApprovalBoxes[port.PortNum].UpdateDevicesUI(port, ref formClosed);
                }
                // Nothing more happens unless a controller exists and reports that the change at
                // this depth warrants showing its form.
                if (ApprovalBoxes[port.PortNum] == null || !ApprovalBoxes[port.PortNum].NeedToShowForm(changedDepth))
                {
                    Logger.Instance.WriteLog("no need to show a form");
                    return;
                }
                if (port.IsApprovalNeededFromDepth(changedDepth))
                {
                    Logger.Instance.WriteLog("approval needed, checking if to toast");
                    // Toasts only for an admin, only when toasting is enabled, and not on the
                    // first pass after an APPROVE_TOASTED launch; wasJustElevated clears its flag
                    // only when ShouldToast is true.
                    if (ToastLauncherFactory.ShouldToast && !wasJustElevated() && LowLevelUtils.IsAdmin())
                        if (previousPort == null || port.Devices.Count > previousPort.Devices.Count)
                            launchToastForConnected(new ToastLauncher.ResultDelegate(this.ToastEnded));
                }

                // UpdateDevicesUI may close the form when nothing is left to approve; the toast
                // flag is reset so the next attach can toast.
                if (formClosed)
                {
                    showingConnectedToast = false;
                    Logger.Instance.WriteLog("form now closed, presumably no devices to show");
                    return;
                }
                
                ApprovalBoxes[port.PortNum].ShowApprovalFormIfNeeded(changedDepth);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteLog("UpdateApproveDevicesBox failed : " + ex.ToString());
            }
            Logger.Instance.WriteLog("UpdateApproveDevicesBox: END");
        }

        /// <summary>
        /// No null check here; both callers test the slot first.
        /// </summary>
        private static void ShowDeviceApprovalForm(uint portNum)
        {
            ApprovalBoxes[portNum].ShowDeviceApprovalForm();
        }

        /// <summary>
        /// The controller gets checkBasics so its own actions can require admin and a running
        /// service, and it gets a notifier that refreshes all ports.
        /// </summary>
        private void AddNewApprovalForm(Port port)
        {
            ApprovalBoxes[port.PortNum] = new UIPort(port, new UIPort.BasicsChecker(checkBasics));
            ApprovalBoxes[port.PortNum].SetNotifier(new OtherFormsUpdater(updateOtherScreens));
        }

        /// <summary>
        /// Modal error dialog. The lock covers only creation and cleanup, never ShowDialog, so
        /// UpdateErrorMessage and MessageKiller can take it while the dialog waits. Because
        /// ShowDialog pumps messages, posted updates keep running meanwhile.
        /// </summary>
        public void ShowErrorMessage(string text, string title)
        {
            lock (MsgBoxLock)
            {
                currErrorBox = new frmMessageBox(text, title, 0, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            currErrorBox.ShowDialog();

            lock (MsgBoxLock)
            {
                // MessageKiller may already have disposed and cleared the box while the dialog was
                // up; in that case there is nothing left to clean.
                if (currErrorBox != null)
                {
                    currErrorBox.Dispose();
                    currErrorBox = null;
                    GC.Collect();
                }
            }
        }

        /// <summary>
        /// Replaces the text of the open error dialog in place; does nothing when none is open.
        /// </summary>
        public void UpdateErrorMessage(string text)
        {
            lock (MsgBoxLock)
            {
                if (currErrorBox != null)
                {
                    currErrorBox.UpdateMessage(text);
                }
            }
        }
        /// <summary>
        /// Closes and disposes the open error dialog from any path; ShowErrorMessage's cleanup then
        /// finds null and skips it.
        /// </summary>
        public void MessageKiller()
        {
            lock (MsgBoxLock)
            {
                if (currErrorBox != null)
                {
                    currErrorBox.Close();
                    currErrorBox.Dispose();
                    currErrorBox = null;
                }

            }
        }

        /// <summary>
        /// Entry point for the WMI change event; each call starts its own refresh thread, and calls
        /// made during an instability window are dropped rather than delayed.
        /// </summary>
        public void DoRefresh()
        {
            if (serviceInstable)
                return;

            Thread t = new Thread(refresherThread);
            t.Start();
        }

        private void refresherThread()
        {
            Logger.Instance.WriteLog("New refresh thread ");
            refreshPorts();
        }

        /// <summary>
        /// Merges bursts of refresh requests: if one is already waiting for the locks, new requests
        /// return. For example, if three events arrive while an update runs, the first waits and
        /// the other two exit, and one refresh then covers all three. Locks are taken
        /// InAnUpdateLock, then InARefreshLock, then PendingRefreshLock; goDown also takes
        /// InAnUpdateLock.
        /// </summary>
        private void refreshPorts()
        {
            Logger.Instance.WriteLog("Getting PendingRefreshLock");
            lock (TBTLocks.PendingRefreshLock)
            {
                if (PendingRefresh)
                    return;
                PendingRefresh = true;
            }
            Logger.Instance.WriteLog("refreshPorts: attempt lock");
            lock (TBTLocks.InAnUpdateLock)
            {
                lock (TBTLocks.InARefreshLock)
                {
                    Logger.Instance.WriteLog("refreshPorts: InARefreshLock - lock");
                    lock (TBTLocks.PendingRefreshLock)
                    {
                        // The flag is cleared just before UpdatePorts so that an event during the
                        // actual re-read schedules another refresh instead of being lost.
                        PendingRefresh = false;
                    }
                                // call it - actual refresh
                    Logger.Instance.WriteLog("Going to refresh");
                    DataStore.Me.UpdatePorts();
                }
                lock (TBTLocks.PendingUpdateLock)
                {
                    PendingUpdate = false;
                }

                bool DevicesApprovalRelevant = false;
                bool ComputersApprovalRelevant = false;

                foreach (Port port in DataStore.Me.GetPorts())
                {
                    Logger.Instance.WriteLog("Invoking UpdateFormsAndErrors");
                    // UI work is posted to the form's thread; this worker does not wait for it.
                    Action updateFormsAndErrors = delegate
                    {
                        UpdateFormsAndErrors(port.PortNum);
                    };
                    this.BeginInvoke(updateFormsAndErrors);

                    // Relevance is OR-ed over all ports, so one port needing a decision is enough
                    // to enable the menu.
                    DevicesApprovalRelevant |= port.IsDevicesApprovalRelevant;
                    ComputersApprovalRelevant |= port.IsComputersApprovalRelevant;
                }

                Logger.Instance.WriteLog("Invoking SetDevicesDecisionRequired");
                Action SetDevicesDecisionRequired = delegate
                {
                    this.SetDevicesDecisionRequired(DevicesApprovalRelevant);
                };
                this.BeginInvoke(SetDevicesDecisionRequired);

                Logger.Instance.WriteLog("Invoking SetComputersDecisionRequired");
                Action SetComputersDecisionRequired = delegate
                {
                    this.SetComputersDecisionRequired(ComputersApprovalRelevant);
                };
                this.BeginInvoke(SetComputersDecisionRequired);
            }
            Logger.Instance.WriteLog("refreshPorts: InARefreshLock - release");
        }

        /// <summary>
        /// Runs on the UI thread for one port. A GetPort failure skips the port. A null port still
        /// reaches ShowPortErrors, which closes any error shown for it.
        /// </summary>
        public void UpdateFormsAndErrors(UInt32 portNum)
        {
            Port p = null;
            try
            {
                p = DataStore.Me.GetPort(portNum);
            }
            catch (Exception)
            {
                return;
            }
            updateAllForms(p);
            ShowPortErrors(p, portNum);
        }

        /// <summary>
        /// Four cases against the error already on screen for this port: no port or error cleared
        /// closes the box, same text does nothing, changed text updates the open box, and new text
        /// opens a modal box. While that box is open, errorsBeingDisplayed holds its text. After it
        /// closes the entry is reset, so the same error could be shown again on a later refresh.
        /// </summary>
        public void ShowPortErrors(Port p, uint portNum)
        {
            Logger.Instance.WriteLog("show port errors");
            if (p == null) // port does not exist 
            {
                if (!String.IsNullOrEmpty(errorsBeingDisplayed[portNum]))
                    MessageKiller();
                return;
            }
            Logger.Instance.WriteLog("show port errors not null");
            string newError = p.ErrorToDisplay;
            if (newError.Equals(errorsBeingDisplayed[portNum])) // nothing to change
                return;
            if (string.IsNullOrEmpty(newError) && !string.IsNullOrEmpty(errorsBeingDisplayed[portNum])) // no more error
            {
                MessageKiller();
                return;
            }
            else if (!newError.Equals(errorsBeingDisplayed[portNum]) && !string.IsNullOrEmpty(errorsBeingDisplayed[portNum])) // updated
            {
                // Devices are merged by depth key and then pruned to the ones the port still has,
                // so the map tracks the current chain during the error.
                foreach (KeyValuePair<UInt32, Device> kvp in p.Devices)
                {
                    if (!DevicesInError.ContainsKey(kvp.Key))
                        DevicesInError.Add(kvp.Key, kvp.Value);
                }

                List<UInt32> DevicesToRemove = new List<uint>();
                foreach (KeyValuePair<UInt32, Device> kvp in DevicesInError)
                {
                    if (!p.Devices.ContainsKey(kvp.Key))
                        DevicesToRemove.Add(kvp.Key);
                }
                foreach (UInt32 key in DevicesToRemove)
                {
                    DevicesInError.Remove(key);
                }

                errorsBeingDisplayed[portNum] = newError;
                UpdateErrorMessage(newError);
                return;
            }
            else if (!string.IsNullOrEmpty(newError))
            {
                errorsBeingDisplayed[portNum] = newError;
                foreach (KeyValuePair<UInt32, Device> kvp in p.Devices)
                {
                    if (!DevicesInError.ContainsKey(kvp.Key))
                        DevicesInError.Add(kvp.Key, kvp.Value);
                }
                ShowErrorMessage(newError, StringTable.ERROR_GENERIC_OPERATION_FAILURE_TITLE);
                // Runs after the dialog is dismissed, because ShowErrorMessage blocks until then.
                SetDevicesNotified(DevicesInError);
                errorsBeingDisplayed[portNum] = string.Empty;

                return;
            }
        }
        /// <summary>
        /// Marks, through WMI, each device whose error the user has not yet been told about, then
        /// empties the given map; callers pass DevicesInError itself.
        /// </summary>
        public void SetDevicesNotified(SortedDictionary<UInt32, Device> DevicesToNotify)
        {
            foreach (KeyValuePair<UInt32, Device> pair in DevicesToNotify)
            {
                if (pair.Value.HasErrorUserNotNotified)
                    Wmi.SetUserNotified(pair.Value.UUID, (int)UserNotified.ErrorAndToast);
            }
            DevicesToNotify.Clear();
        }

        /// <summary>
        /// Order matters: UpdateApproveDevicesBox compares against baselinePort0/baselinePort1 before
        /// UpdateDevicesTree overwrites them, so swapping the two calls would make approval see no change.
        /// </summary>
        private void updateAllForms(Port port)
        {
            Logger.Instance.WriteLog("showing approval, if any");
            if (port == null)
                return;
            // show approval, if any
            UpdateApproveDevicesBox(port);
            // update the tree
            Logger.Instance.WriteLog("updating tree");
            UpdateDevicesTree(port);


            // The ACL is re-read on every port update, and an open approved-devices window is
            // refreshed from it.
            DataStore.Me.UpdateACL();
            if (IsFormAlreadyOpen(typeof(frmManageACL)) && ManageAclBox != null)
            {
                ManageAclBox.ExternalRefresh();
            }

            UpdateP2P(port);
        }

        /// <summary>
        /// Keeps the peer manager window in line with the peers. A non-admin user on a system that
        /// requires admin only gets a toast and the helper, with the peer UUID recorded for the
        /// relaunch. Otherwise the window opens when this port's peer needs approval and closes
        /// once no port has a peer.
        /// </summary>
        private void UpdateP2P(Port port)
        {
            if (!LowLevelUtils.IsAdmin() && DataStore.Me.deviceManagementRequiresAdmin)
            {
                Logger.Instance.WriteLog("User is not admin and the system requires admin privileges");
                if (port.P2PDevice != null && port.P2PDevice.IsApprovalNeeded)
                {
                    // Read later by RunAppOnToastSuccessPeer to build the PEER command line for
                    // the elevated instance.
                    LatestPeerUUID = port.P2PDevice.UUID;
                    ToastToElevate(DeviceType.P2P);
                }
                if (port.IsP2PDeviceApprovalNeeded)
                {
                    if (theNonAdminForm == null || theNonAdminForm.IsClosed)
                    {
                        HelpNonAdmin();
                    }
                }
                return;
            }

            if (port.P2PDevice == null || !port.P2PDevice.IsApprovalNeeded)
            {
                bool foundP2PDevices = false;
                // All ports are checked, not only this one, so a peer on the other port keeps the
                // manager open.
                foreach(Port p in DataStore.Me.GetPorts())
                {
                    if (p.P2PDevice != null)
                    {
                        foundP2PDevices = true;
                        break;
                    }
                }
                if (P2PManager != null)
                {
                    if (!foundP2PDevices)
                    {
                        P2PManager.Close();
                        P2PManager = null;
                        return;
                    }
                    else
                        P2PManager.UpdateUI();
                }
            }
            else
            {
                if (P2PManager == null || P2PManager.IsDisposed)
                {
                    P2PManager = new frmP2PManager();
                }
                P2PManager.UpdateUI();
                ShowForm(P2PManager);
            }
        }

        /// <summary>
        /// Drops the shared reference so the next use builds a fresh peer manager.
        /// </summary>
        public static void P2PManagerIsDown()
        {
            P2PManager = null;
        }

        /// <summary>
        /// Runs goDown synchronously on the UI thread; if Invoke throws, the application is closed
        /// directly from the calling thread.
        /// </summary>
        public void DoGoDown()
        {
            Action goDownAction = delegate
            {
                goDown();
            };

            try
            {
                Logger.Instance.WriteLog("DoGoDown - entry");
                this.Invoke(goDownAction);
            }
            catch
            {
                // we are already gone
                CloseApp();
            }
            Logger.Instance.WriteLog("DoGoDown - exit");
        }

        /// <summary>
        /// Handles the service going away. The process exits unless the approved-devices or
        /// settings window is open. If one is, the main window is hidden, every port is emptied and
        /// pushed through the approval and tree updates so that both show nothing, and the ports
        /// and error boxes are cleared.
        /// </summary>
        private void goDown()
        {
            Logger.Instance.WriteLog("goDown - entry");
            // Close the application unless the manage or settings windows are open.
            if (!IsFormAlreadyOpen(typeof(frmManageACL)) && !IsFormAlreadyOpen(typeof(frmSettings)))
            {
                CloseApp();
                return;
            }

            this.Hide();
            ShowInTaskbar = false;
            SetDevicesDecisionRequired(false);
            lock (TBTLocks.InAnUpdateLock)
            {              
                foreach (Port port in DataStore.Me.GetPorts())
                {
                    port.ClearDevices();
                    UpdateApproveDevicesBox(port);
                    UpdateDevicesTree(port);
                }

                DataStore.Me.ClearPorts();

                if (ManageAclBox != null)
                    ManageAclBox.ExternalRefresh();
                for (int i = 0; i < MAX_HOST_PORTS; i++)
                {
                    if (!string.IsNullOrEmpty(errorsBeingDisplayed[i]))
                        MessageKiller();
                }
            }
        }


        /// <summary>
        /// Blocks the calling thread for 1.5 seconds while DoRefresh ignores requests; refreshes
        /// that arrive in that window are not replayed.
        /// </summary>
        public void DoHandleInstability()
        {
            serviceInstable = true;
            Thread.Sleep(1500);
            serviceInstable = false;
        }

        /// <summary>
        /// The flag keeps a second toast from launching until a result callback resets it. The
        /// message is empty and only the title resource is shown.
        /// </summary>
        private void launchToastForConnected(ToastLauncher.ResultDelegate resultFunc)
        {
            if (showingConnectedToast)
                return;
            showingConnectedToast = true;
            ToastLauncherFactory.Get().Launch(resultFunc, string.Empty, Thunderbolt.Resources.StringTable.INFO_NEW_DEVICES_ATTACHED_BALLOON_TITLE);
        }

        /// <summary>
        /// Startup order: the process exits when the service is absent, and the IF_SERVICE launch
        /// only relaunches with RUN_YOURSELF_2 when the service runs and then exits. The approval
        /// level is read next, and then the pipe listener, WMI watchers, admin shields and first
        /// refresh start.
        /// </summary>
        public frmConnectedDevices(string[] args)
        {
            InitializeComponent();
            Logger.Instance.WriteLog("Entering Connected Devices form - main UI");
            if (!ServiceUtils.CheckIfServiceExists())
            {
                CloseApp();
                return;
            }

            if (args.Length > 0 && args[0] == COMMANDLINE_CHECK_SERVICE)
            {
                if (ServiceUtils.IsServiceRunning())
                {
                    LowLevelUtils.RunYourself(COMMANDLINE_RUN_YOURSELF_2, false);
                }
                CloseApp();
                return;
            }

            try
            {
                object val = LowLevelUtils.ReadRegistryValue(
                     "SYSTEM\\CurrentControlSet\\Services\\ThunderboltService\\TbtServiceSettings", "ApprovalLevel");

                // Only ApprovalLevel equal to 1 lifts the admin requirement. A missing value, any
                // other number, or a read or cast failure in the catch below leaves admin
                // required.
                DataStore.Me.deviceManagementRequiresAdmin = ((val != null) && (((int)val) == 1)) ? false : true;


            }
            catch
            {
                DataStore.Me.deviceManagementRequiresAdmin = true;
            }

            // The pipe listener loops on its own thread for the life of the process; CloseApp ends
            // it through Environment.Exit.
            Thread th = new Thread(this.OpenNamedPipeServer);
            th.Start();

            mCommandLineArgs = args;
            Logger.Instance.WriteLog("Initialzing WMI");
            serviceInstable = false;
            // The three callbacks are the only way service events reach this form: change,
            // shutdown and instability.
            Wmi.StartWMIEventsWatchers(this.DoRefresh, this.DoGoDown, this.DoHandleInstability);

            GC.Collect();
            GC.WaitForPendingFinalizers();

            // Settings always needs admin, so its item always gets the shield; the
            // approved-devices and peer items get it only when the approval level requires admin.
            if (!LowLevelUtils.IsAdmin())
            {
                Logger.Instance.WriteLog("I am not an admin");
                // Set the admin "shield" on buttons that are / may be needed to perform admin work.
                LowLevelUtils.SetUacShield(launchSettingsMenuItem);

                if (DataStore.Me.deviceManagementRequiresAdmin)
                {
                    // if user is not an admin, set the UAC symbol on this menu item
                    LowLevelUtils.SetUacShield(manageApprovedDevicesToolStripMenuItem);

                    // P2P UI Manger button
                    LowLevelUtils.SetUacShield(managerPeersToolStripMenuItem);
                }
                
            }

            // The first refresh runs on a worker thread, and its posted UI updates are processed
            // once the form's message loop runs; posting needs the window handle to exist already.
            CreateHandle();
            Thread refreshStart = new Thread(refresherThread);
            refreshStart.Start();
            Logger.Instance.WriteLog("Out of constructor of main UI form");
        }


        /// <summary>
        /// The peer menu item is enabled only when some port has a peer decision to make.
        /// </summary>
        public void SetComputersDecisionRequired(bool state)
        {
            managerPeersToolStripMenuItem.Enabled = state;
        }

        /// <summary>
        /// Rebuilds the approval submenu from each port's controller. The font is reset to regular
        /// and then bolded only where approval is still needed, so a port that no longer needs
        /// approval loses its bold. Passing false disables and empties the submenu.
        /// </summary>
        public void SetDevicesDecisionRequired(bool state)
        {
            Logger.Instance.WriteLog("SetDevicesDecisionRequired - Entry");
            try
            {
                devicesWaitingForApprovalToolStripMenuItem.Enabled = state;
                devicesWaitingForApprovalToolStripMenuItem.DropDownItems.Clear();
                if (state)
                {
                    foreach (UIPort box in ApprovalBoxes)
                    {
                        if (box == null)
                            continue;
                        if (!box.IsApprovalRelevant)
                            continue;
                        // Normalizing all Menus
                        box.DevicesMenuItem.Font = new Font(box.DevicesMenuItem.Font, System.Drawing.FontStyle.Regular);
                        // Bolding items requiring approval
                        FontStyle fs = box.IsApprovalNeeded ? FontStyle.Bold : FontStyle.Regular;
                        box.DevicesMenuItem.Font = new Font(box.DevicesMenuItem.Font,
                            box.DevicesMenuItem.Font.Style | fs);
                        devicesWaitingForApprovalToolStripMenuItem.DropDownItems.Add(box.DevicesMenuItem);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteLog("SetDevicesDecisionRequired failed : " + ex.ToString());
            }
        }

        /// <summary>
        /// Only the tray instance (no arguments, IF_SERVICE or RUN_YOURSELF_2) relaunches itself
        /// elevated and exits when RunYourself succeeds. An instance started for a specific task
        /// shows an admin-required error instead. If RunYourself returns false, nothing else
        /// happens.
        /// </summary>
        private void RunApplicationElevated(string commandLineArg)
        {
            if ((mCommandLineArgs.Length == 0) || (mCommandLineArgs[0] == COMMANDLINE_CHECK_SERVICE) || (mCommandLineArgs[0] == COMMANDLINE_RUN_YOURSELF_2))
            {
                Logger.Instance.WriteLog("going to run elevated");
                if (LowLevelUtils.RunYourself(commandLineArg, true))
                {
                    CloseApp();
                    return;
                }
            }
            else
            {
                frmMessageBox messageBox = new frmMessageBox(Thunderbolt.Resources.StringTable.ERROR_ADMIN_PRIVILEGE_REQUIRED,
                    Thunderbolt.Resources.StringTable.ERROR_CANNOT_RUN_APP_TITLE, 0, MessageBoxButtons.OK, MessageBoxIcon.Error);
                messageBox.ShowDialog();
            }

        }

        /// <summary>
        /// Reuses the helper window while it is open, and builds a new one only when none exists or
        /// the last one closed.
        /// </summary>
        private static void InitNonAdminHelperForm(string arg, frmNonAdminHelper.AppCloser closer)
        {
            if (theNonAdminForm == null || theNonAdminForm.IsClosed)
            {
                theNonAdminForm = new frmNonAdminHelper(arg, closer);
            }
        }

        private static void CloseNonAdminHelperForm()
        {
            Logger.Instance.WriteLog("no need to help non admin");
            if (theNonAdminForm != null)
            {
                theNonAdminForm.Close();
                theNonAdminForm = null;
            }
        }

        /// <summary>
        /// Picks the result callback by device type: endpoint devices relaunch for approval, and
        /// peers relaunch with the peer UUID.
        /// </summary>
        private void ToastToElevate(DeviceType type)
        {
            Logger.Instance.WriteLog("ToastToElevate - entry");

            if (ToastLauncherFactory.ShouldToast)
            {
                Logger.Instance.WriteLog("Will toast");
                if (type == DeviceType.EP)
                    launchToastForConnected(new ToastLauncher.ResultDelegate(this.RunAppOnToastSuccessDevice));
                else
                    launchToastForConnected(new ToastLauncher.ResultDelegate(this.RunAppOnToastSuccessPeer));
                Logger.Instance.WriteLog("Toasted");
            }
        }

        /// <summary>
        /// Same tray-instance test as RunApplicationElevated; a task instance never shows the
        /// helper window.
        /// </summary>
        private void HelpNonAdmin()
        {
            if ((mCommandLineArgs.Length == 0) || (mCommandLineArgs[0] == COMMANDLINE_CHECK_SERVICE) || (mCommandLineArgs[0] == COMMANDLINE_RUN_YOURSELF_2))
            {
                Logger.Instance.WriteLog("Help non admin!");
                InitNonAdminHelperForm(COMMANDLINE_APPROVE_TOASTED, new frmNonAdminHelper.AppCloser(CloseApp));
                ShowForm(theNonAdminForm);
                Logger.Instance.WriteLog("Helped non admin");
            }
           
        }

        /// <summary>
        /// Toast result callback, possibly off the UI thread; the relaunch is marshalled with
        /// Invoke. A callback that finds UACLock held returns without acting.
        /// </summary>
        private void RunAppOnToastSuccessDevice(int ret)
        {
            Action RunApp = delegate
            {
                RunApplicationElevated(COMMANDLINE_APPROVE_TOASTED);
            };

            showingConnectedToast = false;

            if (Monitor.TryEnter(UACLock))
            {
                if (ToastDefinitions.WasToastActivated(ret))
                    this.Invoke(RunApp);
                Monitor.Exit(UACLock);
            }
        }

        /// <summary>
        /// Same as the device callback, but relaunches with PEER followed by LatestPeerUUID, which
        /// Load passes to OpenPeerForm.
        /// </summary>
        private void RunAppOnToastSuccessPeer(int ret)
        {
            Action RunApp = delegate
            {
                RunApplicationElevated(COMMANDLINE_PEER + " " + LatestPeerUUID);
            };

            showingConnectedToast = false;

            if (Monitor.TryEnter(UACLock))
            {
                if (ToastDefinitions.WasToastActivated(ret))
                    this.Invoke(RunApp);
                Monitor.Exit(UACLock);
            }
        }

        private void ToastEnded(int ret)
        {
            showingConnectedToast = false;
        }

        /// <summary>
        /// Cuts names over 50 characters to their first 47 (the limit minus 3) and wraps them with
        /// the ELLIPSIS format resource; shorter names are left unchanged.
        /// </summary>
        private void DeviceNameFormat(ref string name)
        {
            if (name.Length > MAX_LENGHT_DEVICE_STR_DEVINFO)
            {
                StringBuilder str = new StringBuilder();
                str.Append(name);
                str.Length = MAX_LENGHT_DEVICE_STR_DEVINFO - 3;
                name = String.Format(Thunderbolt.Resources.StringTable.ELLIPSIS, str.ToString());
            }
        }

        /// <summary>
        /// Removing all of the ports thunderbolts
        /// </summary>
        /// <param name="nThunderboltPort"></param> is port number
        public void RemoveThunderboltDevices(
            UInt32 nThunderboltPort, Int32 depth)
        {
            // Each port's chain is a single line of first children under its port node. Removing
            // the node at the given depth also removes every node below it. The walk stops at the
            // leaf when no node has that depth.
            foreach (TreeNode node in treeConnectedDevices.Nodes)
            {
                if (((UInt32)node.Tag == nThunderboltPort + 1) && (node.Nodes.Count > 0))
                {
                    TreeNode childNode = node.Nodes[0];
                    while (childNode != null)
                    {
                        if (depth == ((KeyValuePair<uint, Device>)childNode.Tag).Key)
                        {
                            childNode.Remove();
                            break;
                        }
                        else if (childNode.GetNodeCount(true) == 0)
                            break;
                        else
                            childNode = childNode.Nodes[0];
                    }
                }
            }
        }

        /// <summary>
        /// this removes p2p peers from tree
        /// removal is always from the end of the tree
        /// </summary>
        /// <param name="nThunderboltPort">port of tree to remove from the end</param>
        public void RemoveThunderboltPeer(
            UInt32 nThunderboltPort)
        {
            // Walks the port's chain to its leaf and removes it when the leaf is a peer. A leaf
            // that is not a peer throws, and UpdateDevicesTree catches and logs that. Ports with
            // no device nodes are left alone.
            foreach (TreeNode node in treeConnectedDevices.Nodes)
            {
                if (((UInt32)node.Tag == nThunderboltPort + 1) && (node.Nodes.Count > 0))
                {
                    TreeNode childNode = node.Nodes[0];
                    while (childNode != null)
                    {
                        if (childNode.GetNodeCount(true) == 0)
                        {
                            if (((KeyValuePair<uint, Device>)childNode.Tag).Value.Type == DeviceType.P2P)
                            {
                                childNode.Remove();
                                return;
                            }
                        }
                        if (childNode.Nodes.Count > 0)
                            childNode = childNode.Nodes[0];
                        else
                            throw new Exception("Tring to remove a peer from the devices tree when there are some devices after the peer in the tree");
                    }
                }
            }
        }


        /// <summary>
        /// Removing all of the ports thunderbolts
        /// </summary>
        /// <param name="nThunderboltPort"></param> is port number
        public void RemoveAllThunderboltDevices(UInt32 nThunderboltPort)
        {
            // Removing the port node's first child takes the whole chain with it; the port node
            // itself stays in the tree.
            foreach (TreeNode node in treeConnectedDevices.Nodes)
            {
                if (((UInt32)node.Tag == nThunderboltPort + 1) && (node.Nodes.Count > 0))
                {
                    TreeNode childNode = node.Nodes[0];
                    if (childNode != null)
                        childNode.Remove();
                }
            }
        }

        /// <summary>
        /// Adding a new node to the device tree 
        /// </summary>
        /// <param name="nThunderboltPort"></param> 
        /// <param name="device"></param>
        /// <returns></returns>
        public TreeNode AddThunderboltDevice(
            UInt32 nThunderboltPort,
            KeyValuePair<uint, Device> device)
        {
            // Let's find if the requested port is exist in the tree
            TreeNode nodeThunderboltPort =
                treeConnectedDevices.Nodes.Cast<TreeNode>().FirstOrDefault(node => ((UInt32)node.Tag == nThunderboltPort));

            // let's create new TreeNode
            if (nodeThunderboltPort == null)
            {
                // Create TBT Port Node
                nodeThunderboltPort = AddPortNodeToTree(nThunderboltPort);
            }

            // Each device hangs under the current leaf, so calls must come in depth order for the
            // tree to match the chain.
            TreeNode nodeNewDevice = CreateNewDeviceNode(device);

            // Ok, we got the port item, lets search for the leaf node of the port
            TreeNode nodeLowestChild = GetLowestChildNode(nodeThunderboltPort);

            // Let's add our new node (device) to the "leaf"
            nodeLowestChild.Nodes.Add(nodeNewDevice);

            // Expands the whole tree after every add, so any collapsed state is lost.
            treeConnectedDevices.ExpandAll();

            return nodeNewDevice;
        }

        /// <summary>
        /// The node's Tag holds the depth and device pair, which PopulateNode, selection restore
        /// and the removal walks all read.
        /// </summary>
        private TreeNode CreateNewDeviceNode(KeyValuePair<uint, Device> devicePair)
        {
            string name = devicePair.Value.DeviceStringDesc;
            DeviceNameFormat(ref name);
            TreeNode nodeNewDevice = new TreeNode(name);
            SetCorrectNodeImages(devicePair.Value, nodeNewDevice);
            nodeNewDevice.Tag = devicePair;
            return nodeNewDevice;
        }

        /// <summary>
        /// Precedence: a peer gets the peer icon, then any error gets the error icon; warnings and
        /// clean devices keep the default icon, so the tree icon shows no warnings.
        /// </summary>
        private void SetCorrectNodeImages(Device device, TreeNode nodeNewDevice)
        {
            nodeNewDevice.ImageIndex = TREE_IMAGE_INDEX_TBT_ICON;
            nodeNewDevice.SelectedImageIndex = TREE_IMAGE_INDEX_TBT_ICON;

            if (device.Type == DeviceType.P2P)
            {
                nodeNewDevice.ImageIndex = TREE_IMAGE_INDEX_P2P_ICON;
                nodeNewDevice.SelectedImageIndex = TREE_IMAGE_INDEX_P2P_ICON;
                return;
            }

            if (device.FirstDepthError || device.NonCertError || device.NonSL2DeviceError)
            {
                nodeNewDevice.ImageIndex = TREE_IMAGE_INDEX_TBT_ERROR_ICON;
                nodeNewDevice.SelectedImageIndex = TREE_IMAGE_INDEX_TBT_ERROR_ICON;
                return;
            }
            
            if (device.NonCertifiedWarning || device.FirstDepthWarning)
            {
                nodeNewDevice.ImageIndex = TREE_IMAGE_INDEX_TBT_ICON;
                nodeNewDevice.SelectedImageIndex = TREE_IMAGE_INDEX_TBT_ICON;
                return;
            }
            
        }

        /// <summary>
        /// Adding new port node branch to the tree
        /// </summary>
        /// <param name="nThunderboltPort"></param>is the port number we want to add to the tree 
        /// <returns> the port node in the tree</returns>
        private TreeNode AddPortNodeToTree(UInt32 nThunderboltPort)
        {
            // Keeps root nodes sorted by tag. For example, adding port 2 to a tree holding port 1
            // lands at index 1, and adding port 1 to a tree holding port 2 lands at index 0; an
            // empty tree inserts at 0.
            TreeNode nodeThunderboltPort = new TreeNode();
            nodeThunderboltPort.Text = String.Format(Thunderbolt.Resources.StringTable.TREE_TBT_PORT_NAME, nThunderboltPort);
            nodeThunderboltPort.Tag = nThunderboltPort;
            Int32 indexToAdd = 0;
            for (Int32 nIndex = 0; nIndex < treeConnectedDevices.Nodes.Count; nIndex++)
            {
                if (treeConnectedDevices.Nodes[nIndex].NextNode == null)
                {
                    if ((UInt32)treeConnectedDevices.Nodes[nIndex].Tag > nThunderboltPort)
                        indexToAdd = nIndex;
                    else
                        indexToAdd = nIndex + 1;
                }
                else
                {
                    if ((UInt32)treeConnectedDevices.Nodes[nIndex].NextNode.Tag > nThunderboltPort)
                    {
                        indexToAdd = nIndex;
                        break;
                    }
                }
            }
            treeConnectedDevices.Nodes.Insert(indexToAdd, nodeThunderboltPort);
            return nodeThunderboltPort;
        }

        /// <summary>
        /// Scans the chain in dictionary order and returns true on reaching the device's UUID
        /// before any device set to DontConnect; the target's own mode is not checked, and a device
        /// that is absent gives false.
        /// </summary>
        private bool isChainConnectedTillDevice(Port p, Device d)
        {
            foreach (KeyValuePair<uint, Device> kvp in p.Devices)
            {
                if (kvp.Value.UUID == d.UUID)
                    return true;
                if (!IsDeviceConnected(kvp.Value))
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Anything other than DontConnect counts as connected here, even when no tunnel is up.
        /// </summary>
        public bool IsDeviceConnected(Device device)
        {
            return (device.ConnectionMode != ThunderBoltConnectionMode.DontConnect);
        }

        /// <summary>
        /// This function gets the base node and search for the leaf node
        /// </summary>
        /// <param name="nodeThunderboltPort"></param> is the port we need to start search in
        /// <returns>the lowest child in this branch</returns>
        public TreeNode GetLowestChildNode(TreeNode nodeThunderboltPort)
        {
            // Follows first children down to the leaf and returns the start node itself when it
            // has no children.
            TreeNode node = nodeThunderboltPort;
            while (node.Nodes.Count > 0)
            {
                node = node.Nodes[0];
                continue;
            }
            return node;
        }

        /// <summary>
        /// This event is called when clicking a node in the tree
        /// This function is populating the details tab with data 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeConnectedDevices_AfterSelect(object sender, TreeViewEventArgs e)
        {
            HideAllInfoLabels();

            PopulateNode(e.Node);
        }

        /// <summary>
        /// Root nodes are ports whose Tag is a number; any node with a parent carries a device
        /// pair.
        /// </summary>
        private void PopulateNode(TreeNode node)
        {
            if (node == null)
                return;

            if (node.Parent != null)
            {
                // Node is device
                PopulateDeviceExtendedInformation(((KeyValuePair<uint, Device>)node.Tag).Value);
            }
            else
            {
                // Node is port
                PopulatePortExtendedInformation(node.Text);
            }
        }

        /// <summary>
        /// Tunneled wins and reads as connected. Otherwise a device not set to DontConnect is
        /// authorized but not connected, and one set to DontConnect is rejected.
        /// </summary>
        private string GetDeviceStatusName(Device device)
        {
            // It can't be both.
            if (device.Tunneled)
                return Thunderbolt.Resources.StringTable.STATUS_CONNECTED;

            if (IsDeviceConnected(device))
            {
                return Thunderbolt.Resources.StringTable.STATUS_AUTHORIZED_NOT_CONNECTED;
            }

            return Thunderbolt.Resources.StringTable.STATUS_REJECTED;
        }

        private string GetDevicePowerModeName(Device device)
        {
            switch (device.DevicePowerType)
            {
                case ThunderBoltDevicePowerMode.Self:
                    return Thunderbolt.Resources.StringTable.POWER_MODE_SELF;
                case ThunderBoltDevicePowerMode.BusNormal:
                    return Thunderbolt.Resources.StringTable.POWER_MODE_BUS_NORMAL;
                case ThunderBoltDevicePowerMode.BusHigh:
                    return Thunderbolt.Resources.StringTable.POWER_MODE_BUS_HIGH;
                default:
                    return Thunderbolt.Resources.StringTable.POWER_MODE_UNKNOWN;
            }

        }

        /// <summary>
        /// Fills the info panel from one device. In approval mode the status goes into the link
        /// label, so a click can open approval. lblValue_6 gets the UUID without being shown, and
        /// the link handler uses it to find the device again. At most one error or warning line is
        /// shown, in the order of the checks below.
        /// </summary>
        private void PopulateDeviceExtendedInformation(Device device)
        {
            if (device == null)
                return;

            string name = device.DeviceStringDesc;
            DeviceNameFormat(ref name);
            lblInfo_0.Text = Thunderbolt.Resources.StringTable.TREE_DEVICE_INFO_NAME;
            lblInfo_0.Show();

            lblValue_0.Text = name;
            lblValue_0.Show();

            string vendorName = device.VendorName;
            DeviceNameFormat(ref vendorName);
            lblInfo_1.Text = Thunderbolt.Resources.StringTable.TREE_DEVICE_INFO_VENDOR;
            lblInfo_1.Show();

            lblValue_1.Text = vendorName;
            lblValue_1.Show();

            string modelName = device.ModelName;
            DeviceNameFormat(ref modelName);
            lblInfo_2.Text = Thunderbolt.Resources.StringTable.TREE_DEVICE_INFO_MODEL;
            lblInfo_2.Show();

            lblValue_2.Text = modelName;
            lblValue_2.Show();

            lblInfo_3.Text = Thunderbolt.Resources.StringTable.TREE_DEVICE_INFO_STATUS;
            lblInfo_3.Show();

            if (DataStore.Me.InApprovalMode)
            {
                llblValue_3.Text = GetDeviceStatusName(device);
                llblValue_3.Show();
            }
            else
            {
                lblValue_3.Text = GetDeviceStatusName(device);
                lblValue_3.Show();
            }

            lblInfo_4.Text = Thunderbolt.Resources.StringTable.TREE_DEVICE_INFO_POWER_MODE;
            lblInfo_4.Show();

            lblValue_4.Text = GetDevicePowerModeName(device);
            lblValue_4.Show();

            lblValue_6.Text = device.UUID;

            // Both indicator controls are hidden first, so a device with no error or warning
            // leaves the panel without one.
            picWarningErrorLower.Hide();
            lblWarningErrorLower.Hide();
            if (device.FirstDepthError)
            {
                picWarningErrorLower.Image = images.Images[TREE_IMAGE_INDEX_TBT_ERROR_ICON];
                picWarningErrorLower.Show();

                lblWarningErrorLower.Text = Thunderbolt.Resources.StringTable.ERROR_CHAIN_DEVICE_ERROR;
                lblWarningErrorLower.Show();
                return;
            }
            
            if (device.NonCertError)
            {
                picWarningErrorLower.Image = images.Images[TREE_IMAGE_INDEX_TBT_ERROR_ICON];
                picWarningErrorLower.Show();

                lblWarningErrorLower.Text = Thunderbolt.Resources.StringTable.ERROR_NON_CERTIFIED_DEVICE_ICON_STRING;
                lblWarningErrorLower.Show();
                return;
            }

            if (device.NonSL2DeviceError)
            {
                picWarningErrorLower.Image = images.Images[TREE_IMAGE_INDEX_TBT_ERROR_ICON];
                picWarningErrorLower.Show();

                lblWarningErrorLower.Text = Thunderbolt.Resources.StringTable.ERROR_CHAIN_DEVICE_ERROR_SECURITY_LEVEL;
                lblWarningErrorLower.Show();
                return;
            }

            if (device.NonCertifiedWarning)
            {
                picWarningErrorLower.Image = images.Images[TREE_IMAGE_INDEX_TBT_WARNING_ICON];
                picWarningErrorLower.Show();

                lblWarningErrorLower.Text = Thunderbolt.Resources.StringTable.WARNING_NON_CERTIFIED_DEVICE_ICON_STRING;
                lblWarningErrorLower.Show();
                return;
            }

            if (device.FirstDepthWarning)
            {
                picWarningErrorLower.Image = images.Images[TREE_IMAGE_INDEX_TBT_WARNING_ICON];
                picWarningErrorLower.Show();

                lblWarningErrorLower.Text = Thunderbolt.Resources.StringTable.WARNING_NOT_FIRST_DEPTH_ICON_STRING;
                lblWarningErrorLower.Show();
                return;
            }
            

            return;
        }

        /// <summary>
        /// A port shows only its name; every device row and the indicator are hidden, including the
        /// status link label.
        /// </summary>
        private void PopulatePortExtendedInformation(string strPortName)
        {
            // Port Name
            lblInfo_0.Text = Thunderbolt.Resources.StringTable.TREE_DEVICE_INFO_NAME;
            lblInfo_0.Show();
            lblValue_0.Text = strPortName;
            lblValue_0.Show();

            // Hide all the other labels
            lblInfo_1.Hide();
            lblValue_1.Hide();
            lblInfo_2.Hide();
            lblValue_2.Hide();
            lblInfo_3.Hide();
            lblValue_3.Hide();
            llblValue_3.Hide();
            lblInfo_4.Hide();
            lblValue_4.Hide();

            picWarningErrorLower.Hide();
            lblWarningErrorLower.Hide();

        }

        /// <summary>
        /// Looks only at the form's direct child controls whose name contains either prefix.
        /// </summary>
        private void HideAllInfoLabels()
        {
            foreach (Control ctrl in Controls)
            {
                if (ctrl.Name.Contains(PREFIX_INFO_VALUE) || ctrl.Name.Contains(PREFIX_INFO_HEADING))
                {
                    ctrl.Hide();
                }
            }

        }

        /// <summary>
        /// Starts hidden, centred on the primary screen's working area, with only the tray icon
        /// visible. The first argument selects one task window. With no arguments, popupUnnotified
        /// runs instead. An unknown argument leaves only the tray icon.
        /// </summary>
        private void frmConnectedDevices_Load(object sender, EventArgs e)
        {
            // Mono raises Load again each time the window handle is recreated, as a change of
            // ShowInTaskbar does; only the first Load acts.
            if (loaded)
                return;
            loaded = true;
            Hide();

            // Positioning the Application
            Point pt = new Point(Screen.PrimaryScreen.WorkingArea.Width / 2 - (this.Width / 2),
            Screen.PrimaryScreen.WorkingArea.Height / 2 - (this.Height / 2));
            Location = pt;

            // Notify Icon
            notifyIcon.Visible = true;
            notifyIcon.Text = Thunderbolt.Resources.StringTable.TRAY_ICON_TEXT;

            ShowInTaskbar = false;

            if (mCommandLineArgs.Length > 0)
            {
                // The application has been run through CLI, which means we shouldn't show the icon
               Logger.Instance.WriteLog("command line arg 0 " + mCommandLineArgs[0]);
               if (mCommandLineArgs[0] == COMMANDLINE_MANAGE)
               {
                   manageApprovedDevicesToolStripMenuItem_Click(null, null);
                   return;
               }
               if (mCommandLineArgs[0] == COMMANDLINE_APPROVE)
               {
                   OpenApprovalPostElevation();
                   return;
               }
               // Marks this instance as just elevated so the next approval pass does not toast
               // again. A second argument, such as "APPROVE_TOASTED 1", limits the window to that
               // port.
               if (mCommandLineArgs[0] == COMMANDLINE_APPROVE_TOASTED)
               {
                   elevated = true;
                   if (mCommandLineArgs.Length > 1)
                       OpenApprovalPostElevation(Convert.ToUInt32(mCommandLineArgs[1]));
                   else
                       OpenApprovalPostElevation();
                   return;
               }
               if (mCommandLineArgs[0] == COMMANDLINE_PEER)
               {
                   string firstDeviceUUID = string.Empty;
                   if (mCommandLineArgs.Length > 1)
                       firstDeviceUUID = mCommandLineArgs[1];
                   OpenPeerForm(firstDeviceUUID);
                   return;
                }
               if (mCommandLineArgs[0] == COMMANDLINE_CONNECTED)
               {
                   viewConnectedDevicesToolStripMenuItem_Click(null, null);
                   return;
               }
               if (mCommandLineArgs[0] == COMMANDLINE_SETTINGS)
               {
                   launchSettingsMenuItem_Click(null, null);
                   return;
               }
            }
            else
                popupUnnotified();

        }

        // Saves the current state of the treeview.
        private void UpdateExpanded(System.Windows.Forms.TreeNode node)
        {
            // Pre-order: a node's own flag is stored before its children's, matching the order
            // ExpandTree reads.
            expanded.Add(node.IsExpanded);

            // Visit each node recursively.
            if (node.Nodes.Count > 0)
                foreach (System.Windows.Forms.TreeNode tn in node.Nodes)
                    this.UpdateExpanded(tn);
        }

        // Expands the treeview based on a list of boolean values.
        private void ExpandTree(System.Windows.Forms.TreeNode node, ref int index)
        {
            // Expand or collapse each node based on the state from the boolean value at index.
            if (expanded[index])
                node.Expand();

            // Visit each node recursively.
            if (node.Nodes.Count > 0)
                foreach (System.Windows.Forms.TreeNode tn in node.Nodes)
                {
                    // Moves to the next pre-order slot before each child. For roots A (with child
                    // a1) and B, the slots are A=0, a1=1 and B=2, and the caller adds one after
                    // each root.
                    index++;
                    this.ExpandTree(tn, ref index);
                }
        }


        /// <summary>
        /// Shared by tray click, tray double-click and the menu item; mouse events from any button
        /// other than the left one are ignored. A stopped service is started when the user is
        /// admin, and otherwise the program relaunches elevated with CONNECTED.
        /// </summary>
        private void viewConnectedDevicesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((e != null) && (e.GetType() == typeof(MouseEventArgs)))
                if (((MouseEventArgs)e).Button != MouseButtons.Left)
                    return;

            if (!ServiceUtils.CheckIfServiceExists())
            {
                CloseApp();
                return;
            }

            if (!ServiceUtils.IsServiceRunning())
            {
                if (LowLevelUtils.IsAdmin())
                {
                    if (!ServiceUtils.CheckAndStartService())
                    {
                        CloseApp();
                        return;
                    }
                }
                else
                {
                    RunApplicationElevated(COMMANDLINE_CONNECTED);
                    return;
                }
            }

            UpdateShowInTaskBar(true);
            Show();
            Activate();
        }

        /// <summary>
        /// Changing ShowInTaskbar on a form recreates its window handle, so expansion flags are
        /// saved first and replayed afterwards; replay only expands nodes and never collapses them.
        /// </summary>
        private void UpdateShowInTaskBar(bool TaskBarVisibility)
        {
            expanded.Clear();
            // Save the current state of the treeview.
            for (int i = 0; i < treeConnectedDevices.Nodes.Count; i++)
                this.UpdateExpanded(treeConnectedDevices.Nodes[i]);

            ShowInTaskbar = TaskBarVisibility;

            // Expand the tree using the state from the previously saved values.
            int index = 0;
            for (int i = 0; i < treeConnectedDevices.Nodes.Count; i++)
            {
                this.ExpandTree(treeConnectedDevices.Nodes[i], ref index);
                index++;
            }
        }

        /// <summary>
        /// Elevated launch for a single port: only that port's controller is created if it is
        /// missing, and its window is shown if the controller exists.
        /// </summary>
        private void OpenApprovalPostElevation(UInt32 portNum)
        {
            Logger.Instance.WriteLog("Only going to show one port");
            foreach (Port port in DataStore.Me.GetPorts())
                if (port != null && port.IsDevicesApprovalRelevant)
                    if (ApprovalBoxes[port.PortNum] == null && port.PortNum == portNum)
                    {
                        Logger.Instance.WriteLog("Need to add a port/form");
                        AddNewApprovalForm(port);
                    }

            if (ApprovalBoxes[portNum] != null)
                ShowDeviceApprovalForm(portNum);
        }

        /// <summary>
        /// Elevated launch for all ports: creates the missing controllers, shows each window that
        /// needs approval, then builds and refreshes the peer manager and shows it when any peer
        /// awaits approval.
        /// </summary>
        private void OpenApprovalPostElevation()
        {
            foreach (Port port in DataStore.Me.GetPorts())
                if (port != null && port.IsDevicesApprovalRelevant)
                    if (ApprovalBoxes[port.PortNum] == null)
                    {
                        Logger.Instance.WriteLog("Need to add a port/form");
                        AddNewApprovalForm(port);
                    }
            int numDisplayed = 0;
            for (int i = 0; i < MAX_HOST_PORTS; i++)
            {
                Logger.Instance.WriteLog("I am not null " + (ApprovalBoxes[i] != null).ToString());
                if (ApprovalBoxes[i] != null && ApprovalBoxes[i].IsApprovalNeeded)
                {
                    numDisplayed++;
                    ShowDeviceApprovalForm((uint)i);
                }

            }
            bool peerApprovalNeeded = false;

            foreach (Port port in DataStore.Me.GetPorts())
            {
                if (P2PManager == null || P2PManager.IsDisposed)
                {
                    if (port.P2PDevice != null)
                    {
                        P2PManager = new frmP2PManager();
                    }
                }
                // Refreshes when a manager exists for a port without a peer, or whenever the port
                // has a peer.
                if (P2PManager != null && port.P2PDevice == null || port.P2PDevice != null )
                    P2PManager.UpdateUI();
                if (port.P2PDevice != null && port.P2PDevice.IsApprovalNeeded)
                    peerApprovalNeeded = true;
            }
            if (peerApprovalNeeded)
                P2PManager.Show();

            Logger.Instance.WriteLog("This amount of ports will be displayed: " + numDisplayed);
        }

        /// <summary>
        /// Builds the peer manager when any port has a peer, refreshes it, opens the tab for the
        /// given UUID when one is passed, and brings it forward. Without a peer nothing is shown.
        /// </summary>
        private void OpenPeerForm(string UUID)
        {
            // do refresh in case the peer arrived when we didn't expect it
            DataStore.Me.UpdatePorts();
            foreach (Port port in DataStore.Me.GetPorts())
            {
                if (P2PManager == null || P2PManager.IsDisposed)
                {
                    if (port.P2PDevice != null)
                    {
                        P2PManager = new frmP2PManager();
                    }
                }
                if (P2PManager != null && port.P2PDevice == null || port.P2PDevice != null)
                    P2PManager.UpdateUI();
            }
            // The peer may have gone before this instance started; then there is nothing to show.
            if (P2PManager == null)
                return;
            if (!string.IsNullOrEmpty(UUID))
                P2PManager.SetTab(UUID);
            ShowForm(P2PManager);
        }

        /// <summary>
        /// Gate handed to the approval controllers and used by menu actions. It returns false after
        /// relaunching elevated when admin is required but missing, or after exiting when the
        /// service check or start fails. It returns true only when the action may go ahead in this
        /// process.
        /// </summary>
        private bool checkBasics(string commandLine)
        {
            if (!LowLevelUtils.IsAdmin() && DataStore.Me.deviceManagementRequiresAdmin)
            {
                Logger.Instance.WriteLog("not an admin");
                RunApplicationElevated(commandLine);
                return false;
            }
            Logger.Instance.WriteLog("am an admin");
            if (!ServiceUtils.CheckIfServiceExists() || !ServiceUtils.CheckAndStartService())
            {
                CloseApp();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Goes through checkBasics with MANAGE so that an elevated relaunch opens this same
        /// window. An open instance is reused and brought forward.
        /// </summary>
        private void manageApprovedDevicesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!checkBasics(COMMANDLINE_MANAGE))
                return;

            try
            {
                // Create Approved Devices form
                if (ManageAclBox == null || !IsFormAlreadyOpen(typeof(frmManageACL)))
                {
                    ManageAclBox = new frmManageACL();
                    ManageAclBox.setNotifier(new OtherFormsUpdater(updateOtherScreens));
                }
                ManageAclBox.Show();
                ManageAclBox.Activate();
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteLog("exception is: " + ex.Message);
            }

        }

        private void exitToolStripMenuItem_Click_1(object sender, EventArgs e)
        {
            CloseApp();
        }

        /// <summary>
        /// Terminal path for the whole process: it flags Program.Closing, closes the log, and
        /// releases the single-instance mutex, ignoring errors. It then removes the tray icon so
        /// none is left behind and ends the process with Environment.Exit, which also stops the
        /// pipe thread.
        /// </summary>
        private void CloseApp()
        {
            Logger.Instance.WriteLog("bye bye!");
            
            // allow existing threads to stay in limbo and close if they will
            Program.Closing = true;
            try
            {
                Logger.Instance.CloseLog();
                Program.mutex.ReleaseMutex();
            }
            catch { }
            
            try
            {
                notifyIcon.Visible = false;
                notifyIcon.Dispose();
                notifyIcon = null;
            }
            catch { }

            Application.Exit();

            Environment.Exit(0);
        }

        /// <summary>
        /// Closing the window only hides it and the tray keeps running; only a Windows shutdown
        /// lets the close go ahead.
        /// </summary>
        private void frmConnectedDevices_formClosing(object sender, FormClosingEventArgs e)
        {
            Logger.Instance.WriteLog("frmConnectedDevices_formClosing - entry");
            if (e.CloseReason == CloseReason.WindowsShutDown) return;
            
            // Keep running in the tray
            e.Cancel = true;
            Hide();
            UpdateShowInTaskBar(false);
        }


        /// <summary>
        /// Settings always requires admin, whatever the approval level, and the literal matches
        /// COMMANDLINE_SETTINGS. The settings window gets MessageKiller so it can close an open
        /// error box.
        /// </summary>
        private void launchSettingsMenuItem_Click(object sender, EventArgs e)
        {
            if (!LowLevelUtils.IsAdmin())
            {
                RunApplicationElevated("SETTINGS");
                return;
            }

            if (!ServiceUtils.CheckIfServiceExists() || !ServiceUtils.CheckAndStartService())
            {
                CloseApp();
                return;
            }

            try
            {
                // Create Settings form
                if (!IsFormAlreadyOpen(typeof(frmSettings)))
                {
                    SettingsForm = new frmSettings(MessageKiller);
                }
                SettingsForm.Show();
                SettingsForm.Activate();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Finds the selected device again by the hidden UUID in lblValue_6. For an endpoint device
        /// it picks the matching port controller and opens approval, or relaunches with
        /// "APPROVE_TOASTED &lt;port&gt;". For a peer it opens the peer manager modally when rights
        /// allow.
        /// </summary>
        private void llblValue_3_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            UIPort uiPort = null;

            // find in which port and depth device is
            foreach (Port port in DataStore.Me.GetPorts())
            {
                if (port != null)
                {
                    Device device = port.GetDevice(lblValue_6.Text);
                    if (device != null)
                    {
                        if (device.Type == DeviceType.EP)
                        {
                            foreach (UIPort up in ApprovalBoxes)
                            {
                                if (up != null)
                                    if (up.PortNum == port.PortNum)
                                        if (port.ContainsDevice(lblValue_6.Text))
                                        {
                                            uiPort = up;
                                            break;
                                        }
                            }
                            break;
                        }
                        else
                        {
                            if (LowLevelUtils.IsAdmin() || !DataStore.Me.deviceManagementRequiresAdmin)
                            {
                                if (P2PManager == null)
                                {
                                    P2PManager = new frmP2PManager();
                                    P2PManager.UpdateUI();
                                }
                                if (!P2PManager.Visible)
                                    P2PManager.ShowDialog();
                                else
                                    P2PManager.BringToFront();
                            }
                        }
                    }
                }
            }
            if (uiPort == null)
                return;

            // found it - open approval form    
            if (LowLevelUtils.IsAdmin() || !DataStore.Me.deviceManagementRequiresAdmin)
            {
                Device device = uiPort.GetDevice(lblValue_6.Text);
                if (device != null)
                {
                    uiPort.ShowDeviceApprovalForm();
                }
            }
            else
            {
                RunApplicationElevated(COMMANDLINE_APPROVE_TOASTED + " " + uiPort.PortNum.ToString());
            }
        }

        /// <summary>
        /// Goes through checkBasics with PEER, so an elevated relaunch opens the peer window; a new
        /// manager is created only when none is open.
        /// </summary>
        private void managerPeersToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!checkBasics(COMMANDLINE_PEER))
                return;
            
            try
            {
                // Create Peers form
                if (!IsFormAlreadyOpen(typeof(frmP2PManager)))
                {
                    P2PManager = new frmP2PManager();
                    P2PManager.setNotifier(new OtherFormsUpdater(updateOtherScreens));
                }
                P2PManager.UpdateUI();
                ShowForm(P2PManager);
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteLog("exception is: " + ex.Message);
            }

        }
        /// <summary>
        /// Set in UpdateP2P before a peer elevation toast and read when the toast succeeds.
        /// </summary>
        static private string LatestPeerUUID = string.Empty;
        /// <summary>
        /// Set by an APPROVE_TOASTED launch and cleared the first time wasJustElevated reads it.
        /// </summary>
        private bool elevated = false;



        /// <summary>
        /// Setting TopMost and then clearing it pulls the form to the front without leaving it
        /// always on top.
        /// </summary>
        public void ShowForm(System.Windows.Forms.Form form)
        {
            form.Show();
            form.TopMost = true;
            form.Activate();
            form.BringToFront();
            form.TopMost = false;
        }

        /// <summary>
        /// Read-and-clear: returns true at most once for each time the flag is set.
        /// </summary>
        private bool wasJustElevated()
        {
            bool wasElevated = elevated;
            elevated = false;
            return wasElevated;
        }

        /// <summary>
        /// Runs on load without arguments and for each NotifyUser pipe message. It opens approval
        /// for ports that need it and the peer manager when a peer needs it, falling back to the
        /// main window when neither does. Afterwards it brings every already visible window to the
        /// front again.
        /// </summary>
        private void popupUnnotified()
        {
            bool hasUnapprovedDevice = false;
            bool hasUnapprovedPeer = false;
            foreach (Port port in DataStore.Me.GetPorts())
            {
                if (port.IsDevicesApprovalNeeded)
                {
                    hasUnapprovedDevice = true;
                    // Guards against a port number beyond the controller array before indexing it.
                    if (ApprovalBoxes != null && ApprovalBoxes.Length - 1 >= port.PortNum)
                        if (ApprovalBoxes[port.PortNum] != null)
                        {
                            ApprovalBoxes[port.PortNum].DevicesToolStripMenuItem_Click(null, null);
                        }

                }
                else
                    if (ApprovalBoxes != null && ApprovalBoxes.Length - 1 >= port.PortNum)
                        if (ApprovalBoxes[port.PortNum] != null)
                            if (ApprovalBoxes[port.PortNum].DevicesApprovalForm.Visible)
                                ShowForm(ApprovalBoxes[port.PortNum].DevicesApprovalForm);

                if (port.IsP2PDeviceApprovalNeeded)
                {
                    hasUnapprovedPeer = true;
                }
            }
            if (hasUnapprovedPeer)
                managerPeersToolStripMenuItem_Click(null, null);
            else if (P2PManager != null && P2PManager.Visible)
                ShowForm(P2PManager);
            if (!hasUnapprovedDevice && !hasUnapprovedPeer)
                viewConnectedDevicesToolStripMenuItem_Click(null, null);
            if (SettingsForm != null && SettingsForm.Visible)
                ShowForm(SettingsForm);
            if (ManageAclBox != null && ManageAclBox.Visible)
                ShowForm(ManageAclBox);
            if (currErrorBox != null && currErrorBox.Visible)
                ShowForm(currErrorBox);
            if (Visible)
                ShowForm(this);
        }


        /// <summary>
        /// Serves one client connection and returns true once that client is done. Everyone gets
        /// read and write access and the current user gets full control. Each line "NotifyUser"
        /// posts popupUnnotified to the UI thread, and any other line ends the session. It returns
        /// false only when the server cannot be created or the wait fails.
        /// </summary>
        private Boolean GetMsgsFromNamedPipe()
        {
            string pipename = LowLevelUtils.pipeName();
            try
            {
            PipeSecurity pipeSecurity = new PipeSecurity();
            SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            pipeSecurity.AddAccessRule(
                new PipeAccessRule(sid,
                    PipeAccessRights.ReadWrite,
                    System.Security.AccessControl.AccessControlType.Allow));
            using (WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent())
            {
                pipeSecurity.AddAccessRule(
                    new PipeAccessRule(currentIdentity.User,
                        PipeAccessRights.FullControl,
                        System.Security.AccessControl.AccessControlType.Allow));
            }
            
                // Up to 10 server instances, message mode and 512-byte buffers; the call blocks in
                // WaitForConnection until a client arrives.
                using (NamedPipeServerStream server = new NamedPipeServerStream(pipename,
                    PipeDirection.InOut, 10, PipeTransmissionMode.Message, PipeOptions.None, 512, 512, pipeSecurity))
                {
                    // Wait for a client to connect
                    server.WaitForConnection();

                    try
                    {
                        using (StreamReader sr = new StreamReader(server))
                        {
                            /* Read the incoming data */
                            string s;
                            while ((s = sr.ReadLine()) != null)
                            {
                                if (s.Equals("NotifyUser"))
                                {
                                    Logger.Instance.WriteLog("Got Notify User message from other process");
                                    this.BeginInvoke(new Action(popupUnnotified));
                                    continue;
                                }
                                else
                                {
                                    Logger.Instance.WriteLog("Got unfamiliar message from other procsss using named pipe: " + s);
                                    break;
                                }
                            }
                        }
                    }
                    catch (IOException e)
                    {
                        Logger.Instance.WriteLog("Error: " + e.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.WriteLog("Named pipe server error: " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reopens the server after every finished session. For example, if creation fails 11 times
        /// in a row, one second apart, the counter passes 10 and the listener stops for the rest of
        /// the process; any success resets the count.
        /// </summary>
        private void OpenNamedPipeServer()
        {
            int errCounter = 0;
            while (true)
            {
                if (GetMsgsFromNamedPipe())
                {
                    errCounter = 0;
                    continue;
                }
                else
                {
                    Thread.Sleep(1000);
                    if (++errCounter > 10)
                        break;
                }
            }
            Logger.Instance.WriteLog("More then 10 tries to open the named pipe server, stoping.");
        }

    }

}
