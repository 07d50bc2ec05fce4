/*
 * Wraps the Thunderbolt service's WMI interface in one lazily created object.
 * StartWMIEventsWatchers stores the caller's handlers in static fields and starts one watcher per
 * event query. OnEventArrived then sends each arriving event, by class name, to those handlers, to
 * a shell notification, to a message box or to a toast. The read methods (GetControllerDetails,
 * GetAllDevices, GetAllACLEntries, GetSettings) pull instances from WMI and merge them into
 * DataStore through callbacks such as UpdateController and UpdateDevice. The write methods invoke
 * WMI methods or Put and report success as a bool. When isTestMode is set, the read methods build
 * synthetic controllers, devices and ACL entries instead of querying WMI.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Thunderbolt.Model
{
    using System.Linq;
    using System.Management;
    using System.Windows;
    using System.Diagnostics;
    using System.Threading;
    using Microsoft.Toolkit.Uwp.Notifications;
    using Thunderbolt.Resources;
    using System.Runtime.InteropServices;

    public class Wmi
    {
        #region members

        /// <summary>
        /// Parameterless callback, used for both the refresh event and the service-down event.
        /// </summary>
        public delegate void IncomingEventHandler();

        /// <summary>
        /// Callback that receives the cause read from an instability event's InstabilityCause
        /// property.
        /// </summary>
        public delegate void ServiceInstableHandler(WMIConsts.Events.InstabilityReasons e);

        /// <summary>
        /// The handlers are static and filled by StartWMIEventsWatchers only while still null. A
        /// second start therefore keeps the first set until StopWMIEventsWatchers clears them.
        /// </summary>
        private static IncomingEventHandler refreshLogicHandler = null;

        private static IncomingEventHandler goDownLogicHandler = null;

        private static ServiceInstableHandler serviceInstableHandler = null;

        /// <summary>
        /// When true, GetControllerDetails, GetAllACLEntries and GetAllDevices build or adjust
        /// synthetic data and never query WMI.
        /// </summary>
        public bool isTestMode = false;

        public static class KnownFolder
        {
            /// <summary>
            /// Known-folder id passed to SHGetKnownFolderIDList in NotifyShell to get the item id
            /// list of the folder it then refreshes.
            /// </summary>
            public static readonly Guid ComputerFolder = new Guid("0AC0837C-BBF8-452A-850D-79D08E667CA7");
        }

        /// <summary>
        /// Shell change event ids for SHChangeNotify. NotifyShell uses only SHCNE_ASSOCCHANGED and
        /// SHCNE_UPDATEDIR.
        /// </summary>
        [Flags]
        private enum HChangeNotifyEventID
        {
            SHCNE_ALLEVENTS = 0x7FFFFFFF,
            SHCNE_ASSOCCHANGED = 0x08000000,
            SHCNE_ATTRIBUTES = 0x00000800,
            SHCNE_CREATE = 0x00000002,
            SHCNE_DELETE = 0x00000004,
            SHCNE_DRIVEADD = 0x00000100,
            SHCNE_DRIVEADDGUI = 0x00010000,
            SHCNE_DRIVEREMOVED = 0x00000080,
            SHCNE_EXTENDED_EVENT = 0x04000000,
            SHCNE_FREESPACE = 0x00040000,
            SHCNE_MEDIAINSERTED = 0x00000020,
            SHCNE_MEDIAREMOVED = 0x00000040,
            SHCNE_MKDIR = 0x00000008,
            SHCNE_NETSHARE = 0x00000200,
            SHCNE_NETUNSHARE = 0x00000400,
            SHCNE_RENAMEFOLDER = 0x00020000,
            SHCNE_RENAMEITEM = 0x00000001,
            SHCNE_RMDIR = 0x00000010,
            SHCNE_SERVERDISCONNECT = 0x00004000,
            SHCNE_UPDATEDIR = 0x00001000,
            SHCNE_UPDATEIMAGE = 0x00008000
        }

        /// <summary>
        /// Tells SHChangeNotify how to read dwItem1 and dwItem2. NotifyShell passes SHCNF_IDLIST,
        /// so the items are item id lists or zero.
        /// </summary>
        [Flags]
        public enum HChangeNotifyFlags
        {
            SHCNF_DWORD = 0x0003,
            SHCNF_IDLIST = 0x0000,
            SHCNF_PATHA = 0x0001,
            SHCNF_PATHW = 0x0005,
            SHCNF_PRINTERA = 0x0002,
            SHCNF_PRINTERW = 0x0006,
            SHCNF_FLUSH = 0x1000,
            SHCNF_FLUSHNOWAIT = 0x2000
        }

        [DllImport("Shell32.dll")]
        private static extern void SHChangeNotify(HChangeNotifyEventID wEventId, HChangeNotifyFlags uFlags, IntPtr dwItem1, IntPtr dwItem2);

        /// <summary>
        /// Returns an allocated item id list in ppidl, with HRESULT 0 on success. The caller must
        /// release that list with ILFree.
        /// </summary>
        [DllImport("shell32.dll")]
        private static extern int SHGetKnownFolderIDList([MarshalAs(UnmanagedType.LPStruct)]
        Guid rfid, uint dwFlags, IntPtr hToken, out IntPtr ppidl);

        [DllImport("shell32.dll")]
        public static extern void ILFree([In] IntPtr pidl);

        /// <summary>
        /// In GetAllDevicesTest, makes the last generated chain position of every port a P2P
        /// device, subject to the P2P cap.
        /// </summary>
        public bool testModeP2pOnEveryPort = false;

        public bool testModeIsP2POnly = false;

        /// <summary>
        /// When set, UpdateTestDevice appends a long fixed suffix to test vendor and computer
        /// names.
        /// </summary>
        public bool testModeLongDeviceNames = false;

        /// <summary>
        /// GetAllDevices passes this, the next value and testModeMaxPortChainSize to
        /// GetAllDevicesTest as controller count, ports per controller and longest chain.
        /// </summary>
        public int testModeControllerCount = 1;

        public int testModePortsPerController = 2;

        public int testModeMaxPortChainSize = 2;

        /// <summary>
        /// Cap on generated EP devices; a negative value disables the cap. If both this and
        /// testModeMaxP2pCount are zero or less, GetAllDevicesTest creates nothing.
        /// </summary>
        public int testModeMaxDeviceCount = 6;

        public int testModeMaxP2pCount = 6;

        /// <summary>
        /// Set by the Test* edit methods. The next test-mode GetAllDevices clears it and returns
        /// true without regenerating, so manual edits stay in the store.
        /// </summary>
        public bool TestChanged = false;

        /// <summary>
        /// Only the first QueryString.Length slots are filled. The remaining slots stay null and
        /// are skipped when starting and stopping.
        /// </summary>
        private ManagementEventWatcher[] watcher = new ManagementEventWatcher[WMIConsts.Events.MAX_EVENT_WATCHERS];

        private static readonly object instanceLock = new object();

        private static Wmi WmiInstance;

        #endregion

        #region constructors

        private Wmi()
        {
        }
        #endregion

        #region properties

        public static Wmi Instance
        {
            get
            {
                lock (instanceLock)
                {
                    // Creates the single instance on first access under the lock, so concurrent
                    // first callers still share one object.
                    return WmiInstance ?? (WmiInstance = new Wmi());
                }
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Start watchers.
        /// </summary>
        /// <returns>True if start is succesful, false otherwise.</returns>
        public bool StartWMIEventsWatchers(IncomingEventHandler refreshHandler, IncomingEventHandler driversDownHandler, ServiceInstableHandler instabilityHandler)
        {
            // A handler is stored only if none is registered yet. A null argument leaves the
            // current handler in place.
            if (Wmi.refreshLogicHandler == null && refreshHandler != null)
            {
                Wmi.refreshLogicHandler = refreshHandler;
            }

            if (Wmi.goDownLogicHandler == null && driversDownHandler != null)
            {
                Wmi.goDownLogicHandler = driversDownHandler;
            }

            if (Wmi.serviceInstableHandler == null && instabilityHandler != null)
            {
                Wmi.serviceInstableHandler = instabilityHandler;
            }

            String scope = WMIConsts.TBTPath;

            // Initialize watcher objects array.
            int i = 0;
            // Each call builds new watchers for every query in the TBT scope, overwriting the
            // slots, and all of them report to OnEventArrived.
            for (; i < WMIConsts.Events.QueryString.Length; i++)
            {
                watcher[i] = new ManagementEventWatcher(scope, WMIConsts.Events.QueryString[i]);
                watcher[i].EventArrived += new EventArrivedEventHandler(OnEventArrived);
            }

            // Try to start watcher objects.
            try
            {
                // Watchers start in array order. The first ManagementException ends the loop and
                // the method returns false, while watchers already started keep running.
                foreach (ManagementEventWatcher manEventWatch in watcher)
                {
                    if (manEventWatch != null)
                    {
                        // Starts listening for for events.
                        manEventWatch.Start();
                    }
                }
                return true;
            }
            catch (ManagementException err)
            {
                Console.WriteLine("An error occurred: " + err.Message);
                return false;
            }
        }

        /// <summary>
        /// Stop all watchers.
        /// </summary>
        public void StopWMIEventsWatchers()
        {
            // Clearing the handlers before stopping means an event that arrives meanwhile finds
            // null handlers, and each branch of OnEventArrived then does nothing.
            Wmi.refreshLogicHandler = null;
            Wmi.goDownLogicHandler = null;
            Wmi.serviceInstableHandler = null;

            foreach (ManagementEventWatcher manEventWatch in watcher)
            {
                if (manEventWatch != null)
                {
                    manEventWatch.Stop();
                }
            }

            // Resetting the slots to null makes the next StartWMIEventsWatchers create fresh
            // watchers instead of reusing stopped ones.
            int i = 0;
            for (; i < WMIConsts.Events.QueryString.Length; i++)
            {
                watcher[i] = null;
            }

        }

        /// <summary>
        /// It is called when getting an event from service to initiate a refresh.
        /// </summary>
        public void OnRefresh()
        {
            // Refresh will initialize refresh dialog
            if (refreshLogicHandler != null)
            {
                refreshLogicHandler();
            }
        }

        public void NotifyShell()
        {
            // Broadcasts an association change first, then asks the shell to refresh one folder's
            // view.
            SHChangeNotify(HChangeNotifyEventID.SHCNE_ASSOCCHANGED, HChangeNotifyFlags.SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
            IntPtr pThisPC;
            // pThisPC is valid only when hresult is 0. It is freed right after use. On failure the
            // HRESULT is only logged and no folder refresh is sent.
            int hresult = SHGetKnownFolderIDList(KnownFolder.ComputerFolder, 0, IntPtr.Zero, out pThisPC);
            if (hresult == 0)
            {
                EtwLogger.Log.DebugTrace("Going to notify computer folder");
                SHChangeNotify(HChangeNotifyEventID.SHCNE_UPDATEDIR, HChangeNotifyFlags.SHCNF_IDLIST, pThisPC, IntPtr.Zero);
                ILFree(pThisPC);
            }
            else
            {
                EtwLogger.Log.DebugTrace("SHGetKnownFolderIDList returned " + hresult);
            }
        }

        /// <summary>
        /// Callback function, invoked on event of specified kind.
        /// </summary>
        /// <param name="sender">Sender manEventWatch.</param>
        /// <param name="e">The arguments.</param>
        private void OnEventArrived(object sender, EventArrivedEventArgs e)
        {
            try
            {
                // Get class's name property.
                string eventClassName = e.NewEvent.ClassPath.ClassName;
                // The class name is logged before dispatch, so unhandled event classes still show
                // up in the trace.
                EtwLogger.Log.WmiEvent(eventClassName);

                // Act respectively with event.
                if (eventClassName.CompareTo(WMIConsts.Events.RefreshEvent) == 0) // add remove device? 'refresh'.
                {
                    OnRefresh();
                }
                else if (eventClassName.CompareTo(WMIConsts.Events.ServiceDownEvent) == 0)
                {
                    // Set visibility of logic link on GUI.
                    if (goDownLogicHandler != null)
                    {
                        goDownLogicHandler();
                    }
                }
                else if (eventClassName.CompareTo(WMIConsts.Events.InstabilityEvent) == 0)
                {
                    // With no instability handler registered, the event is dropped before its
                    // property is read.
                    if (serviceInstableHandler == null)
                    {
                        return;
                    }

                    // Unboxing to uint needs the property to hold a uint. A missing property or
                    // another type throws, and the exception is logged by the catch below.
                    uint instabilityCause = (uint)e.NewEvent.Properties["InstabilityCause"].Value;

                    serviceInstableHandler((WMIConsts.Events.InstabilityReasons)instabilityCause);
                }
                else if (eventClassName.CompareTo(WMIConsts.Events.NotifyShellEvent) == 0)
                {
                    NotifyShell();
                }
                else if (eventClassName.CompareTo(WMIConsts.Events.TbtNotSupportedProtocol) == 0)
                {
                    // The message box is modal, so this callback waits until the user closes it.
                    // The return then skips the over-quota check.
                    MessageBox.Show(StringTable.ERROR_NOT_SUPPORTED_NETWORK_PROTOCOL, StringTable.NETWORKING_NOTIFICATION_TITLE,
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // This check sits outside the else-if chain, so it runs for every event class that
                // did not return earlier.
                if (eventClassName == WMIConsts.Events.TbtPreBootAclOverQuota)
                {
                    ToastManager.Send(StringTable.PRE_BOOT_DEVICES_EXCEEDS_CAPACITY);
                }
            }
            catch (Exception ex)
            {
                // Any exception in dispatch is logged and swallowed, so it never reaches the
                // watcher.
                EtwLogger.Log.ErrorTrace(ex);
            }
        }

        public bool UpdateConnectionMode(Device device)
        {
            // Sends the device's current Decision as the user decision.
            return UpdateConnectionMode(device, device.Decision);
        }

        public bool UpdateConnectionMode(Device device, ThunderBoltConnectionMode decision)
        {
            // The call is logged before anything is tried, even if it later fails.
            EtwLogger.Log.WmiProcedure(device.DisplayName, WMIConsts.Device.Funcs.UserDecision, decision.ToString(), "");

            try
            {
                // A device not found at once is looked up again, with 500 ms pauses. The loop
                // allows five sleeps and six lookups in all, so a missing device blocks the caller
                // for about 2.5 seconds before failing.
                ManagementObject queryObj = GetDeviceObject(device.UUID);

                // Wait for the ManagementObject to be ready if it was found
                for (int i = 0; i < 5 && queryObj == null; queryObj = GetDeviceObject(device.UUID), ++i)
                {
                    System.Threading.Thread.Sleep(500);
                }

                if (queryObj != null)
                {
                    ManagementBaseObject inParams = queryObj.GetMethodParameters(WMIConsts.Device.Funcs.UserDecision);
                    if (inParams == null)
                    {
                        return false;
                    }
                    // The decision is sent as its enum number in ThunderBoltConnectionMode order,
                    // for example AlwaysConnect as 3.
                    inParams[WMIConsts.Device.Funcs.UserDecisionFields.UserDecision] = (uint)decision;
                    // A null result from InvokeMethod counts as failure, as does any exception,
                    // which the bare catch turns into false.
                    if (queryObj.InvokeMethod(WMIConsts.Device.Funcs.UserDecision, inParams, null) == null)
                    {
                        return false;
                    }
                }
                else
                {
                    EtwLogger.Log.WarningTrace("Setting user decision failed to get the device");
                    return false;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        private ManagementObject GetDeviceObject(string uuid)
        {
            // Looks up the instance whose key is uuid in the device class. UpdateConnectionMode
            // and UpdateUserNotified treat a null return as "not found".
            return WMIUtils.GetObject(new ManagementScope(WMIConsts.TBTPath), WMIConsts.TBTPath, WMIConsts.Device.Path, uuid);
        }

        /// <summary>
        /// Update User Notified bitmap in storage.
        /// </summary>
        /// <param name="device">The device to update.</param>
        /// <returns></returns>
        public bool UpdateUserNotified(Device device)
        {
            EtwLogger.Log.WmiProcedure(device.DisplayName, WMIConsts.Device.Funcs.SetUserNotified, device.UserNotified.ToString(), "");

            try
            {
                ManagementObject queryObj = GetDeviceObject(device.UUID);
                if (queryObj != null)
                {
                    ManagementBaseObject inParams = queryObj.GetMethodParameters(WMIConsts.Device.Funcs.SetUserNotified);

                    // The flag byte is widened to uint, for example Notified becomes 1.
                    inParams[WMIConsts.Device.Funcs.SetUserNotifiedFields.UserNotifiedBitmap] = (uint)(byte)device.UserNotified;

                    if (queryObj.InvokeMethod(WMIConsts.Device.Funcs.SetUserNotified, inParams, null) == null)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Update the port's User Notified bitmap in storage (TbtPort.SetUserNotified).
        /// </summary>
        public bool UpdateUserNotified(Port port)
        {
            EtwLogger.Log.WmiProcedure(port.InstanceName, WMIConsts.Port.SetUserNotified, port.UserNotified.ToString(), "");

            try
            {
                // Builds the WQL condition InstanceName='...' with backslashes doubled, as WQL
                // string literals need. For example, A\B is sent as A\\B.
                using (var searcher = WMIUtils.GetEnumeration(WMIConsts.Port.Path,
                                      string.Format("{0}='{1}'", WMIConsts.Port.InstanceName, port.InstanceName.Replace(@"\", @"\\"))))
                {
                    // Every matching port receives the call, and the first null result returns
                    // false. When no port matches, nothing is invoked and the method still returns
                    // true.
                    foreach (ManagementObject queryObj in searcher.Get())
                    {
                        ManagementBaseObject inParams = queryObj.GetMethodParameters(WMIConsts.Port.SetUserNotified);
                        inParams[WMIConsts.Port.UserNotifiedBitmap] = (uint)(byte)port.UserNotified;
                        if (queryObj.InvokeMethod(WMIConsts.Port.SetUserNotified, inParams, null) == null)
                        {
                            return false;
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get the controllers details from WMI.
        /// Merge controllers delevlopment pattern: object presence in collection indicate validity, to clear mark to its invalidity, or to remove if available.
        /// </summary>
        public ObservableCollection<Controller> GetTestControllerDetails(DataStore dataStore)
        {
            // Get collection of TBT Controllers.
            ObservableCollection<Controller> controllers = dataStore.Controllers;

            int i = 1; // start from logic number 1
            // Creates no controller. It only marks the controllers already in the store as
            // ID-based.
            foreach (Controller controller in controllers)
            {
                // Mark controller.
                controller.SecurityLevel = ThunderBoltSecurityLevel.IDBased;
                i++;
            }

            return controllers;
        }

        /// <summary>
        /// Get a single WMI object, searching the specific class with the condition and/or predicate provided.
        /// </summary>
        /// <param name="wmiClass">Name of the class to search in</param>
        /// <param name="condition">Narrow search to objects of that condition only. Optional.</param>
        /// <param name="predicate">Narrow search to objects matching predicate only. Optional.</param>
        /// <returns>A single WMI query result object</returns>
        public ManagementObject GetWmiObject(string wmiClass, string condition = null, Func<ManagementObject, bool> predicate = null)
        {
            SelectQuery query;
            // A null condition queries every instance of the class.
            if (condition != null)
            {
                query = new SelectQuery(wmiClass, condition);
            }
            else
            {
                query = new SelectQuery(wmiClass);
            }

            using (var search = new ManagementObjectSearcher(query))
            using (var objects = search.Get())
            {
                // Throws only when the query returns no objects at all.
                if (!objects.Cast<ManagementObject>().Any())
                {
                    throw new Exception("Queried object was not found.");
                }

                if (predicate != null)
                {
                    // When objects exist but none match the predicate, the result is null rather
                    // than an exception.
                    return objects.Cast<ManagementObject>().Where(predicate).FirstOrDefault();
                }

                return objects.Cast<ManagementObject>().FirstOrDefault();
            }
        }

        public string GetNetworkingDriverVersion()
        {
            try
            {
                // Picks the system driver whose DisplayName matches the LIKE pattern and whose
                // Name equals the identifier. If none matches, driver is null, the indexer below
                // throws, and the catch returns UNKNOWN.
                var driver = GetWmiObject(WMIConsts.WmiClasses.SystemDrivers,
                    $"DisplayName like '{WMIConsts.NetworkingDriverName}'",
                    product => product["Name"].ToString() == WMIConsts.NetworkingDriverUniqueIdentifier);

                // system32 in the driver path is replaced with Sysnative, so a 32-bit process
                // reads the real 64-bit file instead of being redirected. The replacement is
                // case-sensitive, so only the lowercase form changes.
                var version = FileVersionInfo.GetVersionInfo(driver["PathName"].ToString().Replace("system32", "Sysnative")).ProductVersion;
                if (string.IsNullOrEmpty(version))
                {
                    throw new Exception("WMI query returned an empty version string.");
                }

                return version;
            }
            catch(Exception ex)
            {
                EtwLogger.Log.ErrorTrace(ex);
                return StringTable.UNKNOWN;
            }
        }

        /// <summary>
        /// Get the controllers details from WMI.
        /// Merge controllers delevlopment pattern: object presence in collection indicate validity, to clear mark to its invalidity, or to remove if available.
        /// </summary>
        public ObservableCollection<Controller> GetControllerDetails()
        {
            // Test mode returns the store's controllers, only re-marked, without touching WMI.
            if (isTestMode)
            {
                return GetTestControllerDetails(DataStore.Me);
            }

            try
            {
                ManagementObjectCollection controllerEntries = WMIUtils.GetClassInstances(WMIConsts.ControllerDetails.Path);

                // Update controllers.
                int i = 0;

                // Create all controllers that do not exist.
                foreach (ManagementObject inst in controllerEntries)
                {
                    string controllerId = (string)inst[WMIConsts.ControllerDetails.Fields.ControllerId];
                    // Instances without a controller id are skipped and do not use up a display
                    // number.
                    if (string.IsNullOrEmpty(controllerId)) // A valid controller must have controllerId
                    {
                        EtwLogger.Log.WarningTrace("Service return controller without controllerId");
                        continue;
                    }

                    // Display ids count only valid controllers, in enumeration order. For example,
                    // entries [A, no id, B] give A=0 and B=1. UpdateController fills the fields of
                    // a new or existing controller.
                    DataStore.Me.UpdateOrCreateController(controllerId, UpdateController, i++, inst);
                }

                // Returns the store's own collection, not a copy. Null below means the query
                // failed, which is different from an empty collection.
                return DataStore.Me.Controllers;
            }
            catch (Exception ex)
            {
                EtwLogger.Log.ErrorTrace(ex);
                return null; // failure.
            }
        }

        /// <summary>
        /// Item1 is the driver version and Item2 the service version. With several instances the
        /// last one wins. Null or empty values, no instances, or an exception all yield UNKNOWN.
        /// </summary>
        public Tuple<string, string> GetSwDetails()
        {
            try
            {
                ManagementObjectCollection swDetails = WMIUtils.GetClassInstances(WMIConsts.SwDetails.Path);
                string driverVersion = StringTable.UNKNOWN;
                string serviceVersion = StringTable.UNKNOWN;

                foreach (ManagementObject inst in swDetails)
                {
                    driverVersion = (string)inst[WMIConsts.SwDetails.Fields.DriverVersion];
                    serviceVersion = (string)inst[WMIConsts.SwDetails.Fields.ServiceVersion];
                }

                if (string.IsNullOrEmpty(driverVersion))
                {
                    driverVersion = StringTable.UNKNOWN;
                }

                if (string.IsNullOrEmpty(serviceVersion))
                {
                    serviceVersion = StringTable.UNKNOWN;
                }

                return new Tuple<string, string>(driverVersion, serviceVersion);
            }
            catch (Exception ex)
            {
                EtwLogger.Log.WarningTrace("WMI call for SW details threw an exception: " + ex.Data);
                return new Tuple<string, string>(StringTable.UNKNOWN, StringTable.UNKNOWN);
            }
        }

        /// <summary>
        /// Returns the four characters after the first "DEV_" in parentheses, for example
        /// "PCI\VEN_1234&amp;DEV_ABCD&amp;X" gives "(ABCD)". Without "DEV_" it returns an empty
        /// string. With fewer than four characters after "DEV_", Substring throws.
        /// </summary>
        public static string RetrieveDeviceId(string controllerInstanceName)
        {
            string ret = string.Empty;

            int index = controllerInstanceName.IndexOf("DEV_");
            if (index >= 0)
            {
                ret = "(" + controllerInstanceName.Substring(index + 4, 4) + ")";
            }

            return ret;
        }

        /// <summary>
        /// Callback for DataStore.UpdateOrCreateController. Each cast needs the WMI property to
        /// hold exactly that type, otherwise it throws and GetControllerDetails returns null.
        /// </summary>
        private static void UpdateController(Controller controller, int displayID, ManagementObject inst)
        {
            controller.DisplayID = displayID;
            controller.PoweredOn = (bool)inst[WMIConsts.ControllerDetails.Fields.IsPoweredOn];
            controller.NumOfPorts = (uint)inst[WMIConsts.ControllerDetails.Fields.NumOfPorts];
            controller.SecurityLevel = (ThunderBoltSecurityLevel)(uint)inst[WMIConsts.ControllerDetails.Fields.SecurityLevel];
            controller.SafeMode = (bool)inst[WMIConsts.ControllerDetails.Fields.IsInSafeMode];
            controller.NvmVersion = (string)inst[WMIConsts.ControllerDetails.Fields.NvmVersion];
            controller.Generation = (uint)inst[WMIConsts.ControllerDetails.Fields.Generation];
            controller.TbtGeneration = ((uint)inst[WMIConsts.ControllerDetails.Fields.Generation]).ToString();
            // Appends the device id to the generation number. For example, Generation 3 with
            // "...DEV_ABCD..." gives "3 (ABCD)", and with no "DEV_" it gives "3 " with a trailing
            // space.
            controller.TbtGeneration = String.Format("{0} {1}", controller.TbtGeneration, RetrieveDeviceId((string)inst[WMIConsts.ControllerDetails.Fields.InstanceName]));
            controller.SupportsExGpu = (bool)inst[WMIConsts.ControllerDetails.Fields.SupportsExternalGpu];

            // Ports are updated only after all controller fields are set, and the result is then
            // logged.
            controller.UpdatePorts();
            EtwLogger.Log.WmiInfo(controller.ToString());
        }

        /// <summary>
        /// Delete an ACLEntry from TBT Security Policy DB.
        /// </summary>
        /// <param name="uuid">The UUID of the entry to delete.</param>
        /// <returns>True if deleted ok, False otherwsise.</returns>
        public bool DeleteACLEntry(string uuid)
        {
            // Returns false both when no ACL entry has this UUID and when the lookup or delete
            // throws.
            EtwLogger.Log.WmiProcedure(WMIConsts.ACLEntry.Path, "Delete", uuid, "");

            try
            {
                // Extract and convert data.
                ManagementObject queryObj = WMIUtils.GetObject(new ManagementScope(WMIConsts.TBTPath), WMIConsts.TBTPath, WMIConsts.ACLEntry.Path, uuid);

                // Validity check.
                if (queryObj == null)
                {
                    // Object does not exist for deletion.
                    return false;
                }

                // Delete entry from ACL.
                queryObj.Delete();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Get the networking not supported protocol per controller array from WMI.
        /// 
        /// Merge controllers delevlopment pattern: object presence in collection indicate validity, to clear mark to its invalidity, or to remove if available.
        /// 
        /// </summary>
        /// <returns>True if update is successful, false otherwise.</returns>
        public List<NotSupportedNetworkProtocol> GetNotSupportedNetworkProtocol()
        {
            // Builds one entry per WMI instance. There is no catch here, so query or cast failures
            // reach the caller.
            return WMIUtils.GetClassInstances(WMIConsts.NotSupportedNetworkProtocol_wmi.Path).Cast<ManagementObject>().Select(inst => new NotSupportedNetworkProtocol()
            {
                ControllerId = (string)inst[WMIConsts.NotSupportedNetworkProtocol_wmi.Fields.ContollderId],
                portMap = (uint)inst[WMIConsts.NotSupportedNetworkProtocol_wmi.Fields.PortsBitmap],
            }).ToList();
        }

        /// <summary>
        /// Get the networking settings from the service.
        /// </summary>
        /// <returns>True if successful, false otherwise.</returns>
        public List<Settings> GetSettings()
        {
            // Returns null when no instance was read, including after a logged exception, so
            // callers must handle null rather than an empty list.
            var settingsList = new List<Settings>();

            try
            {
                ManagementObjectCollection instanceObjects = WMIUtils.GetClassInstances(WMIConsts.NetworkingSettings.Path);

                foreach (ManagementObject inst in instanceObjects)
                {
                    var settings = new Settings
                    {
                        P2PAutoApprove = (bool)inst[WMIConsts.NetworkingSettings.Fields.AutoApprove],
                        P2PAddsIcon = (bool)inst[WMIConsts.NetworkingSettings.Fields.CreateDesktopIcon]
                    };

                    settingsList.Add(settings);
                }
            }
            catch (Exception ex)
            {
                EtwLogger.Log.ErrorTrace(ex);
            }

            if (settingsList.Count < 1)
            {
                return null;
            }

            return settingsList;
        }

        public bool SetSettings(Settings settings)
        {
            try
            {
                ManagementObjectCollection instanceObjects = WMIUtils.GetClassInstances(WMIConsts.NetworkingSettings.Path);

                EtwLogger.Log.WmiProcedure(WMIConsts.NetworkingSettings.Path, "Put", settings.ToString(), "");

                // Only the first instance is written because of the break. With no instances
                // nothing is written and the method still returns true.
                foreach (ManagementObject inst in instanceObjects)
                {
                    inst[WMIConsts.NetworkingSettings.Fields.AutoApprove] = settings.P2PAutoApprove;
                    inst[WMIConsts.NetworkingSettings.Fields.CreateDesktopIcon] = settings.P2PAddsIcon;
                    inst.Put();
                    break;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public void UpdateACLEntry(ACLEntry aclEntry, ManagementObject queryObj)
        {
            aclEntry.UUID = (string)queryObj[WMIConsts.ACLEntry.Fields.UUID];
            aclEntry.ComputerName = (string)queryObj[WMIConsts.ACLEntry.Fields.ComputerName];
            aclEntry.VendorName = (string)queryObj[WMIConsts.ACLEntry.Fields.Vendor];
            aclEntry.ModelName = (string)queryObj[WMIConsts.ACLEntry.Fields.Model];
            // The entry type is derived from the model name: a null or empty model means a
            // computer (P2P), any other value a device (EP).
            aclEntry.DeviceType = (String.IsNullOrEmpty(aclEntry.ModelName)) ? DeviceType.P2P : DeviceType.EP;
            EtwLogger.Log.WmiInfo(aclEntry.ToString());
        }

        public void UpdateTestACLEntry(ACLEntry aclEntry, Device device)
        {
            aclEntry.ModelName = device.ModelName;
            aclEntry.UUID = device.UUID;
            aclEntry.VendorName = device.VendorName;
            aclEntry.ComputerName = device.ComputerName;
            aclEntry.DeviceType = device.Type;
        }

        public void GetTestACLEntries()
        {
            // Rebuilds the ACL with one entry for each device currently in the store, copied field
            // by field.
            DataStore dataStore = DataStore.Me;
            // Clear the AcL
            dataStore.ClearAcl();
            List<Device> allDevices = dataStore.GetAllDevices();
            foreach (Device device in allDevices)
            {
               ACLEntry newEntry = new ACLEntry();
               UpdateTestACLEntry(newEntry, device);
               dataStore.AddAcl(newEntry);
            }
        }

        /// <summary>
        /// Get acl entries from storage.
        /// </summary>
        /// <param name="dataStore">The DataStore instance to update data in</param>
        /// <returns>True if update is successful, false otherwise.</returns>
        public bool GetAllACLEntries(DataStore dataStore)
        {
            if (isTestMode)
            {
                GetTestACLEntries();
                return true;
            }

            try
            {
                // Get list of possible ACL entries.
                int enumerationCount;
                string enumerationError;
                // The ACL is cleared before the null check, so a failed enumeration leaves it
                // empty and returns false.
                ManagementObjectCollection querySet = WMIUtils.GetEnumeration(WMIConsts.ACLEntry.Path, out enumerationCount, null, null, 5, out enumerationError);
                // Clear the AcL
                dataStore.ClearAcl();

                EtwLogger.Log.DebugTrace("Entries in ACL: "+enumerationCount);

                // Check if fail and return error status.
                if (querySet == null)
                {
                    return false;
                }

                // Add entries to the AcL
                foreach (ManagementObject queryObj in querySet)
                {
                    ACLEntry newEntry = new ACLEntry();
                    UpdateACLEntry(newEntry, queryObj);
                    dataStore.AddAcl(newEntry);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills a test device with fixed values and names built from the controller's index in the
        /// store, the port index and the chain position. For example, an EP at controller 0, port
        /// 1, position 2 gets "Vendor-0-1-2" and "UUID-Device-0-1-2". device.Port must already be
        /// set.
        /// </summary>
        private void UpdateTestDevice(Device device, object arg)
        {
            uint chainPosition = device.PositionInChain;
            uint portIndex = device.Port.Index;
            int controllerIndex = DataStore.Me.Controllers.IndexOf(device.Port.Controller);

            device.UpdatedFromService = true;
            device.DevicePowerType = ThunderBoltDevicePowerMode.Self;
            device.ConnectionMode = ThunderBoltConnectionMode.DontConnect;
            device.Tunneled = false;
            device.Errors = EpError.None;
            device.ModelName = $"Device-{controllerIndex}-{portIndex}-{chainPosition}";
            device.Warnings = EpWarning.None;

            if (device.IsEp)
            {
                device.ComputerName = null;
                device.VendorName = $"Vendor-{controllerIndex}-{portIndex}-{chainPosition}";
                device.ModelName = $"Device-{controllerIndex}-{portIndex}-{chainPosition}";
                device.UUID = $"UUID-Device-{controllerIndex}-{portIndex}-{chainPosition}";
                if (testModeLongDeviceNames)
                {
                    device.VendorName = device.VendorName + "--1234567890 1234567890 1234567890 1234567890 1234567890";
                }
            }
            else
            {
                device.ComputerName = $"Computer-{controllerIndex}-{portIndex}-{chainPosition}";
                device.VendorName = null;
                device.ModelName = null;
                device.UUID = $"UUID-Computer-{controllerIndex}-{portIndex}-{chainPosition}";
                if (testModeLongDeviceNames)
                {
                    device.ComputerName = device.ComputerName + "--1234567890 1234567890 1234567890 1234567890 1234567890";
                }
            }
        }

        public void TestAddP2pDevice()
        {
            // Adds an empty port to the last controller through TestAddPort, then marks the test
            // data as changed.
            TestAddPort(DeviceType.P2P);
            TestChanged = true;
        }

        public void TestRemoveP2pDevice()
        {
            TestChanged = true;
        }

        public void TestAddDevice()
        {
            TestChanged = true;
        }

        private Device FindLastEpDevice()
        {
            // Returns the last EP in GetAllDevices order, or null when the store holds no EP
            // device.
            List<Device> devices = DataStore.Me.GetAllDevices();
            // Search from top bottom, end -> start
            devices.Reverse();
            foreach (var device in devices)
            {
                if (device.Type == DeviceType.EP)
                {
                    return device;
                }
            }

            return null;

        }

        public void TestRemoveDevice()
        {
            TestChanged = true;
            Device epDevice = FindLastEpDevice();
            if (epDevice == null)
            {
                return;
            }

            // Removing the device from the store raises CollectionChanged, and each Port then
            // drops the device from its own Devices list.
            epDevice.Port.RemoveDevice(epDevice);
        }

        public void TestAddPort(DeviceType deviceType)
        {
            TestChanged = true;
            ObservableCollection<Controller> controllers = DataStore.Me.Controllers;
            if (controllers.Count == 0)
            {
                return;
            }

            // Add a port to the last controller
            Controller lastController = controllers.Last();
            // The new port index equals the current port count. For example, with ports 0 and 1
            // present, port 2 is created. Display port numbers are then recomputed across the
            // store.
            int index = lastController.Ports.Count;
            lastController.FindOrCreatePort((uint)index);
            DataStore.Me.UpdateDisplayPortNumbers();
        }

        public void TestRemovePort()
        {
            TestChanged = true;

            ObservableCollection<Controller> controllers = DataStore.Me.Controllers;
            if (controllers.Count == 0)
            {
                return;
            }

            // Remove a port from the last controller
            Controller lastController = controllers.Last();
            ObservableCollection<Port> lastControllerPorts = lastController.Ports;
            if (lastControllerPorts.Count == 0)
            {
                return;
            }

            // Only the last port of the last controller is removed, and nothing happens when
            // either list is empty.
            Port lastPort = lastControllerPorts.Last();
            lastController.RemovePort(lastPort);
        }

        /// <summary>
        /// Get the devices for all controllers from WMI.
        /// </summary>
        public void GetAllDevicesTest(int controllerCount, int portCount, int maxChainCount)
        {
            DataStore dataStore = DataStore.Me;
            // chainPosition cycles through all ports of all controllers and is not reset per
            // controller. With maxChainCount 2 and two ports, port 0 gets two devices and port 1
            // gets one, and the next port starts again at two.
            int chainPosition = maxChainCount;
            int p2pCount = 0;
            int epCount = 0;

            if ((testModeMaxP2pCount <= 0) && (testModeMaxDeviceCount <= 0))
            {
                return;
            }

            for (int i=0; i < controllerCount; i++)
            {
                string controllerId = String.Format($"Thunderbolt(TM)-{i}");
                // Test controllers get display ids starting at 1 and DPOnly security.
                Controller controller = dataStore.UpdateOrCreateController(controllerId, null, i+1, null);
                controller.SecurityLevel = ThunderBoltSecurityLevel.DPOnly;

                for (uint j = 0;  j < portCount; j++)
                {
                    controller.FindOrCreatePort(j);
                    for (int k=0; k < chainPosition; k++) // From end positions to B0, but at a maximum of the defined MAX
                    {
                        DeviceType type = DeviceType.EP;
                        // Fixed P2P devices sit at the last chain slot of controller 1 port 1,
                        // controller 3 port 0 and controller 4 port 0, but only when those
                        // controllers are generated.
                        if ((i == 1) && (j == 1) && (k == chainPosition - 1))
                        {
                            type = DeviceType.P2P;
                        }

                        if ((i == 3) && (j == 0) && (k == chainPosition - 1))
                        {
                            type = DeviceType.P2P;
                        }

                        if ((i == 4) && (j == 0) && (k == chainPosition - 1))
                        {
                            type = DeviceType.P2P;
                        }

                        if (testModeP2pOnEveryPort && (k == chainPosition - 1))
                        {
                            type = DeviceType.P2P;
                        }

                        // A P2P over its cap is turned into an EP, and an EP over its cap into a
                        // P2P. For example, with both caps at 6, the 7th EP becomes a P2P while
                        // fewer than 6 P2P exist.
                        if (type == DeviceType.P2P && testModeMaxP2pCount >= 0 && p2pCount >= testModeMaxP2pCount)
                        {
                            type = DeviceType.EP;
                        }

                        if (type == DeviceType.EP && testModeMaxDeviceCount >= 0 && epCount >= testModeMaxDeviceCount)
                        {
                            type = DeviceType.P2P;
                        }

                        // If the chosen type is still over its cap, both caps are full. The return
                        // then ends generation for all remaining ports and controllers, not just
                        // this chain.
                        if ((type == DeviceType.EP && testModeMaxDeviceCount >= 0 && epCount >= testModeMaxDeviceCount) ||
                            (type == DeviceType.P2P && testModeMaxP2pCount >= 0 && p2pCount >= testModeMaxP2pCount))
                        {
                            return; // Skip creation of any device if we are over the max on both types
                        }

                        uint position = (uint)k;
                        // The callback sets ControllerId and PositionInChain before
                        // UpdateTestDevice, so the generated names use this position.
                        dataStore.UpdateOrCreateDevice(null, type, controllerId, j, position,
                                                       $"UUID-{(type == DeviceType.EP ? "Device" : "Computer")}-{i}-{j}-{position}",
                                                       (device, arg) =>
                                                       {
                                                           device.ControllerId = controllerId;
                                                           device.PositionInChain = position;
                                                           UpdateTestDevice(device, arg);
                                                       });

                        if (type == DeviceType.P2P)
                        {
                            p2pCount++;
                            // Stopping the chain after a P2P device keeps each P2P last in its
                            // port's chain.
                            break; // only 1 P2P device is allowed per port
                        }
                        if (type == DeviceType.EP)
                        {
                            epCount++;
                        }
                    }

                    chainPosition--;
                    if (chainPosition == 0)
                    {
                        // After a port with one device, the next port again gets the full chain
                        // length.
                        chainPosition = maxChainCount; // go back to B0
                    }
                }
            }                        
        }

        /// <summary>
        /// Callback for DataStore.UpdateOrCreateDevice that copies every field from the WMI
        /// instance. Any failed cast throws out to GetAllDevices, which then returns false.
        /// </summary>
        private void UpdateDevice(Device device, ManagementObject queryObj)
        {
            device.UpdatedFromService = true;
            device.DevicePowerType = (ThunderBoltDevicePowerMode)queryObj[WMIConsts.Device.Fields.DevicePower];
            device.Type = (DeviceType)(uint)queryObj[WMIConsts.Device.Fields.DeviceType];
            device.ConnectionMode = (ThunderBoltConnectionMode)(uint)queryObj[WMIConsts.Device.Fields.DeviceState];

            // Force update of controller
            if (device.ConnectionMode == ThunderBoltConnectionMode.None)
                device.ConnectionMode = ThunderBoltConnectionMode.DontConnect;

            device.Tunneled = (bool)queryObj[WMIConsts.Device.Fields.IsTunneled];
            device.Errors = (EpError)queryObj[WMIConsts.Device.Fields.Errors];
            device.ModelName = (string)queryObj[WMIConsts.Device.Fields.Model];
            device.ComputerName = (string)queryObj[WMIConsts.Device.Fields.ComputerName];
            device.UUID = (string)queryObj[WMIConsts.Device.Fields.UUID];
            Byte userNotifiedByte = (Byte)queryObj[WMIConsts.Device.Fields.UserNotified];
            device.UserNotified = (UserNotified)userNotifiedByte;
            device.VendorName = (string)queryObj[WMIConsts.Device.Fields.Vendor];
            device.Warnings = (EpWarning)queryObj[WMIConsts.Device.Fields.Warnings];
            device.ControllerId = (string)queryObj[WMIConsts.Device.Fields.ControllerId];
            // The service counts chain positions from 1, the model from 0.
            device.PositionInChain = (uint)queryObj[WMIConsts.Device.Fields.PositionInChain] - 1;
            device.ExternalGpu = (bool)queryObj[WMIConsts.Device.Fields.IsExternalGpu];

            // The GPU warning is added locally when the device reports an external GPU that its
            // controller does not support. device.Port must already be set.
            if (device.ExternalGpu && !device.Port.Controller.SupportsExGpu)
            {
                device.Warnings |= EpWarning.GpuNotSupported;
            }

            device.BootApproved = (bool)queryObj[WMIConsts.Device.Fields.BootApproved];
            EtwLogger.Log.WmiInfo(device.ToString());
        }

        public static bool Is64BitSystem()
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor"))
            using (ManagementObjectCollection moc = searcher.Get())
            {
                // Uses the first processor's AddressWidth: 64 gives true, and any other value or
                // non-ushort type gives false. First throws if the query returns no processor.
                return moc.Cast<ManagementObject>().First().GetPropertyValue("AddressWidth") as ushort? == 64;
            }
        }

        /// <summary>
        /// Get the devices for all controllers from WMI.
        /// Merge controllers delevlopment pattern: object presence in collection indicate validity, to clear mark to its invalidity, or to remove if available.
        /// Merge ports delevlopment pattern: object presence in collection indicate validity, to clear mark to its invalidity, or to remove if available.
        /// </summary>
        /// <returns>True if update is successful, false otherwise.</returns>
        public bool GetAllDevices(DataStore dataStore)
        {
            if (isTestMode == true)
            {
                // In test mode, devices are generated only when no Test* edit is pending. After an
                // edit, one call returns true and leaves the store as edited.
                if (TestChanged)
                {
                    TestChanged = false; // optimization - new data, just return true (whereas on first pull from WMI the data was not ready)
                    return true;
                }

                // Get the next device and add it to the devices collection.
                // Update controllers.
                GetAllDevicesTest(testModeControllerCount, testModePortsPerController, testModeMaxPortChainSize);
                return true;
            }

            try
            {
                // Get the next device and add it to the devices collection.
                // Update controllers.
                int enumerationCount;
                string enumerationError;
                ManagementObjectCollection querySet = WMIUtils.GetEnumeration(WMIConsts.Device.Path, out enumerationCount, null, null, 5, out enumerationError);

                // No devices, or a failed enumeration that reports count 0 or less, empties the
                // store and the toast history and returns false.
                if (enumerationCount <= 0)
                {
                    dataStore.ClearAllDevices();

                    // Post-clear, clear notifications history as well
                    ToastManager.ClearHistory();
                    // Failure.
                    return false;
                }

                // Otherwise, set to update with new info.            
                foreach (ManagementObject aDev in querySet)
                {
                    uint portNum = (uint)aDev[WMIConsts.Device.Fields.PortNum];
                    string controllerId = (string)aDev[WMIConsts.Device.Fields.ControllerId];
                    // Converts to 0-based, for example service position 1 becomes 0. A value of 0
                    // wraps around to 4294967295 in uint arithmetic.
                    uint positionInChain = (uint)aDev[WMIConsts.Device.Fields.PositionInChain] - 1;
                    string uuid = (string)aDev[WMIConsts.Device.Fields.UUID];
                    DeviceType deviceType = (DeviceType)(uint)aDev[WMIConsts.Device.Fields.DeviceType];
                    
                    // Devices without a controller id are skipped. An exception in any cast ends
                    // the loop with false, leaving earlier devices already merged.
                    if (String.IsNullOrEmpty(controllerId))
                    {
                        EtwLogger.Log.WarningTrace("Service returned an empty controllerIs");
                        continue; // Skip this device
                    }

                    // The store finds or creates the device from its controller, port, position
                    // and UUID, then UpdateDevice fills it from aDev.
                    dataStore.UpdateOrCreateDevice(aDev, deviceType, controllerId, portNum, positionInChain, uuid, UpdateDevice);
                }
            }
            catch
            {
                // Failure.
                return false;
            }

            return true;
        }
        #endregion
    }
}
