/*
 * Holds one approved-device entry as read from the system. Its display text and attachment state
 * are derived from the live controller and port tree, and it deletes itself through WMI by UUID.
 */
using System;

namespace Thunderbolt.Model
{
    public class ACLEntry
    {
        public string UUID { get; set; }
        public string VendorName { get; set; }
        public string ModelName { get; set; }
        public string ComputerName { get; set; }
        public uint SecurityLevel { get; set; }
        public DeviceType DeviceType { get; set; }
        public string DisplayName
        {
            get
            {
                // Computers (P2P) are shown by computer name; every other device type is shown by
                // model name.
                return DeviceType == DeviceType.P2P ? ComputerName : ModelName;
            }
        }

        public bool IsAttached
        {
            get
            {
                // This is looked up on every read, so the answer follows the current controller
                // and port tree rather than a stored flag.
                var devToFind = DataStore.Me.FindDevice(UUID);
                return devToFind != null;
            }
        }
        public string AttachedIcon
        {
            get
            {
                return IsAttached ? @"../Resources/device_connected.ico" : @"../Resources/device_disconnected.ico";
            }
        }

        public bool IsComputer
        {
            get { return DeviceType == DeviceType.P2P; }
        }

        public bool IsEP
        {
            get { return DeviceType == DeviceType.EP; }
        }
        private Wmi wmi = Wmi.Instance;
        
        public void RemoveEntry()
        {
            EtwLogger.Log.DebugTrace("Remove Entry: " + this.ToString());
            // Only the system entry is deleted here; DataStore.RemoveAcl also drops it from the
            // bound collection.
            wmi.DeleteACLEntry(UUID);
        }

        public override string ToString()
        {
            return String.Format("UUID: {0}, ModelName: {1}, ComputerName: {2}, DeviceType: {3}", UUID, ModelName, ComputerName,DeviceType);
        }
    }
}
