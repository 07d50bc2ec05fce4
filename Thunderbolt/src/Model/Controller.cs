/*
 * Models one controller: its versions, generation, power and safe-mode state, security level, and
 * an ordered collection of ports that hold the attached devices. UpdatePorts first builds the
 * ports from a WMI enumeration and later refreshes them in place, while FindOrCreatePort adds them
 * one at a time; both keep the ports ordered by Index. Device lookups and the approval-relevance
 * flags fan out across the ports, and DataStore reaches devices through these lookups. Changes to
 * power, safe mode and the port collection notify bindings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management;
using Thunderbolt.Resources;

namespace Thunderbolt.Model
{
    public class Controller : INotifyPropertyChanged
    {
        private string _nvmVersion;
        private int id;
        private bool poweredOn;
        private bool safeMode;

        private ObservableCollection<Port> _ports;

        public string DeviceId
        {
            get { return Wmi.RetrieveDeviceId(ControllerId); }
        }

        static string LocalizedVersion(string version)
        {
            // The system reports a missing version as the literal N/A, which is replaced by the
            // localized text when it is stored.
            if (version == "N/A")
                return StringTable.NOT_APPLICABLE;
            return version;
        }

        public string NvmVersion
        {
            get
            {
                return _nvmVersion;
            }
            set
            {
                _nvmVersion = LocalizedVersion(value);
            }
        }

        public uint Generation { get; set; }
        private string tbtGeneration = StringTable.UNKNOWN;
        /// <summary>
        /// This string is independent of Generation. It maps 1, 2 and 3 to product names, stores
        /// any other value unchanged, and starts as the unknown text.
        /// </summary>
        public string TbtGeneration
        {
            get { return tbtGeneration; }
            set
            {
                switch (value)
                {
                    case "1":
                        tbtGeneration = "Thunderbolt";
                        break;
                    case "2":
                        tbtGeneration = "Thunderbolt 2";
                        break;
                    case "3":
                        tbtGeneration = "Thunderbolt 3";
                        break;
                    default:
                        tbtGeneration = value;
                        break;
                }
            }
        }

        public int DisplayID
        {
            // The getter adds one to the stored zero-based id, but the setter stores its value as
            // given. So setting 0 reads back as 1, and assigning DisplayID to itself shifts it up
            // by one.
            get { return id + 1; }
            set { id = value; }
        }

        public bool PoweredOn
        {
            get { return poweredOn; }
            set { poweredOn = value; OnPropertyChanged("PoweredOn"); }
        }

        public bool SafeMode
        {
            get { return safeMode; }
            set { safeMode = value; OnPropertyChanged("SafeMode"); }
        }
        public bool SupportsExGpu { get; set; }

        public bool NotSafeMode
        {
            get { return !safeMode; }
        }

        public string SafeModeToString
        {
            get { return SafeMode ? "Safe Mode" : "Normal Mode"; }
        }

        public uint NumOfPorts { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string info)
        {
            var temp = PropertyChanged;
            if (temp != null)
            {
                // The event always carries a null property name, which bindings treat as every
                // property having changed. This also refreshes dependent values such as
                // NotSafeMode and SafeModeToString.
                temp(this, new PropertyChangedEventArgs(null));
            }
        }

        public string ControllerId { get; set; }

        public ObservableCollection<Port> Ports
        {
            get { return _ports; }
            set
            {
                _ports = value;
                OnPropertyChanged("Ports");
            }
        }
        public ThunderBoltSecurityLevel SecurityLevel { get; set; }

        public Controller()
        {
            SecurityLevel = ThunderBoltSecurityLevel.Unknown;
            Ports = new ObservableCollection<Port>();
        }

        public Port FindPort(uint controllerPortNumber)
        {
            // Matches on the raw Index, not the display number. Ports must already be set, and
            // null is returned when nothing matches.
            return Ports.FirstOrDefault(port => port.Index == controllerPortNumber);
        }

        internal void UpdatePorts()
        {
            // WQL string literals use backslash as an escape character, so each backslash in the
            // controller id is doubled before it goes into the filter.
            using (var searcher = WMIUtils.GetEnumeration(WMIConsts.Port.Path,
                                 string.Format("{0}='{1}'", WMIConsts.Port.ControllerId, ControllerId.Replace(@"\", @"\\")),
                                 "",
                                 5))
            {
                // Sorting by Index keeps Ports built below in Index order.
                var relevantPorts = searcher.Get().Cast<ManagementBaseObject>().OrderBy(obj => obj[WMIConsts.Port.Index]).ToList();

                // Ports are built only once; later calls keep the same Port objects and only
                // refresh their flags.
                if (Ports == null || Ports.Count == 0)
                {
                    //Initialize, according to firmware update port entry can be missing
                    Ports = new ObservableCollection<Port>(relevantPorts.Select(port => new Port(this)
                                                                                             {
                                                                                                 InstanceName = (string)port[WMIConsts.Port.InstanceName],
                                                                                                 Index = (byte)port[WMIConsts.Port.Index]
                                                                                             }));
                }

                for (int i = 0; i < Ports.Count; i++)
                {
                    // Pairing is by Index: each Port takes the flags of the query entry with the
                    // same Index, and a Port whose entry is missing keeps its flags.
                    var relevantPort = relevantPorts.FirstOrDefault(obj => (byte)obj[WMIConsts.Port.Index] == Ports[i].Index);
                    if (relevantPort == null)
                        continue;
                    Ports[i].UserNotified = (UserNotified)relevantPort[WMIConsts.Port.UserNotified];
                    Ports[i].Warnings = (Port.Warning)relevantPort[WMIConsts.Port.Warnings];
                }
            }
        }

        private void AddPort(Port port)
        {
            //Insert sorted by Controller ID
            for (int i = 0; i < Ports.Count; i++)
            {
                // Inserts before the first port with a higher Index, so existing indexes 1 and 3
                // plus a new 2 give 1, 2, 3. A new highest Index is appended.
                if (Ports[i].Index > port.Index)
                {
                    Ports.Insert(i, port);
                    return;
                }
            }
            Ports.Add(port);
        }

        /// <summary>
        /// Searches for the requested port. If not found, creates a new port instance.
        /// Note that this method does not query WMI.
        /// </summary>
        public Port FindOrCreatePort(uint controllerPortNumber)
        {
            var port = FindPort(controllerPortNumber);
            if (port == null)
            {
                // Only Index is set here, from the port number cast to a byte.
                port = new Port(this) { Index = (byte)controllerPortNumber };
                AddPort(port);
            }
            return port;
        }

        public Device FindDevice(string uuid)
        {
            // Returns the first match in port order, or null when no port holds the UUID.
            return Ports.Select(port => port.FindDevice(uuid))
                       .FirstOrDefault(device => device != null);
        }

        public bool IsDevicesApprovalRelevant
        {
            get { return Ports.Any(port => port.IsDevicesApprovalRelevant); }
        }
        public bool IsComputersApprovalRelevant
        {
            get { return Ports.Any(port => port.IsComputersApprovalRelevant); }
        }

        public void RemovePort(Port port)
        {
            Ports.Remove(port);
        }

        public bool InApprovalMode
        {
            get
            {
                // Only the ID-based and key-challenge levels count as approval modes.
                return
                        SecurityLevel == ThunderBoltSecurityLevel.IDBased ||
                        SecurityLevel == ThunderBoltSecurityLevel.KeyChallengeBased;
            }
        }

        public string DisplaySecurityLevel
        {
            get
            {
                switch (SecurityLevel)
                {
                    case ThunderBoltSecurityLevel.NoSecurity:
                        return StringTable.SL0;
                    case ThunderBoltSecurityLevel.IDBased:
                        return StringTable.SL1;
                    case ThunderBoltSecurityLevel.KeyChallengeBased:
                        return StringTable.SL2;
                    case ThunderBoltSecurityLevel.DPOnly:
                        // The display-port-only level has a separate text for Generation 3 and
                        // later.
                        if (Generation >= 3)
                            return StringTable.SL3v2;
                        return StringTable.SL3;
                    case ThunderBoltSecurityLevel.UsbFirstDepthOnly:
                        return StringTable.SL4;
                    default:
                        // Unknown, or any other level, shows as an empty string.
                        return string.Empty;
                }
            }
        }

        public string DisplayName
        {
            get
            {
                return String.Format(StringTable.CONTROLLER_NAME, DisplayID);
            }
        }

        public override string ToString()
        {
            // Reports the stored NumOfPorts, not the number of entries in Ports.
            return String.Format("Controller {0}: NVM: {1}, PoweredOn: {2}, Ports: {3}, SecurityLevel: {4}, SafeMode: {5}, SupportsExGpu: {6}",
                                 DisplayID,
                                 NvmVersion,
                                 poweredOn,
                                 NumOfPorts,
                                 DisplaySecurityLevel,
                                 SafeMode,
                                 SupportsExGpu);
        }

    }
}
