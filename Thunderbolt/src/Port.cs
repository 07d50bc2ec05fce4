/*
 * One Thunderbolt port (0-based PortNum) with its device chain keyed by depth (0-based) and the peer
 * computer at its end, if any. A copy owns its chain dictionary, so removing or adding devices in
 * a copy leaves the original as it was. ComparePorts finds the first depth at which two chains
 * differ: for the tree every shown state counts, for approval only what decides approval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thunderbolt.Resources;

namespace Thunderbolt
{
    public class Port
    {
        public uint PortNum { get; private set; }
        public SortedDictionary<uint, Device> Devices { get; private set; }
        public Device P2PDevice { get; set; }

        public Port(uint portNum)
        {
            PortNum = portNum;
            Devices = new SortedDictionary<uint, Device>();
        }

        public Port(Port other)
        {
            PortNum = other.PortNum;
            Devices = new SortedDictionary<uint, Device>(other.Devices);
            P2PDevice = other.P2PDevice;
        }

        /// <summary>
        /// Returns true when the chains match, with changedDepth -1; otherwise false with the first
        /// depth that differs. A null port counts as an empty one. The peer is not compared.
        /// </summary>
        public bool ComparePorts(Port other, bool approval, out int changedDepth)
        {
            SortedDictionary<uint, Device> otherDevices = (other == null) ? new SortedDictionary<uint, Device>() : other.Devices;
            foreach (uint depth in Devices.Keys.Union(otherDevices.Keys).OrderBy(k => k))
            {
                Device d1, d2;
                if (!Devices.TryGetValue(depth, out d1) || !otherDevices.TryGetValue(depth, out d2) ||
                    d1.UUID != d2.UUID || d1.Type != d2.Type || d1.Errors != d2.Errors ||
                    (approval && d1.UserNotified != d2.UserNotified) ||
                    (!approval && (d1.Warnings != d2.Warnings || d1.ConnectionMode != d2.ConnectionMode ||
                                   d1.Tunneled != d2.Tunneled || d1.DevicePowerType != d2.DevicePowerType)))
                {
                    changedDepth = (int)depth;
                    return false;
                }
            }
            changedDepth = -1;
            return true;
        }

        public bool IsDevicesApprovalRelevant
        {
            get { return Devices.Values.Any(d => d.IsApprovalRelevant); }
        }

        public bool IsComputersApprovalRelevant
        {
            get { return P2PDevice != null && P2PDevice.IsApprovalRelevant; }
        }

        public bool IsDevicesApprovalNeeded
        {
            get { return Devices.Values.Any(d => d.IsApprovalNeeded); }
        }

        public bool IsP2PDeviceApprovalNeeded
        {
            get { return P2PDevice != null && P2PDevice.IsApprovalNeeded; }
        }

        public bool IsApprovalNeededFromDepth(int depth)
        {
            return Devices.Any(kvp => kvp.Key >= depth && kvp.Value.IsApprovalNeeded);
        }

        /// <summary>
        /// One line per error text, in chain order, for the devices whose error the user was not
        /// told of; empty when there is none.
        /// </summary>
        public string ErrorToDisplay
        {
            get
            {
                return string.Join(Environment.NewLine, Devices.Values.Where(d => d.HasErrorUserNotNotified).Select(d => ErrorText(d.Errors)).Distinct());
            }
        }

        private static string ErrorText(DeviceError errors)
        {
            if ((errors & DeviceError.NonCert) != 0)
                return StringTable.ERROR_CHAIN_DEVICE_ERROR_NO_CERT;
            if ((errors & (DeviceError.NotFirst | DeviceError.DockNotFirst)) != 0)
                return StringTable.ERROR_CHAIN_DEVICE_ERROR;
            if ((errors & DeviceError.NonSL2Device) != 0)
                return StringTable.ERROR_CHAIN_DEVICE_ERROR_SECURITY_LEVEL;
            if ((errors & DeviceError.BehindSWReject) != 0)
                return StringTable.ERROR_CHAIN_DEVICE_SW_REJECTED;
            return StringTable.ERROR_CHAIN_DEVICE_REJECTED;
        }

        public void ClearDevices()
        {
            Devices.Clear();
            P2PDevice = null;
        }

        public Device GetDevice(string uuid)
        {
            if (P2PDevice != null && P2PDevice.UUID == uuid)
                return P2PDevice;
            return Devices.Values.FirstOrDefault(d => d.UUID == uuid);
        }

        public bool ContainsDevice(string uuid)
        {
            return GetDevice(uuid) != null;
        }
    }
}
