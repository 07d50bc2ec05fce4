/*
 * Keeps what the Windows Forms program shows: the two ports with their device chains as last read
 * from the service, the approved-device entries, and whether managing devices needs admin rights.
 * UpdatePorts builds new ports from the WMI Device instances and swaps them in whole, so a reader
 * on another thread sees either the old ports or the new ones.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Thunderbolt.Model;

namespace Thunderbolt
{
    public class DataStore
    {
        private const uint MAX_HOST_PORTS = 2;
        private static readonly object instanceLock = new object();
        private static DataStore dataStoreInstance;

        /// <summary>
        /// Set at start from the ApprovalLevel registry value; stays true unless that value is 1.
        /// </summary>
        public bool deviceManagementRequiresAdmin = true;
        private List<Port> ports = new List<Port>();
        private List<ACLEntry> aclEntries = new List<ACLEntry>();

        public static DataStore Me
        {
            get
            {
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

        /// <summary>
        /// A peer goes to its port's P2PDevice; a device goes into the chain at its position less
        /// one (the service counts from 1). A failed query leaves both ports empty.
        /// </summary>
        public void UpdatePorts()
        {
            List<Port> newPorts = new List<Port>();
            for (uint i = 0; i < MAX_HOST_PORTS; i++)
                newPorts.Add(new Port(i));

            int count;
            string error;
            ManagementObjectCollection devicesObj = WMIUtils.GetEnumeration(WMIConsts.Device.Path, out count, null, null, 5, out error);
            Logger.Instance.WriteLog("Getting devices. Count: " + count);
            if (devicesObj != null)
            {
                foreach (ManagementObject obj in devicesObj)
                {
                    uint portNum = (uint)obj[WMIConsts.Device.Fields.PortNum];
                    if (portNum >= MAX_HOST_PORTS)
                        continue;
                    Device device = new Device()
                    {
                        UUID = (string)obj[WMIConsts.Device.Fields.UUID],
                        Type = (DeviceType)(uint)obj[WMIConsts.Device.Fields.DeviceType],
                        VendorName = (string)obj[WMIConsts.Device.Fields.Vendor],
                        ModelName = (string)obj[WMIConsts.Device.Fields.Model],
                        ComputerName = (string)obj[WMIConsts.Device.Fields.ComputerName],
                        Tunneled = (bool)obj[WMIConsts.Device.Fields.IsTunneled],
                        ConnectionMode = (ThunderBoltConnectionMode)(uint)obj[WMIConsts.Device.Fields.DeviceState],
                        ConnectionModeDefault = (ThunderBoltConnectionMode)(uint)obj[WMIConsts.Device.Fields.DeviceState],
                        DevicePowerType = (ThunderBoltDevicePowerMode)(uint)obj[WMIConsts.Device.Fields.DevicePower],
                        Errors = (DeviceError)(byte)obj[WMIConsts.Device.Fields.Errors],
                        Warnings = (Warning)(byte)obj[WMIConsts.Device.Fields.Warnings],
                        UserNotified = (UserNotified)(byte)obj[WMIConsts.Device.Fields.UserNotified]
                    };
                    if (device.Type == DeviceType.P2P)
                        newPorts[(int)portNum].P2PDevice = device;
                    else
                        newPorts[(int)portNum].Devices[(uint)obj[WMIConsts.Device.Fields.PositionInChain] - 1] = device;
                }
            }
            else
            {
                Logger.Instance.WriteLog("Getting devices failed: " + error);
            }
            ports = newPorts;
        }

        public IEnumerable<Port> GetPorts()
        {
            return ports;
        }

        /// <summary>
        /// Throws when the port is not there, for example after ClearPorts.
        /// </summary>
        public Port GetPort(uint portNum)
        {
            return ports.First(p => p.PortNum == portNum);
        }

        public void ClearPorts()
        {
            ports = new List<Port>();
        }

        public void UpdateACL()
        {
            List<ACLEntry> entries = new List<ACLEntry>();
            int count;
            string error;
            ManagementObjectCollection aclObj = WMIUtils.GetEnumeration(WMIConsts.ACLEntry.Path, out count, null, null, 5, out error);
            if (aclObj != null)
            {
                foreach (ManagementObject obj in aclObj)
                {
                    entries.Add(new ACLEntry()
                    {
                        UUID = (string)obj[WMIConsts.ACLEntry.Fields.UUID],
                        Vendor = (string)obj[WMIConsts.ACLEntry.Fields.Vendor],
                        Model = (string)obj[WMIConsts.ACLEntry.Fields.Model],
                        ComputerName = (string)obj[WMIConsts.ACLEntry.Fields.ComputerName]
                    });
                }
            }
            aclEntries = entries;
        }

        public IEnumerable<ACLEntry> GetACLEntries()
        {
            return aclEntries;
        }

        /// <summary>
        /// Only the ID-based and key-challenge security levels ask the user to approve devices.
        /// </summary>
        public bool InApprovalMode
        {
            get
            {
                TbtControllerDetails details = Wmi.GetControllerDetails();
                return details != null && (details.SecurityLevel == ThunderBoltSecurityLevel.IDBased ||
                                           details.SecurityLevel == ThunderBoltSecurityLevel.KeyChallengeBased);
            }
        }
    }
}
