/*
 * One approved-device entry (a WMI AclEntry instance). An entry without a model is a computer
 * (peer) entry; any other is a device.
 */
namespace Thunderbolt
{
    public class ACLEntry
    {
        public string UUID { get; set; }
        public string Vendor { get; set; }
        public string Model { get; set; }
        public string ComputerName { get; set; }

        public bool IsComputer
        {
            get { return string.IsNullOrEmpty(Model); }
        }

        public bool IsEP
        {
            get { return !IsComputer; }
        }
    }
}
