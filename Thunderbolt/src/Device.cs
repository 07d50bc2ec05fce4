/*
 * One device as the Thunderbolt service reports it (a WMI Device instance, read by DataStore).
 * The error and warning flags are bits of DeviceError and Warning. A device needs approval while it
 * has no error and is set to DontConnect, and the user is asked until the service records that he
 * was notified. ConnectionModeDefault is the mode the service held when the device was read.
 */
using System;
using Thunderbolt.Resources;

namespace Thunderbolt
{
    public class Device
    {
        public string UUID { get; set; }
        public DeviceType Type { get; set; }
        public string VendorName { get; set; }
        public string ModelName { get; set; }
        public string ComputerName { get; set; }
        public bool Tunneled { get; set; }
        public ThunderBoltConnectionMode ConnectionMode { get; set; }
        public ThunderBoltConnectionMode ConnectionModeDefault { get; set; }
        public ThunderBoltDevicePowerMode DevicePowerType { get; set; }
        public DeviceError Errors { get; set; }
        public Warning Warnings { get; set; }
        public UserNotified UserNotified { get; set; }

        public bool FirstDepthError
        {
            get { return (Errors & DeviceError.NotFirst) != 0; }
        }

        public bool NonCertError
        {
            get { return (Errors & DeviceError.NonCert) != 0; }
        }

        public bool NonSL2DeviceError
        {
            get { return (Errors & DeviceError.NonSL2Device) != 0; }
        }

        public bool NonCertifiedWarning
        {
            get { return (Warnings & Warning.NonCert) != 0; }
        }

        public bool FirstDepthWarning
        {
            get { return (Warnings & Warning.NotFirst) != 0; }
        }

        /// <summary>
        /// Only a device behind one the software rejected is out of the chain the user sees; a
        /// device with an error of its own is shown with that error, and one behind a device the
        /// user rejected can still be approved.
        /// </summary>
        public bool ApprovableDevice
        {
            get { return (Errors & DeviceError.BehindSWReject) == 0; }
        }

        public bool IsApprovalRelevant
        {
            get { return Errors == 0 && ConnectionMode == ThunderBoltConnectionMode.DontConnect; }
        }

        public bool IsApprovalNeeded
        {
            get { return IsApprovalRelevant && UserNotified == UserNotified.NotNotified; }
        }

        public bool HasErrorUserNotNotified
        {
            get { return Errors != 0 && UserNotified == UserNotified.NotNotified; }
        }

        /// <summary>
        /// A peer shows its computer name; a device shows "vendor, model", or whichever of the two
        /// it has.
        /// </summary>
        public string DeviceStringDesc
        {
            get
            {
                if (Type == DeviceType.P2P)
                    return ComputerName;
                if (string.IsNullOrEmpty(VendorName))
                    return ModelName;
                if (string.IsNullOrEmpty(ModelName))
                    return VendorName;
                return String.Format(StringTable.STRING_COMMA_STRING, VendorName, ModelName);
            }
        }
    }
}
