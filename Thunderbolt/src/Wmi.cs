/*
 * A singleton that fills DataStore from the service's WMI namespace, or from a generated topology
 * when isTestMode is set. Watchers route topology, service-down and instability events to handlers
 * held in static fields. GetAllDevices, GetAllACLEntries and GetControllerDetails enumerate
 * service instances and copy each one in through UpdateDevice, UpdateACLEntry or UpdateController.
 * UpdateConnectionMode, UpdateUserNotified, DeleteACLEntry and SetSettings write back to the
 * service. The Test* methods edit the generated topology and set TestChanged, so the next
 * GetAllDevices call keeps their edit instead of regenerating.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Management;
using System;

namespace Thunderbolt
{
    public class Wmi
    {
        #region Singleton
        private static readonly Object instanceLock = new Object();
        private static Wmi WmiInstance;
        private Wmi()
        {
        }

        /// <summary>
        /// Creates the single instance on first use inside the lock and returns the same object
        /// afterwards. Concurrent first callers cannot create two instances, and the private
        /// constructor leaves this as the only way to get one.
        /// </summary>
        public static Wmi Instance
        {
            get
            {
                lock (instanceLock)
                {
                    if (WmiInstance == null)
                    {
                        WmiInstance = new Wmi();
                    }
                    return WmiInstance;
                }
            }
        }
        #endregion
        // for test mode
        public bool isTestMode = false;

        /// <summary>
        /// Number of controllers that GetAllDevicesTest generates.
        /// </summary>
        public int testModeControllerCount = 1;

        /// <summary>
        /// Number of ports generated on each controller.
        /// </summary>
        public int testModePortsPerController = 2;

        //controls how long a devices chain can be
        public int testModeMaxPortChainSize = 2;

        // controls how many total devices there will be across all controllers and ports
        //if -1 then no max
        public int testModeMaxDeviceCount = 6;

        // controls how many of the max devices are p2p
        // if -1 then no max
        public int testModeMaxP2pCount = 6;

        // on every port last device will be p2p
        public bool testModeP2pOnEveryPort = false;
        public bool testModeIsP2POnly = false;

        /// <summary>
        /// Appends a long suffix to generated EP vendor names and P2P computer names in
        /// UpdateTestDevice.
        /// </summary>
        public bool testModeLongDeviceNames = false;

        /// <summary>
        /// Set by each Test* method. The next test-mode GetAllDevices call clears it and returns
        /// without regenerating, so the edit survives one refresh.
        /// </summary>
        public bool TestChanged;

        public delegate void IncomingEventHandler();
        /// <summary>
        /// Receives the instability event's InstabilityCause value, cast to InstabilityReasons.
        /// </summary>
        public delegate void ServiceInstableHandler(WMIConsts.Events.InstabilityReasons e);
        /// <summary>
        /// Static and shared by every call on the instance. Filled only while empty by
        /// StartWMIEventsWatchers and cleared by StopWMIEventsWatchers.
        /// </summary>
        static IncomingEventHandler refreshLogicHandler = null;
        static IncomingEventHandler goDownLogicHandler = null;
        static ServiceInstableHandler serviceInstableHandler = null;
        /// <summary>
        /// One watcher per query in WMIConsts.Events.QueryString, filled by index.
        /// </summary>
        ManagementEventWatcher[] watcher = new ManagementEventWatcher[WMIConsts.Events.MAX_EVENT_WATCHERS];

        /// <summary>
        /// Stores a handler only when its slot is empty and the argument is non-null, so a second
        /// call cannot replace handlers until StopWMIEventsWatchers clears them. Creates and starts
        /// a new watcher for every query. If any Start throws ManagementException, every created
        /// watcher is stopped and false is returned; other exception types propagate.
        /// </summary>
        public bool StartWMIEventsWatchers(IncomingEventHandler refreshHandler, IncomingEventHandler driversDownHandler,
                                            ServiceInstableHandler instabilityHandler)
        {
            if (refreshLogicHandler == null && refreshHandler != null)
            {
                refreshLogicHandler = refreshHandler;
            }

            if (goDownLogicHandler == null && driversDownHandler != null)
            {
                goDownLogicHandler = driversDownHandler;
            }

            if (serviceInstableHandler == null && instabilityHandler != null)
            {
                serviceInstableHandler = instabilityHandler;
            }

            string scopeString = WMIConsts.TBTPath;

            int watcherIdx = 0;
            foreach (string s in WMIConsts.Events.QueryString)
            {
                // Every handler is attached before any watcher starts, so events that arrive right
                // after Start are dispatched.
                watcher[watcherIdx] = new ManagementEventWatcher(scopeString, s);
                watcher[watcherIdx].EventArrived += new EventArrivedEventHandler(OnEventArrived);
                watcherIdx++;
            }

            try
            {
                foreach (ManagementEventWatcher w in watcher)
                {
                    if (w != null)
                    {
                        w.Start();
                    }
                }
            }
            catch (ManagementException e)
            {
                Console.WriteLine("An error occurred: " + e.Message);
                // Stops every watcher in the array, so none of them keeps delivering after the
                // failure.
                foreach (ManagementEventWatcher w in watcher)
                {
                    if (w != null)
                    {
                        w.Stop();
                    }
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clears the handlers first, so an event that arrives while the watchers stop finds no
        /// handler: refresh and service-down events are dropped, and instability events hit the
        /// assert. Each watcher is then stopped and its slot set to null, one slot per query
        /// string.
        /// </summary>
        public void StopWMIEventsWatchers()
        {
            refreshLogicHandler = null;
            goDownLogicHandler = null;
            serviceInstableHandler = null;

            foreach (ManagementEventWatcher w in watcher)
            {
                if (w != null)
                {
                    w.Stop();
                }
            }
            int watcherIdx = 0;

            foreach (string s in WMIConsts.Events.QueryString)
            {
                watcher[watcherIdx] = null;
                watcherIdx++;
            }
        }

        /// <summary>
        /// Calls the refresh handler when one is set; OnEventArrived also comes here for
        /// topology-change events.
        /// </summary>
        public void OnRefresh()
        {
            if (refreshLogicHandler != null)
            {
                refreshLogicHandler();
            }
        }
        /// <summary>
        /// Runs on the watcher's thread. Compares the event's class name with each of the three
        /// event names and ignores names that match none of them.
        /// </summary>
        private void OnEventArrived(object sender, EventArrivedEventArgs e)
        {
            try
            {
                string className = e.NewEvent.ClassPath.ClassName;

                if (className.CompareTo(WMIConsts.Events.RefreshEvent) == 0)
                {
                    OnRefresh();
                }
                else if (className.CompareTo(WMIConsts.Events.ServiceDownEvent) == 0)
                {
                    Logger.Instance.WriteLog("Received ServiceDown event");
                    if (goDownLogicHandler != null)
                    {
                        goDownLogicHandler();
                    }
                }
                else if (className.CompareTo(WMIConsts.Events.InstabilityEvent) == 0)
                {
                    // An instability event without a registered handler stops at the assert in
                    // debug builds, and every build drops it.
                    if (serviceInstableHandler == null)
                    {
                        Debug.Assert(false);
                        return;
                    }

                    // InstabilityCause is unboxed as uint and then cast, e.g. 1 becomes
                    // POWER_CYCLE. A missing property or a value of another type throws and is
                    // logged below.
                    uint reason = (uint)e.NewEvent.Properties["InstabilityCause"].Value;
                    serviceInstableHandler((WMIConsts.Events.InstabilityReasons)reason);
                }
            }
            catch (Exception exc)
            {
                // Handler exceptions are logged and swallowed here, so they never escape to the
                // watcher thread.
                Logger.Instance.WriteLog("Exception in Wmi::OnEventArrived() " + exc.ToString());
            }
        }

        /// <summary>
        /// Sends device.Decision to the device's UserDecision method. Returns false when the device
        /// is not found, the parameters are null, the call returns no out-parameters or anything
        /// throws; otherwise true.
        /// </summary>
        public bool UpdateConnectionMode(Device device)
        {
            try
            {
                //get object
                ManagementObject mo = GetDeviceObject(device.UUID);
                if (mo != null)
                {
                    ManagementBaseObject inParams = mo.GetMethodParameters(WMIConsts.Device.Funcs.UserDecision);
                    //Modify
                    if (inParams == null)
                    {
                        return false;
                    }

                    inParams[WMIConsts.Device.Funcs.UserDecisionFields.UserDecision] = (uint)device.Decision;

                    //Invoke
                    ManagementBaseObject outParams = mo.InvokeMethod(WMIConsts.Device.Funcs.UserDecision, inParams, null);

                    if (outParams == null)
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
        /// Works like the overload above but sends the given decision instead of device.Decision,
        /// and does not change the device object.
        /// </summary>
        public bool UpdateConnectionMode(Device device, ThunderBoltConnectionMode decision)
        {
            try
            {
                //get object
                ManagementObject mo = GetDeviceObject(device.UUID);
                if (mo != null)
                {
                    ManagementBaseObject inParams = mo.GetMethodParameters(WMIConsts.Device.Funcs.UserDecision);
                    //Modify
                    if (inParams == null)
                    {
                        return false;
                    }

                    inParams[WMIConsts.Device.Funcs.UserDecisionFields.UserDecision] = (uint)decision;

                    //Invoke
                    ManagementBaseObject outParams = mo.InvokeMethod(WMIConsts.Device.Funcs.UserDecision, inParams, null);

                    if (outParams == null)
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
        /// Looks up the instance by its UUID key; null when it is missing or the lookup fails.
        /// </summary>
        ManagementObject GetDeviceObject(string UUID)
        {
            ManagementScope scope = new ManagementScope(WMIConsts.TBTPath);
            return WMIUtils.GetObject(scope, WMIConsts.TBTPath, WMIConsts.Device.Path, UUID);
        }

        /// <summary>
        /// Writes device.UserNotified as the UserNotifiedBitmap argument, e.g. ErrorAndToast sends
        /// 1. Returns false when the device is missing, the call returns no out-parameters or
        /// anything throws.
        /// </summary>
        public bool UpdateUserNotified( Device device )
        {
            try
            {
                //get object
                ManagementObject mo = GetDeviceObject(device.UUID);

                if (mo != null)
                {
                    ManagementBaseObject inParams = mo.GetMethodParameters(WMIConsts.Device.Funcs.SetUserNotified);

                    inParams[WMIConsts.Device.Funcs.SetUserNotifiedFields.UserNotifiedBitmap] = (uint)device.UserNotified;

                    ManagementBaseObject outParams = mo.InvokeMethod(WMIConsts.Device.Funcs.SetUserNotified, inParams, null);

                    if (outParams == null)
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
        /// Gives every controller already in dataStore numbered values and returns the same
        /// collection. For example, the first gets driver-1 and fw-1 and the second gets driver-2
        /// and fw-2, all at IDBased.
        /// </summary>
        public ObservableCollection<Controller> GetTestControllerDetails( DataStore dataStore )
        {
            ObservableCollection<Controller> controllers = dataStore.controllers;
            int fw = 1;
            foreach (Controller controller in controllers)
            {
                controller.DriverVersion = string.Format("driver-{0}", fw);
                controller.FWVersion = string.Format("fw-{0}", fw);
                controller.SecurityLevel = ThunderBoltSecurityLevel.IDBased;
                fw++;
            }

            return dataStore.controllers;
        }
        /// <summary>
        /// In test mode this hands off to GetTestControllerDetails. Otherwise each controller
        /// instance with a non-empty InstanceName goes to DataStore.UpdateOrCreateController, with
        /// UpdateController as the callback that copies its fields. Returns null when anything
        /// throws.
        /// </summary>
        public ObservableCollection<Controller> GetControllerDetails()
        {
            if (isTestMode)
            {
                return GetTestControllerDetails(DataStore.Me);
            }

            try
            {
                ManagementObjectCollection controllerObj = WMIUtils.GetClassInstances(WMIConsts.ControllerDetails.Path);
                int numControllers = 0;
                foreach (ManagementObject controller in controllerObj)
                {
                    string controllerId = (string)controller[WMIConsts.ControllerDetails.Fields.ControllerId];
                    if (string.IsNullOrEmpty(controllerId))
                    {
                        Logger.Instance.WriteLog("Service return controller without controllerId");
                        continue;
                    }

                    // numControllers counts only accepted controllers, so display ids stay
                    // consecutive: for instances A, one with an empty id, then B, A gets 0 and B
                    // gets 1.
                    DataStore.Me.UpdateOrCreateController(controllerId, UpdateController, numControllers++, controller);
                }

                return DataStore.Me.controllers;
            }
            catch (Exception exc)
            {
                Logger.Instance.WriteLog("Exception in Wmi::GetControllerDetails() " + exc.ToString());
                return null;
            }
        }

        /// <summary>
        /// Callback for UpdateOrCreateController: i becomes DisplayID, and the other fields are
        /// copied from the ManagementObject passed as arg. SecurityLevel is unboxed as uint first,
        /// because its enum is int-based and a direct unbox would throw.
        /// </summary>
        private static void UpdateController(Controller controller, int i, object arg)
        {
            ManagementObject controllerObj = arg as ManagementObject;

            controller.DisplayID = i;
            controller.FWVersion = (string)controllerObj[WMIConsts.ControllerDetails.Fields.FWVersion];
            controller.DriverVersion = (string)controllerObj[WMIConsts.ControllerDetails.Fields.DriverVersion];
            controller.PoweredOn = (bool)controllerObj[WMIConsts.ControllerDetails.Fields.IsPoweredOn];
            controller.NumOfPorts = (uint)controllerObj[WMIConsts.ControllerDetails.Fields.NumOfPorts];
            controller.SecurityLevel = (ThunderBoltSecurityLevel)(uint)controllerObj[WMIConsts.ControllerDetails.Fields.SecurityLevel];
         
        }

        /// <summary>
        /// Removes the AclEntry keyed by UUID; returns false when it is not found or the delete
        /// throws.
        /// </summary>
        public bool DeleteACLEntry(string UUID)
        {
            try
            {
                ManagementScope scope = new ManagementScope(WMIConsts.TBTPath);
                ManagementObject mo = WMIUtils.GetObject(scope, WMIConsts.TBTPath, WMIConsts.ACLEntry.Path, UUID);

                if (mo != null)
                {
                    mo.Delete();
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds one Settings object per TbtSettings instance, including its controller id. On an
        /// exception it logs the error and returns the entries read so far, so an empty list means
        /// either no instances or a failure before the first one.
        /// </summary>
        public List<Settings> GetSettings()
        {
            List<Settings> readList = new List<Settings>();
            try
            {
                ManagementObjectCollection moc = WMIUtils.GetClassInstances(WMIConsts.Settings.Path);

                Settings setting;
                foreach (ManagementObject mo in moc)
                {
                    setting = new Settings();
                    setting.CertifiedOnly = (bool)mo[WMIConsts.Settings.Fields.CertifiedOnly];
                    setting.OverrideFirstDepth = (bool)mo[WMIConsts.Settings.Fields.OverrideFirstDepth];
                    setting.ControllerId = (string)mo[WMIConsts.Settings.Fields.ControllerId];
                    readList.Add(setting);
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.WriteLog("Exception in Wmi::GetSettings() " + exc.ToString());
            }

            return readList;
        }

        /// <summary>
        /// Writes both flags into the first instance only, commits with Put and stops there.
        /// Returns false only when something throws, so it still returns true when there are no
        /// instances.
        /// </summary>
        public bool SetSettings(Settings settings)
        {
            try
            {
                ManagementObjectCollection moc = WMIUtils.GetClassInstances(WMIConsts.Settings.Path);

                foreach (ManagementObject mo in moc)
                {
                    //Write
                    mo[WMIConsts.Settings.Fields.CertifiedOnly] = settings.CertifiedOnly;
                    mo[WMIConsts.Settings.Fields.OverrideFirstDepth] = settings.OverrideFirstDepth;
                    mo.Put(); //save
                    break;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Copies the entry's identity fields. The type comes from the model name alone: a null or
        /// empty Model gives P2P, any other value gives EP.
        /// </summary>
        public void UpdateACLEntry(ACLEntry aclEntry, ManagementObject queryObj)
        {
            aclEntry.UUID = (string)queryObj[WMIConsts.ACLEntry.Fields.UUID];
            aclEntry.ComputerName = (string)queryObj[WMIConsts.ACLEntry.Fields.ComputerName];
            aclEntry.VendorName = (string)queryObj[WMIConsts.ACLEntry.Fields.Vendor];
            aclEntry.ModelName = (string)queryObj[WMIConsts.ACLEntry.Fields.Model];

            if (string.IsNullOrEmpty(aclEntry.ModelName))
            {
                aclEntry.DeviceType = DeviceType.P2P;
            }
            else
            {
                aclEntry.DeviceType = DeviceType.EP;
            }
        }

        /// <summary>
        /// Test mode: copies a generated device's names, UUID and type into an ACL entry.
        /// </summary>
        public void UpdateTestACLEntry(ACLEntry aclEntry, Device device)
        {
            aclEntry.ModelName = device.ModelName;
            aclEntry.UUID = device.UUID;
            aclEntry.VendorName = device.VendorName;
            aclEntry.ComputerName = device.ComputerName;
            aclEntry.DeviceType = device.Type;
        }

        /// <summary>
        /// Replaces the ACL list with one entry for each device currently in DataStore.
        /// </summary>
        public void GetTestACLEntries()
        {
            DataStore dataStore = DataStore.Me;
            dataStore.ClearAcl();

            foreach (Device device in dataStore.GetAllDevices())
            {
                ACLEntry aclEntry = new ACLEntry();
                UpdateTestACLEntry(aclEntry, device);
                dataStore.AddAcl(aclEntry);
            }
        }

        /// <summary>
        /// In test mode it rebuilds the list from the generated devices and always returns true.
        /// Otherwise it enumerates AclEntry with a five-second timeout. The list is cleared before
        /// the null check, so a failed query leaves it empty and returns false, with -1 in the
        /// logged count.
        /// </summary>
        public bool GetAllACLEntries( DataStore dataStore )
        {
            if (isTestMode)
            {
                GetTestACLEntries();
                return true;
            }

            try
            {
                int entryCount;
                string error;

                ManagementObjectCollection aclEntryObj = WMIUtils.GetEnumeration(WMIConsts.ACLEntry.Path, out entryCount, null, null, 5, out error);

                dataStore.ClearAcl();

                Logger.Instance.WriteLog("Getting entries. Count: " + entryCount);

                if (aclEntryObj == null)
                {
                    return false;
                }

                foreach (ManagementObject aclEntry in aclEntryObj)
                {
                    ACLEntry entry = new ACLEntry();
                    UpdateACLEntry(entry, aclEntry);
                    dataStore.AddAcl(entry);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gives a generated device fixed state and names built from controller index, port number
        /// and chain position. For example, an EP at controller 0, port 1, position 2 gets
        /// Vendor-0-1-2, Device-0-1-2 and UUID-Device-0-1-2. A P2P device there gets Computer-0-1-2
        /// and UUID-Computer-0-1-2, with no vendor or model.
        /// </summary>
        void UpdateTestDevice(Device device, Object obj)
        {
            UInt32 device_index = device.positionInChain;
            UInt32 port_num = device.port.ControllerPortNumber;
            // Position of the device's controller in DataStore's list, or -1 when it is not in the
            // list.
            int controller_idx = DataStore.Me.controllers.IndexOf(device.port.controller);

            device.updatedFromService = true;
            device.DevicePowerType = ThunderBoltDevicePowerMode.Self;
            device.ConnectionMode = ThunderBoltConnectionMode.DontConnect;
            device.Tunneled = false;

            device.Errors = 0;
            device.ModelName = string.Format("Device-{0}-{1}-{2}", controller_idx, port_num, device_index);
            device.Warnings = 0;

            if (device.IsEp)
            {
                device.ComputerName = null;
                device.VendorName = string.Format("Vendor-{0}-{1}-{2}", controller_idx, port_num, device_index);
                device.ModelName = string.Format("Device-{0}-{1}-{2}", controller_idx, port_num, device_index);
                device.UUID = string.Format("UUID-Device-{0}-{1}-{2}", controller_idx, port_num, device_index);
                if (testModeLongDeviceNames)
                {
                    device.VendorName = device.VendorName + "--1234567890 1234567890 1234567890 1234567890 1234567890";
                }
            }
            else
            {
                device.ComputerName = string.Format("Computer-{0}-{1}-{2}", controller_idx, port_num, device_index);
                device.VendorName = null;
                device.ModelName = null;
                device.UUID = string.Format("UUID-Computer-{0}-{1}-{2}", controller_idx, port_num, device_index);
                if (testModeLongDeviceNames)
                {
                    device.ComputerName = device.ComputerName + "--1234567890 1234567890 1234567890 1234567890 1234567890";
                }
            }
        }

        public void TestAddP2pDevice()
        {
            TestAddPort(DeviceType.P2P);
            TestChanged = true;
        }
        public void TestRemoveP2pDevice()
        {
            TestChanged = true;
        }
        /// <summary>
        /// Inserts an EP on the port of the last device in DataStore, at that device's position,
        /// then rebuilds the generated fields of every device on that port from its current
        /// position. The NewDevice- prefix is added after that rebuild, since UpdateTestDevice
        /// would overwrite it. With no devices, only TestChanged is set.
        /// </summary>
        public void TestAddDevice()
        {
            TestChanged = true;

            List<Device> devices = DataStore.Me.GetAllDevices();
            if (devices.Count == 0)
            {
                return;
            }

            Device last = devices[devices.Count - 1];

            Device newDevice = last.port.InsertDevice(DeviceType.EP, last.positionInChain);
            foreach(Device added in newDevice.port.Devices)
            {
                UpdateTestDevice(added, null);
            }

            newDevice.ModelName = "NewDevice-" + newDevice.ModelName;
        }

        /// <summary>
        /// Walks the device list from its end and returns the first EP it meets, which is the last
        /// EP in list order; null when there is none.
        /// </summary>
        Device FindLastEpDevice()
        {
            List<Device> devices = DataStore.Me.GetAllDevices();
            //reverse, find the last ep device
            devices.Reverse();
            foreach( Device d in devices)
            {
                if  ( d.Type == DeviceType.EP )
                {
                    return d;
                }
            }
            return null;
        }
        /// <summary>
        /// Removes the last EP device from its port, so P2P devices are never picked. With no EP,
        /// only TestChanged is set.
        /// </summary>
        public void TestRemoveDevice()
        {
            TestChanged = true;

            Device d = FindLastEpDevice();

            if ( d == null )
            {
                return;
            }

            Port port = d.port;
            port.RemoveDevice(d);
        }

        /// <summary>
        /// Asks the last controller for a port numbered after its existing ones (with ports 0 and 1
        /// it asks for 2), then renumbers display ports across DataStore.
        /// </summary>
        public void TestAddPort(DeviceType deviceType)
        {
            TestChanged = true;

            ObservableCollection<Controller> controllers = DataStore.Me.controllers;
            if (controllers.Count == 0)
            {
                return;
            }

            Controller controller = controllers[controllers.Count - 1];
            int newIdx = controller.ports.Count;
            controller.FindOrCreatePort((uint)newIdx);
           
            //reasign ports
            DataStore.Me.UpdateDisplayPortNumbers();
        }

        /// <summary>
        /// Removes the last port of the last controller. Returns with only TestChanged set when
        /// there is no controller or no port.
        /// </summary>
        public void TestRemovePort()
        {
            TestChanged = true;

            ObservableCollection<Controller> controllers = DataStore.Me.controllers;
            if (controllers.Count == 0)
            {
                return;
            }

            Controller controller = controllers[controllers.Count - 1];
            ObservableCollection<Port> ports = controller.ports;
            if ( ports.Count == 0)
            {
                return;
            }

            Port port = ports[ports.Count - 1];
            controller.RemovePort(port);
        }

        /// <summary>
        /// Chain length starts at maxChainCount and drops by one per port, wrapping back after 1,
        /// and it carries across controllers: with a maximum of 3 the ports get 3, 2, 1, 3 devices
        /// and so on. With the defaults (1 controller, 2 ports, maximum 2), port 0 gets two EP
        /// devices and port 1 gets one, three in all.
        /// </summary>
        public void GetAllDevicesTest(int controllerCount, int portCount, int maxChainCount)
        {
            DataStore dataStore = DataStore.Me;

            int chainCountA = maxChainCount;

            int p2pDevices = 0;
            int epDevices = 0;

            // Both caps at zero means no device of either kind may be created.
            if (testModeMaxP2pCount == 0 && testModeMaxDeviceCount == 0)
            {
                return;
            }

            for (int controllerA = 0; controllerA < controllerCount; controllerA++)
            {

                string controllerId = string.Format("Thunderbolt(TM)-{0}", controllerA);
                // Passes controllerA + 1 as the index, and null for the update callback and the
                // instance.
                Controller controller = dataStore.UpdateOrCreateController(controllerId, null, controllerA + 1, null);
                controller.SecurityLevel = ThunderBoltSecurityLevel.DPOnly;

                for (uint portA = 0; portA < portCount; portA++)
                {
                    Port port = controller.FindOrCreatePort(portA);

                    for (int idx = 0; idx < chainCountA; idx++)
                    {
                        DeviceType type = DeviceType.EP;

                        // Fixed spots whose chain ends in a P2P device: controller 1 port 1,
                        // controller 3 port 0 and controller 4 port 0.
                        if (controllerA == 1 && portA == 1 && idx == chainCountA - 1)
                        {
                            type = DeviceType.P2P;
                        }

                        if (controllerA == 3 && portA == 0 && idx == chainCountA - 1)
                        {
                            type = DeviceType.P2P;
                        }

                        if (controllerA == 4 && portA == 0 && idx == chainCountA - 1)
                        {
                            type = DeviceType.P2P;
                        }

                        if (testModeP2pOnEveryPort && idx == chainCountA - 1)
                        {
                            type = DeviceType.P2P;
                        }

                        // A kind that is used up is swapped for the other: a P2P at its cap
                        // becomes EP, and an EP at its cap becomes P2P. A cap of -1 is never
                        // reached.
                        if (type == DeviceType.P2P && testModeMaxP2pCount >= 0 && p2pDevices >= testModeMaxP2pCount)
                        {
                            type = DeviceType.EP;
                        }

                        if (type == DeviceType.EP && testModeMaxDeviceCount >= 0 && epDevices >= testModeMaxDeviceCount)
                        {
                            type = DeviceType.P2P;
                        }

                        // If the swapped type is at its cap as well, both kinds are used up and
                        // generation stops entirely, not just for this port.
                        if (type == DeviceType.EP)
                        {
                            if (testModeMaxDeviceCount >= 0 && epDevices >= testModeMaxDeviceCount)
                            {
                                return;
                            }
                        }
                        else
                        {
                            if (testModeMaxP2pCount >= 0 && p2pDevices >= testModeMaxP2pCount)
                            {
                                return;
                            }
                        }

                        Device newDevice = port.InsertDevice(type, (uint)idx);
                        UpdateTestDevice(newDevice, null);

                        // A P2P device ends its chain, so no further devices are added to this
                        // port.
                        if (type == DeviceType.P2P)
                        {
                            p2pDevices++;
                            break;
                        }
                        else
                        {
                            epDevices++;
                        }
                    }

                    // The next port's chain is one shorter, going back to maxChainCount after a
                    // chain of 1.
                    chainCountA--;
                    if (chainCountA == 0)
                    {
                        chainCountA = maxChainCount;
                    }
                }
            }
        }

        /// <summary>
        /// Callback for UpdateOrCreateDevice that copies the WMI Device properties onto the model.
        /// DevicePower unboxes straight to its uint-backed enum. DeviceType and DeviceState need
        /// the uint step first, since their enums are int-based. Errors, Warnings and UserNotified
        /// are read as bytes.
        /// </summary>
        private void UpdateDevice(Device device, Object obj)
        {
            ManagementObject deviceObj = obj as ManagementObject;

            device.updatedFromService = true;
            device.DevicePowerType = (ThunderBoltDevicePowerMode)deviceObj[WMIConsts.Device.Fields.DevicePower];
            device.Type = (DeviceType)(uint)deviceObj[WMIConsts.Device.Fields.DeviceType];
            device.ConnectionMode = (ThunderBoltConnectionMode)(uint)deviceObj[WMIConsts.Device.Fields.DeviceState];
            device.Tunneled = (bool)deviceObj[WMIConsts.Device.Fields.IsTunneled];
            device.Errors = (byte)deviceObj[WMIConsts.Device.Fields.Errors];
            device.ModelName = (string)deviceObj[WMIConsts.Device.Fields.Model];
            device.ComputerName = (string)deviceObj[WMIConsts.Device.Fields.ComputerName];

            Logger.Instance.WriteLog("device is is " + device.DisplayName);
            Logger.Instance.WriteLog("connection mode is " + Device.modeToString(device.ConnectionMode));

            device.UUID = (string)deviceObj[WMIConsts.Device.Fields.UUID];

            byte notified = (byte)deviceObj[WMIConsts.Device.Fields.UserNotified];

            device.UserNotified = (UserNotified)notified;
            Logger.Instance.WriteLog("user notified is " + device.UserNotified);

            device.VendorName = (string)deviceObj[WMIConsts.Device.Fields.Vendor];
            device.Warnings = (byte)deviceObj[WMIConsts.Device.Fields.Warnings];
            device.ControllerId = (string)deviceObj[WMIConsts.Device.Fields.ControllerId];
            // The service counts chain positions from 1 and the model from 0, so service position
            // 1 becomes 0.
            device.positionInChain = (uint)deviceObj[WMIConsts.Device.Fields.PositionInChain] - 1;
        }

        /// <summary>
        /// In test mode, a pending TestChanged is consumed and true is returned without
        /// regenerating; otherwise the topology is generated. In service mode it enumerates Device
        /// with a five-second timeout. Zero results or a failed query (count -1) clear all devices
        /// and return false. Each device with a controller id goes to UpdateOrCreateDevice, keyed
        /// by type, controller, port and zero-based position.
        /// </summary>
        public bool GetAllDevices(DataStore dataStore)
        {
            if (isTestMode)
            {
                if (TestChanged)
                {
                    TestChanged = false;
                    return true;
                }

                GetAllDevicesTest(testModeControllerCount, testModePortsPerController, testModeMaxPortChainSize);
                return true;
            }

            try
            {
                int count;
                string error;
                ManagementObjectCollection devicesObj = WMIUtils.GetEnumeration(WMIConsts.Device.Path, out count, null, null, 5, out error);
                Logger.Instance.WriteLog("Getting devices. Count: " + count);
                if (count <= 0)
                {
                    dataStore.ClearAllDevices();
                    return false;
                }

                foreach (ManagementObject device in devicesObj)
                {
                    uint port_num = (uint)device[WMIConsts.Device.Fields.PortNum];
                    string controllerId = (string)device[WMIConsts.Device.Fields.ControllerId];
                    uint positionInChain = (uint)device[WMIConsts.Device.Fields.PositionInChain] - 1;
                    string UUID = (string)device[WMIConsts.Device.Fields.UUID];
                    DeviceType type = (DeviceType)(uint)device[WMIConsts.Device.Fields.DeviceType];

                    // A device without a controller id cannot be placed under a controller, so it
                    // is skipped.
                    if ( string.IsNullOrEmpty(controllerId))
                    {
                        Logger.Instance.WriteLog("Service returned an empty controllerIs");
                        continue;
                    }

                    dataStore.UpdateOrCreateDevice(type, controllerId, port_num, positionInChain,
                                                    UUID, UpdateDevice, device);
                }
            }
            catch
            {
                // Any cast or lookup exception ends the pass with false; devices already handed to
                // DataStore keep their updates.
                return false;
            }
            return true;
        }
    }
}
