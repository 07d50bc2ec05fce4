/*
 * Holds one Thunderbolt device's port, UID, names, type bit flags, access level, power mode and
 * connection mode, and turns the type flags and access level into separate boolean properties. The
 * value constructor sets Port and UID first, because it then looks up the vendor and model names
 * for that port and UID in Wmi.ListDevices. The copy constructor rebuilds the derived flags from
 * the other instance's DeviceType and DeviceAccessLevel instead of copying them. Both constructors
 * pick ConnectionModeDefault from the access level. DetectDeviceErrorsAndWarnings must run after
 * the type flags are set, because it derives the error and warning flags from them.
 */
using System;

namespace Thunderbolt
{
    public class Thunderbolt_Device
    {
        /// <summary>
        /// Matches the outer index of Wmi.ListDevices. That index is one-based here, so port 1
        /// reads entry 0.
        /// </summary>
        private int                                     nPort;               // port number of device
        private string                                  strName;             // name of device
        /// <summary>
        /// Bit flags that are tested with &amp; to set CertifiedDevice, NonPciDevice, DockDevice,
        /// GpuDevice and RejectedByFwDevice.
        /// </summary>
        private ThunderBoltDeviceType                   eDeviceType;         // device type
        private bool                                    bCertifiedDevice;    // Device is certified by Win
        private bool                                    bNonCertifiedDeviceWarning; // not certified by Win warning
        /// <summary>
        /// This flag and the dock and GPU error flags are set only by DetectDeviceErrorsAndWarnings
        /// or copied by the copy constructor. Until then they keep the default false.
        /// </summary>
        private bool                                    bNonCertifiedDeviceError;  // not certified by Win error (based on SEMM level)
        private bool                                    bNonPciDevice;       // device is not of type PCI
        private bool                                    bDockDevice;         // device is a dock
        private bool                                    bDockDeviceError;    // dock rejected (based on SEMM level)
        private bool                                    bGpuDevice;          // device is a gpu
        private bool                                    bGpuDeviceError;     // gpu rejected (based on SEMM level)
        private bool                                    bNonFirstDeviceWarning;   // device device is not the first device (warning)

        private bool                                    bRejectedByFwDevice; // device rejected by Fw
        /// <summary>
        /// Each constructor turns this into the six booleans below. At most one of them is true,
        /// and all stay false for a value outside those six.
        /// </summary>
        private ThunderBoltDeviceAccessLevel            eDeviceAccessLevel;  // Access level of device
        private bool                                    bUnknown;
        private bool                                    bApproveNotRequired;
        private bool                                    bApproveRequired;
        private bool                                    bRejected;
        private bool                                    bApprovedNonAcl;
        private bool                                    bApprovedAcl;
        private ThunderBoltDevicePowerMode              eDevicePowerMode;    // Device power mode 
        private ThunderBoltConnectionMode               eConnectionMode;     // type of connection mode
        private ThunderBoltConnectionMode               eConnectionModeDefault; // device connection mode default - gets auto set based on
                                                                             // on the devic AccessLevel
        private string                                  sVendorName;
        private string                                  sModelName;
        private string                                  sStatus;
        private string                                  sPowerMode;

        /// <summary>
        /// Compared with Device.UID to find this device's entry in the Wmi list for its port.
        /// </summary>
        private uint                                    nUID;

        // Class copy constructor
        public Thunderbolt_Device( Thunderbolt_Device oldDevice )
        {
            // Names and UID are copied directly, so no Wmi lookup happens here.
            this.Port = oldDevice.Port;
            this.UID = oldDevice.UID;
            this.VendorName = oldDevice.VendorName;
            this.ModelName = oldDevice.ModelName;

            this.Name = oldDevice.Name;

            this.DeviceType = oldDevice.DeviceType;
            // The type-based flags are recomputed from DeviceType, so any value set directly
            // through a setter on the other instance is not carried over. The error and warning
            // flags, by contrast, are copied as they are.
            this.CertifiedDevice = ( this.DeviceType & ThunderBoltDeviceType.WinCert ) != 0 ? true : false;
            this.NonCertifiedDeviceWarning = oldDevice.NonCertifiedDeviceWarning;
            this.NonCertifiedDeviceError = oldDevice.NonCertifiedDeviceError;
            this.NonPciDevice = ( this.DeviceType & ThunderBoltDeviceType.NonPci ) != 0 ? true : false;
            this.DockDevice = ( this.DeviceType & ThunderBoltDeviceType.DockDevice ) != 0 ? true : false;
            this.DockDeviceError = oldDevice.DockDeviceError;
            this.GpuDevice = ( this.DeviceType & ThunderBoltDeviceType.GpuDevice ) != 0 ? true : false;
            this.GpuDeviceError = oldDevice.GpuDeviceError;
            this.NonFirstDeviceWarning = oldDevice.NonFirstDeviceWarning;
            this.GpuDevice = ( this.DeviceType & ThunderBoltDeviceType.GpuDevice ) != 0 ? true : false;
            this.RejectedByFwDevice = ( this.DeviceType & ThunderBoltDeviceType.RejectedFw ) != 0 ? true : false;

            this.DeviceAccessLevel = oldDevice.DeviceAccessLevel;
            // The six access-level flags are rederived from the copied level rather than copied.
            this.Unknown = this.DeviceAccessLevel == ThunderBoltDeviceAccessLevel.Unknown ? true : false;
            this.ApproveNotRequired = this.DeviceAccessLevel == ThunderBoltDeviceAccessLevel.ApproveNotRequired ? true : false;
            this.ApproveRequired = this.DeviceAccessLevel == ThunderBoltDeviceAccessLevel.ApproveRequired ? true : false;
            this.Rejected = this.DeviceAccessLevel == ThunderBoltDeviceAccessLevel.Rejected ? true : false;
            this.ApprovedNonAcl = this.DeviceAccessLevel == ThunderBoltDeviceAccessLevel.ApprovedNonAcl ? true : false;
            this.ApprovedAcl = this.DeviceAccessLevel == ThunderBoltDeviceAccessLevel.ApprovedAcl ? true : false;

            this.DevicePowerMode = oldDevice.DevicePowerMode;

            // Same mapping as in the value constructor. For example, an ApprovedAcl device gets
            // AlwaysConnect. For Unknown, ApproveNotRequired or Rejected, no branch runs and the
            // default keeps the enum's zero value.
            if ( this.ApproveRequired.Equals( true ) )
            {
                this.ConnectionModeDefault = ThunderBoltConnectionMode.DontConnect;
            }
            else if ( this.ApprovedNonAcl.Equals( true ) )
            {
                this.ConnectionModeDefault = ThunderBoltConnectionMode.ConnectOnce;
            }
            else if ( this.ApprovedAcl.Equals( true ) )
            {
                this.ConnectionModeDefault = ThunderBoltConnectionMode.AlwaysConnect;
            }

            // The current mode is copied rather than reset to ConnectionModeDefault, so a mode
            // chosen for the other instance survives the copy.
            this.ConnectionMode = oldDevice.ConnectionMode;

            this.Status = oldDevice.Status;
            this.PowerMode = oldDevice.PowerMode;
        }


        /// <summary>
        /// Builds a device from raw values. Port and UID must be assigned before the Wmi lookup
        /// further down, because the lookup uses both.
        /// </summary>
        public Thunderbolt_Device( int nPort, uint nUID, string sName, ThunderBoltDeviceType eDeviceType, ThunderBoltDeviceAccessLevel eDeviceAccessLevel,
            ThunderBoltDevicePowerMode eDevicePowerMode, ThunderBoltConnectionMode eConnectionMode )
        {
            this.Port = nPort;
            this.UID = nUID;
            this.Name = sName;

            this.DeviceType = eDeviceType;
            // Each flag is true when its bit is set in DeviceType. A type with both the DockDevice
            // and GpuDevice bits sets both flags.
            this.CertifiedDevice = ( this.DeviceType & ThunderBoltDeviceType.WinCert ) != 0 ? true : false;
            this.NonPciDevice = ( this.DeviceType & ThunderBoltDeviceType.NonPci ) != 0 ? true : false; ;
            this.DockDevice = ( this.DeviceType & ThunderBoltDeviceType.DockDevice ) != 0 ? true : false;
            this.GpuDevice = ( this.DeviceType & ThunderBoltDeviceType.GpuDevice ) != 0 ? true : false; ;
            this.RejectedByFwDevice = ( this.DeviceType & ThunderBoltDeviceType.RejectedFw ) != 0 ? true : false;

            this.DeviceAccessLevel = eDeviceAccessLevel;
            this.Unknown = this.DeviceAccessLevel == ThunderBoltDeviceAccessLevel.Unknown ? true : false;
            this.ApproveNotRequired = this.DeviceAccessLevel == ThunderBoltDeviceAccessLevel.ApproveNotRequired ? true : false;
            this.ApproveRequired = this.DeviceAccessLevel == ThunderBoltDeviceAccessLevel.ApproveRequired ? true : false;
            this.Rejected = this.DeviceAccessLevel == ThunderBoltDeviceAccessLevel.Rejected ? true : false;
            this.ApprovedNonAcl = this.DeviceAccessLevel == ThunderBoltDeviceAccessLevel.ApprovedNonAcl ? true : false;
            this.ApprovedAcl = this.DeviceAccessLevel == ThunderBoltDeviceAccessLevel.ApprovedAcl ? true : false;

            this.DevicePowerMode = eDevicePowerMode;

            // Picks the default connection mode from the access level: ApproveRequired gives
            // DontConnect, ApprovedNonAcl gives ConnectOnce, and ApprovedAcl gives AlwaysConnect.
            // Any other level leaves the field at its zero value.
            if ( this.ApproveRequired.Equals( true ) )
            {
                this.ConnectionModeDefault = ThunderBoltConnectionMode.DontConnect;
            }
            else if ( this.ApprovedNonAcl.Equals( true ) )
            {
                this.ConnectionModeDefault = ThunderBoltConnectionMode.ConnectOnce;
            }
            else if ( this.ApprovedAcl.Equals( true ) )
            {
                this.ConnectionModeDefault = ThunderBoltConnectionMode.AlwaysConnect;
            }

            // The given mode is kept as is and is not checked against ConnectionModeDefault.
            this.ConnectionMode = eConnectionMode;

            // Runs after Port and UID are assigned, because the lookup indexes by Port and matches
            // on UID.
            this.GetExtendedDeviceInformation();


            // The error and warning flags are not computed here. They stay false until
            // DetectDeviceErrorsAndWarnings is called.
            this.NonFirstDeviceWarning = false ;

        } //- end of method Thunderbolt_Device()


        /// <summary>
        /// Resets the four error and warning flags, then sets them again from CertifiedDevice,
        /// RejectedByFwDevice, DockDevice and GpuDevice. Because of the reset, repeated calls leave
        /// no stale true values. For example, an uncertified dock that firmware rejected ends with
        /// NonCertifiedDeviceError and DockDeviceError true and NonCertifiedDeviceWarning false.
        /// </summary>
        public void DetectDeviceErrorsAndWarnings()
        {
            this.NonCertifiedDeviceError = false;
            this.NonCertifiedDeviceWarning = false;
            this.DockDeviceError = false;
            this.GpuDeviceError = false;

            // An uncertified device gets exactly one of the two flags: an error if firmware
            // rejected it, otherwise a warning. A certified device gets neither.
            if ( !this.CertifiedDevice )
            {
                if ( this.RejectedByFwDevice )
                {
                    this.NonCertifiedDeviceError = true;
                }
                else
                {
                    this.NonCertifiedDeviceWarning = true;
                }
            }

            // This check does not depend on certification, so a certified dock that firmware
            // rejected still gets DockDeviceError.
            if ( this.RejectedByFwDevice && this.DockDevice )
            {
                this.DockDeviceError = true;
            }

            // Works the same way as the dock check. A device that is both dock and GPU and
            // rejected by firmware gets both errors.
            if ( this.RejectedByFwDevice && this.GpuDevice )
            {
                this.GpuDeviceError = true;
            }

        } //- end method  DetectDeviceErrorsAndWarnings


        /// <summary>
        /// Scans every Device listed for this port and copies the vendor and model names of the one
        /// whose UID matches. The loop does not stop at a match, so with duplicate UIDs the last
        /// entry wins. With no match, the names keep their earlier values.
        /// </summary>
        private bool GetExtendedDeviceInformation()
        {
            bool bSuccess = true;

            // We need to get device model name and manufacturer name
            foreach ( Device dev in Wmi.ListDevices[ this.Port - 1 ] )
            {
                // UID is unique only within the port's list that is being searched, not across
                // ports.
                if ( dev.UID == this.UID )
                {
                    this.VendorName = dev.DeviceData.VendorName;
                    this.ModelName = dev.DeviceData.ModelName;
                }
            }

            return bSuccess;

        } //- end of method GetExtendedDeviceInformation()


        public string VendorName
        {
            get { return sVendorName; }
            set { sVendorName = value; }
        }

        public string ModelName
        {
            get { return sModelName; }
            set { sModelName = value; }
        }

        public string Status
        {
            get { return sStatus; }
            set { sStatus = value; }
        }

        public string PowerMode
        {
            get { return sPowerMode; }
            set { sPowerMode = value; }
        }

        /// <summary>
        /// Setting DeviceType after construction does not update the derived type flags. They
        /// change only through their own setters or through the constructors.
        /// </summary>
        public ThunderBoltDeviceType DeviceType
        {
            get { return eDeviceType; }
            set { eDeviceType = value; }
        }

        public bool CertifiedDevice
        {
            get { return bCertifiedDevice; }
            set { bCertifiedDevice = value; }
        }


        public bool NonCertifiedDeviceWarning
        {
            get { return bNonCertifiedDeviceWarning; }
            set { bNonCertifiedDeviceWarning = value; }
        }


        public bool NonCertifiedDeviceError
        {
            get { return bNonCertifiedDeviceError; }
            set { bNonCertifiedDeviceError = value; }
        }


        public bool NonPciDevice
        {
            get { return bNonPciDevice; }
            set { bNonPciDevice = value; }
        }


        public bool DockDevice
        {
            get { return bDockDevice; }
            set { bDockDevice = value; }
        }


        public bool DockDeviceError
        {
            get { return bDockDeviceError; }
            set { bDockDeviceError = value; }
        }


        public bool GpuDevice
        {
            get { return bGpuDevice; }
            set { bGpuDevice = value; }
        }


        public bool GpuDeviceError
        {
            get { return bGpuDeviceError; }
            set { bGpuDeviceError = value; }
        }


        public bool NonFirstDeviceWarning
        {
            get { return bNonFirstDeviceWarning; }
            set { bNonFirstDeviceWarning = value; }
        }

        public bool RejectedByFwDevice
        {
            get { return bRejectedByFwDevice; }
            set { bRejectedByFwDevice = value; }
        }

        /// <summary>
        /// Setting this after construction leaves the six access-level booleans and
        /// ConnectionModeDefault unchanged.
        /// </summary>
        public ThunderBoltDeviceAccessLevel DeviceAccessLevel
        {
            get { return eDeviceAccessLevel; }
            set { eDeviceAccessLevel = value; }
        }


        public bool Unknown
        {
            get { return bUnknown; }
            set { bUnknown = value; }
        }


        public bool ApproveNotRequired
        {
            get { return bApproveNotRequired; }
            set { bApproveNotRequired = value; }
        }


        public bool ApproveRequired
        {
            get { return bApproveRequired; }
            set { bApproveRequired = value; }
        }


        public bool Rejected
        {
            get { return bRejected; }
            set { bRejected = value; }
        }


        public bool ApprovedNonAcl
        {
            get { return bApprovedNonAcl; }
            set { bApprovedNonAcl = value; }
        }


        public bool ApprovedAcl
        {
            get { return bApprovedAcl; }
            set { bApprovedAcl = value; }
        }


        public ThunderBoltDevicePowerMode DevicePowerMode
        {
            get { return eDevicePowerMode; }
            set { eDevicePowerMode = value; }
        }


        /// <summary>
        /// The mode actually in effect. It can differ from ConnectionModeDefault, which only
        /// reflects the access level at construction.
        /// </summary>
        public ThunderBoltConnectionMode ConnectionMode
        {
            get { return eConnectionMode; }
            set { eConnectionMode = value; }
        }


        /// <summary>
        /// Derived from the access level at construction and copy time. The setter allows it to be
        /// overridden without any check.
        /// </summary>
        public ThunderBoltConnectionMode ConnectionModeDefault
        {
            get { return eConnectionModeDefault; }
            set { eConnectionModeDefault = value; }
        }

        public string Name
        {
            get { return strName; }
            set { strName = value; }
        }


        /// <summary>
        /// Used as a one-based index into Wmi.ListDevices during construction. Changing it later
        /// does not repeat the lookup.
        /// </summary>
        public int Port
        {
            get { return nPort; }
            set { nPort = value; }
        }


        /// <summary>
        /// Used only at construction to match this device against the Wmi device list. Changing it
        /// later does not refresh VendorName or ModelName.
        /// </summary>
        public uint UID
        {
            get { return nUID; }
            set { nUID = value; }
        }
        
    } //- end of class
} //- end of namespace
