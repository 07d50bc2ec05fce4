/*
 * Keeps the single shared application state: controllers with their ports, a flat list of
 * connected devices, the approved-device entries, software version strings, and the admin-approval
 * setting read from the registry. WMI calls fill and refresh it: UpdatePorts resets marks, queries
 * the system, then prunes unmarked devices, while UpdateOrCreateController and
 * UpdateOrCreateDevice reuse or build entries and pass them to updater callbacks. A device can
 * only be created after its controller and port exist, because creation looks them up by
 * controller id and port number. Version strings start as a loading text and are filled in by
 * background threads.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows.Data;
using Thunderbolt.Resources;

namespace Thunderbolt.Model
{
    public class DataStore : INotifyPropertyChanged
    {
        /// <summary>
        /// Callbacks that copy a WMI object's fields into a new or existing controller or device;
        /// displayID is passed through to the controller callback.
        /// </summary>
        public delegate void ControllerUpdater(Controller c, int displayID, ManagementObject arg);
        public delegate void DeviceUpdater(Device d, ManagementObject arg);

        private string _packageVersion;
        private Wmi wmi =  Wmi.Instance;

        // used by BindingSource, do not remove
        public ICollectionView P2PDevices { get; set; }

        public string PackageVersion
        {
            get { return _packageVersion; }
            set
            {
                _packageVersion = value;
                OnPropertyChanged("PackageVersion");
            }
        }

        public string NetworkingDriverVersion { get; set; }
        public string ControllerDriverVersion { get; set; }
        public string ServiceVersion { get; set; }

        public string ProductRegPath
        {
            get {
                if (Wmi.Is64BitSystem())
                    return RegistryPaths.ProductRegPath64;
                return RegistryPaths.ProductRegPath32;
            }
        }

        private static readonly object instanceLock = new object();
        /// <summary>
        /// Stays true unless ReadRegistry finds an ApprovalLevel value of exactly 1.
        /// </summary>
        public bool DeviceManagementRequiresAdmin = true;

        private static DataStore dataStoreInstance;

        public ObservableCollection<Controller> Controllers = new ObservableCollection<Controller>();
        public ObservableCollection<ACLEntry> ACLEntries = new ObservableCollection<ACLEntry>();
        /// <summary>
        /// Runs once, through Me, so the registry is read before any binding sees the instance.
        /// </summary>
        private DataStore()
        {
            ReadRegistry();
            Devices = new ObservableCollection<Device>();

            //Create filtered list for binding (of P2P approval source)
            P2PDevices = CollectionViewSource.GetDefaultView(Devices);
            // The default view is shared by every binding to Devices, so this filter limits it to
            // P2P devices wherever that view is used.
            P2PDevices.Filter = o =>
                                    {
                                        var device = o as Device;
                                        return device != null && device.IsP2P;
                                    };
            PackageVersion = StringTable.LOADING;
            NetworkingDriverVersion = StringTable.LOADING;
            ServiceVersion = StringTable.LOADING;
            ControllerDriverVersion = StringTable.LOADING;
        }

        public ObservableCollection<Device> Devices { get; set; }

        public static DataStore Me
        {
            get
            {
                // Creation is lazy and under a lock, so threads asking at the same time share one
                // instance.
                lock (instanceLock)
                {
                    if (dataStoreInstance == null)
                    {
                        dataStoreInstance = new DataStore();
                    }
                    return dataStoreInstance;
                }
            }
        }

        public Device GetDevice(string controllerId, uint portNum, uint positionInChain)
        {
            // A device slot is identified by controller id, port Index and position in chain
            // together.
            return Devices.FirstOrDefault(device => device.ControllerId == controllerId &&
                                                    device.Port.Index == portNum &&
                                                    device.PositionInChain == positionInChain);
        }

        private Device CreateDevice(ManagementObject arg, DeviceType deviceType, string controllerId, uint portNum, DeviceUpdater updater)
        {
            // Expects the controller to be in Controllers already. The port is looked up by Index,
            // and the updater fills the device before its approval choices are built.
            var device = new Device(FindController(controllerId).FindPort(portNum))
            {
                Type = deviceType,
            };
            if (updater != null)
            {
                updater(device, arg);
            }
            device.CreateApprovalChoices();
            return device;
        }

        private void AddDevice(Device device)
        {
            //Insert sorted by PositionInChain
            for (int i = 0; i < Devices.Count; i++)
            {
                // Devices from all controllers share this list and are ordered only by
                // PositionInChain. A new device goes after existing ones with the same position,
                // so positions 1 and 3 plus a new 3 give 1, 3, new 3.
                if (Devices[i].PositionInChain > device.PositionInChain)
                {
                    Devices.Insert(i, device);
                    return;
                }
            }
            Devices.Add(device);
        }

        public Device UpdateOrCreateDevice(ManagementObject arg, DeviceType deviceType, string controllerID, uint portNum, uint positionInChain, string uuid, DeviceUpdater updater)
        {
            Device device = GetDevice(controllerID, portNum, positionInChain);

            //Device may exist with a different type (EP vs P2P). If this is the case - remove device, we will create
            //a new one. Device may also exist with a different UUID (when pressing 'restore defaults' and depending
            //on the timing between this action and when we get the updated state from the system)
            bool forceCreate = false;
            if (device != null)
            {
                if (deviceType != device.Type || device.UUID != uuid)
                {
                    Devices.Remove(device);
                    forceCreate = true;
                }
            }

            if (device == null || forceCreate)
            {
                device = CreateDevice(arg, deviceType, controllerID, portNum, updater);
                AddDevice(device);
            }
            else
            {
                updater(device, arg);
            }
            // Every call ends with DoneUpdating, whether the device was just created or updated in
            // place.
            device.DoneUpdating();
            return device;
        }

        public void ReadRegistry()
        {
            string ApprovalLevel = "ApprovalLevel";
            try
            {
                using (var registryKey = Registry.LocalMachine.OpenSubKey(RegistryPaths.TbtSettingsRegPath, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    if (registryKey != null)
                    {
                        var pValue = registryKey.GetValue(ApprovalLevel);
                        // A missing value leaves approval requiring admin. A value that is not an int
                        // makes the cast throw; the error is logged and the previous setting is kept.
                        DeviceManagementRequiresAdmin = (pValue == null || ((int) pValue != 1));
                    }
                }
            }
            catch (Exception ex)
            {
                EtwLogger.Log.ErrorTrace(ex);
            }
        }

        public bool NoControllers
        {
            get { return Controllers.Count < 1; }
        }

        public bool ControllersInSL0
        {
            // False when there are no controllers, so an empty system does not count as all
            // controllers being at security level 0.
            get { return !NoControllers && !HasNonSL0Controllers; }
        }
        public bool HasNonSL0Controllers
        {
            get { return Controllers.Any(c => c.SecurityLevel != ThunderBoltSecurityLevel.NoSecurity); }
        }

        public bool UpdatePorts()
        {
            EtwLogger.Log.DebugTrace("Updating ports");
            // With TestChanged set, the marks from the previous pass are kept, so devices marked
            // then survive the prune below.
            if (!wmi.TestChanged)
            {
                ResetDevicesUpdatedFromService();
            }
            var status = wmi.GetAllDevices(this);
            // Any device whose UpdatedFromService is still false after the query is dropped from
            // the flat list.
            RemoveDevicesNotUpdatedFromService();
            
            UpdateDisplayPortNumbers();
            return status;
        }

        public List<Settings> GetSettings()
        {
            EtwLogger.Log.DebugTrace("Get Settings");
            return wmi.GetSettings();
        }
        public void SetSettings(Settings settings)
        {
            wmi.SetSettings(settings);
            // Enumerating the filtered view visits only P2P devices, whose approval-mode
            // properties may change with the new settings.
            foreach (Device dev in P2PDevices)
            {
                dev.OnPropertyChanged("InApprovalMode");
                dev.OnPropertyChanged("InAutoApproveMode");
            }
        }

        public void UpdateControllerDetails()
        {
            EtwLogger.Log.DebugTrace("Get Controller Details");
            wmi.GetControllerDetails();
        }
        public void GetSwDetails()
        {
            Tuple<string,string> details = wmi.GetSwDetails();
           
            //1. Controller Driver version
            ControllerDriverVersion = details.Item1;
            //2. Thunderbolt Service version
            ServiceVersion = details.Item2;
        }

        public void UpdateSwDetails()
        {
            EtwLogger.Log.DebugTrace("Get SW Details");
           
            // Each lookup runs on its own background thread so a slow WMI or registry query does
            // not block the caller; the results land in the properties when each thread finishes.
            new Thread(() =>
                                      {
                                          Thread.CurrentThread.IsBackground = true;
                                          GetSwDetails();
                                      }).Start();

            // Get the tbtsysui version only if not determined yet
            if (PackageVersion == StringTable.LOADING)
            {
                new Thread(() =>
                                       {
                                           int tries = 0;
                                           // Reads the registry up to six times with no pause: one
                                           // read, then five more while tries++ < 5 counts from 0
                                           // to 4. It stops early at the first known version.
                                           do
                                           {
                                               Thread.CurrentThread.IsBackground = true;
                                               PackageVersion = GetSWPackageVersion();
                                               if (PackageVersion != StringTable.UNKNOWN)
                                               {
                                                   break;
                                               }
                                           }
                                           while (tries++ < 5);
                                       }).Start();
            }
            new Thread(() =>
                                    {
                                        Thread.CurrentThread.IsBackground = true;
                                        NetworkingDriverVersion = wmi.GetNetworkingDriverVersion();
                                    }).Start();
        }

        public string GetSWPackageVersion()
        {
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(ProductRegPath))
                {
                    // A missing key or DisplayVersion value throws here and is caught, so the
                    // caller gets the unknown text and may retry.
                    using (var subKey = key.OpenSubKey("{" + ProductId.Id + "}"))
                    {
                        return subKey.GetValue("DisplayVersion").ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                EtwLogger.Log.ErrorTrace(ex);
                return StringTable.UNKNOWN;
            }
        }
        public void UpdateDisplayPortNumbers()
        {
            foreach (var controller in Controllers)
            {
                uint number = 1;
                foreach (var port in controller.Ports)
                {
                    port.DisplayPortNumber = number++;
                }
            }
        }

        /// <summary>
        /// Clears every device's mark before a refresh, so only devices marked during the coming
        /// query survive the prune.
        /// </summary>
        private void ResetDevicesUpdatedFromService()
        {
            foreach (var d in Devices)
            {
                d.UpdatedFromService = false;
            }
        }

        private void RemoveDevicesNotUpdatedFromService()
        {
            // Iterates a copy, because removing items from the collection being enumerated would
            // throw.
            foreach (Device device in Devices.ToArray())
            {
                if (!device.UpdatedFromService)
                {
                    Devices.Remove(device);
                }
            }
        }

        public void ClearAllDevices()
        {
            Devices.Clear();
        }
        
        public void ClearAcl()
        {
            ACLEntries.Clear();
        }

        public void AddAcl(ACLEntry aclEntry)
        {
            ACLEntries.Add(aclEntry);
        }

        public void RemoveAcl(List<ACLEntry> aclList)
        {
            // Copying first lets aclList be ACLEntries itself without breaking the loop as entries
            // are removed.
            var entries = aclList.ToArray();
            foreach (var aclEntry in entries)
            {
                // Each entry is deleted in the system before it leaves the local list.
                aclEntry.RemoveEntry();
                ACLEntries.Remove(aclEntry);
            }
        }

        public void UpdateACL()
        {
            wmi.GetAllACLEntries(this);
        }

        public Controller FindController(string controllerId)
        {
            return Controllers.FirstOrDefault(controller => controller.ControllerId == controllerId);
        }

        public bool IsDeviceConnected(Device dv)
        {
            if (dv == null)
            {
                return false;
            }
            // The search goes through controllers and their ports, not the flat Devices list. The
            // result must be dv itself by ==, not just any device with the same UUID.
            var device = FindDevice(dv.UUID);
            return device != null && device == dv;
        }

        public Device FindDevice(string uuid)
        {
            // A null UUID returns no match straight away.
            if (uuid == null)
            {
                return null;
            }

            return Controllers.Select(controller => controller.FindDevice(uuid))
                              .FirstOrDefault(device => device != null);
        }

        public Controller UpdateOrCreateController(string controllerId, ControllerUpdater updater, int displayID, ManagementObject arg)
        {
            var controller = FindController(controllerId);
            if (controller == null)
            {
                // A new controller is filled by the updater before it is added, so observers of
                // Controllers first see it populated. Without an updater it is added with only its
                // id.
                controller = new Controller
                                 {
                                     ControllerId = controllerId,
                                 };
                if (updater != null)
                {
                    updater(controller, displayID, arg);
                }
                Controllers.Add(controller);
            }
            else if (updater != null)
            {
                updater(controller, displayID, arg);
            }

            return controller;
        }

        public List<Port> GetAllPorts()
        {
            List<Port> ports = new List<Port>();
            foreach (var controller in Controllers)
            {
                var conPorts = controller.Ports;
                // Every controller must already have Ports set, because AddRange rejects a null
                // collection.
                ports.AddRange(conPorts);
            }
            return ports;
        }

        public List<Device> GetAllDevices()
        {
            return Devices.ToList();
        }

        public bool IsDevicesApprovalRelevant
        {
            get { return Controllers.Any(controller => controller.IsDevicesApprovalRelevant); }
        }

        public bool IsComputersApprovalRelevant
        {
            get { return Controllers.Any(controller => controller.IsComputersApprovalRelevant); }
        }

        public void ConnectAllDevices(bool connect)
        {
            // Works on a snapshot copy of Devices. Each device gets the ConnectOnce mode together
            // with the requested tunneled state.
            var allDevices = GetAllDevices();
            foreach (var device in allDevices)
            {
                device.Tunneled = connect;
                device.ConnectionMode = ThunderBoltConnectionMode.ConnectOnce;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
