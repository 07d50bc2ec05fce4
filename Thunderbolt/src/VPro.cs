namespace Thunderbolt
{
  public class ThunderboltDevice
  {
    #region Constructor
    public ThunderboltDevice(ThunderboltDevice oldDevice)
    {
      Port                     = oldDevice.Port;
      UID                      = oldDevice.UID;
      VendorName               = oldDevice.VendorName;
      ModelName                = oldDevice.ModelName;
      Name                     = oldDevice.Name;
      DeviceType               = oldDevice.DeviceType;
      CertifiedDevice          = (DeviceType & ThunderBoltDeviceType.WinCert) != 0 ? true : false;
      NonCertifiedDeviceWarning = oldDevice.NonCertifiedDeviceWarning;
      NonCertifiedDeviceError  = oldDevice.NonCertifiedDeviceError;
      NonPciDevice             = (DeviceType & ThunderBoltDeviceType.NonPci) != 0 ? true : false;
      DockDevice               = (DeviceType & ThunderBoltDeviceType.DockDevice) != 0 ? true : false;
      DockDeviceError          = oldDevice.DockDeviceError;
      GpuDevice                = (DeviceType & ThunderBoltDeviceType.GpuDevice) != 0 ? true : false;
      GpuDeviceError           = oldDevice.GpuDeviceError;
      NonFirstDeviceWarning    = oldDevice.NonFirstDeviceWarning;
      GpuDevice                = (DeviceType & ThunderBoltDeviceType.GpuDevice) != 0 ? true : false;
      RejectedByFwDevice       = (DeviceType & ThunderBoltDeviceType.RejectedFw) != 0 ? true : false;
      DeviceAccessLevel        = oldDevice.DeviceAccessLevel;
      Unknown                  = DeviceAccessLevel == ThunderBoltDeviceAccessLevel.Unknown        ? true : false;
      ApproveNotRequired       = DeviceAccessLevel == ThunderBoltDeviceAccessLevel.ApproveNotRequired ? true : false;
      ApproveRequired          = DeviceAccessLevel == ThunderBoltDeviceAccessLevel.ApproveRequired ? true : false;
      Rejected                 = DeviceAccessLevel == ThunderBoltDeviceAccessLevel.Rejected ? true : false;
      ApprovedNonAcl           = DeviceAccessLevel == ThunderBoltDeviceAccessLevel.ApprovedNonAcl ? true : false;
      ApprovedAcl              = DeviceAccessLevel == ThunderBoltDeviceAccessLevel.ApprovedAcl ? true : false;
      DevicePowerMode    = oldDevice.DevicePowerMode;
      if (ApproveRequired == true)
        ConnectionModeDefault = ThunderBoltConnectionMode.DontConnect;
      else if (ApprovedNonAcl == true)
        ConnectionModeDefault = ThunderBoltConnectionMode.ConnectOnce;
      else if (ApprovedAcl == true)
        ConnectionModeDefault = ThunderBoltConnectionMode.AlwaysConnect;
      ConnectionMode           = oldDevice.ConnectionMode;
      Status                   = oldDevice.Status;
      PowerMode                = oldDevice.PowerMode;
    }
    //---------
    public ThunderboltDevice(int nPort, uint nUID, string sName, 
                            ThunderBoltDeviceType eDeviceType, ThunderBoltDeviceAccessLevel eDeviceAccessLevel,
                            ThunderBoltDevicePowerMode eDevicePowerMode, ThunderBoltConnectionMode eConnectionMode)
    {
      Port                = nPort;
      UID                 = nUID;
      Name                = sName;
      DeviceType          = eDeviceType;
      CertifiedDevice     = (DeviceType & ThunderBoltDeviceType.WinCert) != 0 ? true : false;
      NonPciDevice        = (DeviceType & ThunderBoltDeviceType.NonPci) != 0 ? true : false;
      DockDevice          = (DeviceType & ThunderBoltDeviceType.DockDevice) != 0 ? true : false;
      GpuDevice           = (DeviceType & ThunderBoltDeviceType.GpuDevice) != 0 ? true : false;
      RejectedByFwDevice  = (DeviceType & ThunderBoltDeviceType.RejectedFw) != 0 ? true : false;
      DeviceAccessLevel   = eDeviceAccessLevel;
      Unknown             = DeviceAccessLevel == ThunderBoltDeviceAccessLevel.Unknown        ? true : false;
      ApproveNotRequired  = DeviceAccessLevel == ThunderBoltDeviceAccessLevel.ApproveNotRequired ? true : false;
      ApproveRequired     = DeviceAccessLevel == ThunderBoltDeviceAccessLevel.ApproveRequired ? true : false;
      Rejected            = DeviceAccessLevel == ThunderBoltDeviceAccessLevel.Rejected ? true : false;
      ApprovedNonAcl      = DeviceAccessLevel == ThunderBoltDeviceAccessLevel.ApprovedNonAcl ? true : false;
      ApprovedAcl         = DeviceAccessLevel == ThunderBoltDeviceAccessLevel.ApprovedAcl ? true : false;
      DevicePowerMode     = eDevicePowerMode;
      if (ApproveRequired == true)
        ConnectionModeDefault = ThunderBoltConnectionMode.DontConnect;
      else if (ApprovedNonAcl == true)
        ConnectionModeDefault = ThunderBoltConnectionMode.ConnectOnce;
      else if (ApprovedAcl == true)
        ConnectionModeDefault = ThunderBoltConnectionMode.AlwaysConnect;
      ConnectionMode      = eConnectionMode;
      GetExtendedDeviceInformation();
      NonFirstDeviceWarning = false;
    }
    #endregion
    //---------
    #region ThunderboltDevice class functions
    public void DetectDeviceErrorsAndWarnings()
    {
      NonCertifiedDeviceError = NonCertifiedDeviceWarning = false;
      DockDeviceError = GpuDeviceError = false;
    
      if (!CertifiedDevice)
      {
        if (RejectedByFwDevice)
          NonCertifiedDeviceError = true;
        else
          NonCertifiedDeviceWarning = true;
      }
      if ((RejectedByFwDevice) && (DockDevice))
        DockDeviceError = true;
      if ((RejectedByFwDevice) && (GpuDevice))
        GpuDeviceError = true;
    }
    //---------
    private void GetExtendedDeviceInformation()
    {
      foreach (var wmiDevice in Wmi.ListDevices[Port - 1])
      {
        if (wmiDevice.UID == UID)
        {
          VendorName = wmiDevice.DeviceData.VendorName;
          ModelName = wmiDevice.DeviceData.ModelName;
        }
      }
    }
    #endregion

    #region Variables
    public string                   VendorName      { get; set; }
    public string                   ModelName       { get; set; }
    public string                   Status          { get; set; }
    public string                   PowerMode       { get; set; }
    public ThunderBoltDeviceType    DeviceType      { get; set; }
    public bool                     CertifiedDevice { get; set; }
    public bool                     NonCertifiedDeviceWarning { get; set; }
    public bool                     NonCertifiedDeviceError   { get; set; }
    public bool                     NonPciDevice    { get; set; }
    public bool                     DockDevice      { get; set; }
    public bool                     DockDeviceError { get; set; }
    public bool                     GpuDevice       { get; set; }
    public bool                     GpuDeviceError  { get; set; }
    public bool                     NonFirstDeviceWarning { get; set; }
    public bool                     RejectedByFwDevice { get; set; }
    public ThunderBoltDeviceAccessLevel DeviceAccessLevel { get; set; }
    public bool                     Unknown         { get; set; }
    public bool                     ApproveNotRequired { get; set; }
    public bool                     ApproveRequired { get; set; }
    public bool                     Rejected        { get; set; }
    public bool                     ApprovedNonAcl  { get; set; }
    public bool                     ApprovedAcl     { get; set; }
    public ThunderBoltDevicePowerMode DevicePowerMode { get; set; }
    public ThunderBoltConnectionMode ConnectionMode { get; set; }
    public ThunderBoltConnectionMode ConnectionModeDefault { get; set; }
    public string                     Name          { get; set; }
    public int                        Port          { get; set; }
    public uint                       UID           { get; set; }
    #endregion
  }
  //---------
  //---------
  #region Structs
  /// <summary>
  /// Represents the data of the TBT_DEVICE_CONNECTED WMI event. This event is generated whenever a new device is connected to the TBT host.
  /// </summary>
  public class DeviceConnectedData
  {
    /// <summary>
    /// 96 bit value which is derived from the UID value of device and used
    /// to address the device.
    /// </summary>
    public uint   []DeviceID = new uint[4];
    /// <summary>
    /// Specifes which DMT port the device is connected to
    /// </summary>
    public uint   DMTIndex;
    /// <summary>
    /// Specifes the connection ID
    /// </summary>
    public uint   ConnectionID;
    /// <summary>
    /// Specifes the device access level
    /// </summary>
    public uint   DeviceAccessLevel;
    /// <summary>
    /// Specifes the security level of the device
    /// </summary>
    public uint   DeviceSecurityLevel;
    /// <summary>
    /// Specifes which power mode the host is configed by the user
    /// </summary>
    public uint   HostPower;
    /// <summary>
    /// Specifes the device required power source
    /// </summary>
    public uint   DevicePowerType;
    /// <summary>
    /// Specifes the device type
    /// </summary>
    public uint   DeviceType;
    /// <summary>
    /// Specifes the value of the EventCounter field in the host configuration 
    /// data structure when this event was sent.  This value is incremented each
    /// time a new WMI event is generated.
    /// </summary>
    public uint   EventID;
    /// <summary>
    /// The device vendor name.
    /// </summary>
    public string VendorName;
    /// <summary>
    /// The device model name.
    /// </summary>
    public string ModelName;
 
    public bool IsDeviceUnknown()
    {
      return DeviceAccessLevel == (uint)DeviceAccessLevelP.ACCESS_UNKNOWN;
    }
    public bool IsDeviceApproveNotRequired()
    {
      return DeviceAccessLevel == (uint)DeviceAccessLevelP.ACCESS_APPROVE_NOT_REQUIRED;
    }
    public bool IsDeviceApproveRequired()
    {
      return DeviceAccessLevel == (uint)DeviceAccessLevelP.ACCESS_APPROVE_REQUIRED;
    }
    public bool IsDeviceRejected()
    {
      return DeviceAccessLevel == (uint)DeviceAccessLevelP.ACCESS_REJECTED;
    }
    public bool IsDeviceApprovedNonAcl()
    {
      return DeviceAccessLevel == (uint)DeviceAccessLevelP.ACCESS_APPROVED_NON_ACL;
    }
    public bool IsDeviceApprovedAcl()
    {
      return DeviceAccessLevel == (uint)DeviceAccessLevelP.ACCESS_APPROVED_ACL;
    }
    //---------
    public bool IsDeviceWinCert()
    {
      return ((DeviceType & (uint)DeviceTypeP.WIN_CERT) == 0) ? false : true;
    }
    public bool IsDeviceNonPci()
    {
      return ((DeviceType & (uint)DeviceTypeP.NON_PCIE) == 0) ? false : true;
    }
    public bool IsDeviceTunneled()
    {
      return ((DeviceType & (uint)DeviceTypeP.NOTIFY_TUNNELED) == 0) ? false : true;
    }
    public bool IsDeviceDock()
    {
      return ((DeviceType & (uint)DeviceTypeP.DOCK_DEVICE) == 0) ? false : true;
    }
    public bool IsDeviceGpu()
    {
      return ((DeviceType & (uint)DeviceTypeP.GPU_DEVICE) == 0) ? false : true;
    }
    public bool IsDeviceRejectedByFw()
    {
      return ((DeviceType & (uint)DeviceTypeP.REJECTED_FW) == 0) ? false : true;
    }
    public bool IsDeviceRejectedByUser()
    {
      return ((DeviceType & (uint)DeviceTypeP.REJECTED_USER) == 0) ? false : true;
    }  
  }
  /// <summary>
  /// Contains data regarding a disconnected device.
  /// </summary>
  public class DeviceDisconnectedData
  {
    /// <summary>
    /// Specifes which DMT port the device is connected to
    /// </summary>
    public uint DMTIndex;
    /// <summary>
    /// Specifes the connection ID
    /// </summary>
    public uint ConnectionID;
    /// <summary>
    /// Reserved for future use (currently not used by SW)
    /// </summary>
    uint EventType;
    /// <summary>
    /// Specifes the value of the EventCounter field in the host configuration 
    /// data structure when this event was sent.  This value is incremented each
    /// time a new WMI event is generated.
    /// </summary>
    uint EventID;    
  }
  /// <summary>
  /// The TBT_DEVICE_APPROVAL_COMPLETED WMI event is generated whenever user approval of a device
  /// (e.g.  change the mode from ehr to manual by clicking on the connect button)
  /// connected to TBT Host1 is completed if/when required
  /// </summary>
  public class DeviceApprovalCompletedData
  {
    /// <summary>
    /// Specifes the host root port which the device is connected to
    /// </summary>
    public uint HostPort;
    /// <summary>
    /// Specifes the value of the EventCounter field in the host configuration 
    /// data structure when this event was sent.  This value is incremented each
    /// time a new WMI event is generated.
    /// </summary>
    public uint EventID;
  }
  /// <summary>
  /// Contains the result of the TBT_QUERY_DEVICES WMI method.
  /// </summary>
  class DeviceQueryData
  {
    public uint      HostConfiguration;
    public uint      FirmwareRomVersion;
    public uint      FirmwareRamVersion;
    public uint      DriverVersion;
    public uint[]    DeviceID = new uint[48];
    public uint[]    ConnectionID = new uint[12];
    public uint[]    DeviceType = new uint[12];
    public uint[]    DeviceAccessLevel = new uint[12];
    public uint[]    DeviceSecurityLevel = new uint[12];
    public uint[]    DevicePowerType = new uint[12];
    public string[]  VendorName = new string[12];
    public string[]  ModelName = new string[12];
    
    public bool IsHostConfigValid()
    {
      return ((HostConfiguration & (uint)(HostConfigurationP.VALID_FLAG)) == 0) ? false : true;
    }
  }
  /// <summary>
  /// Contains the host configuration information.  This structure is passed in every
  /// WMI event sent by the TBT SW Service.
  /// </summary>
  public class HostConfigurationData
  {
    public uint   HostConfiguration;
    public uint   FirmwareRomVersion;
    public uint   FirmwareRamVersion;
    public uint   DriverVersion;
    public uint   EventID;
    //---------
    // Constants
    private const int   MAX_HOST_PORTS           = 2;
    private const int   HOST_FIRMWARE_MODE_OFFSET= 0;
    private const uint  HOST_FIRMWARE_MODE_MASK  = 0x00000003;
    private const int   HOST_SECURITY_OFFSET     = 3;
    private const uint  HOST_SECURITY_MASK       = 0x00000038;
    private const int   HOST_POWER_OFFSET        = 6;
    private const uint  HOST_POWER_MASK          = 0x000003C0;
    private const int   HOST_PORT_NUM_OFFSET     = 11;
    private const uint  HOST_PORT_NUM_MASK       = 0x00003800;
    private const int   ERRORS_FLAGS_OFFSET      = 24;
    private const uint  ERRORS_FLAGS_MASK        = 0x7F000000;
    //---------
    public bool[]     ApprovalCompleted
    {
      set
      {
        bApprovalCompleted = value;
      }
      get
      {
        return bApprovalCompleted;
      }
    }
    //---------
    public bool       []bApprovalCompleted = new bool[MAX_HOST_PORTS];
                      // All of these members are used for internal SW
    //---------
    #region Host Configuration class functions
    public bool IsHostConfigValid()
    {
      return ((HostConfiguration & (uint)(HostConfigurationP.VALID_FLAG)) == 0) ? false : true;
    }
    public bool IsChainApprovalCompleted(int port)
    {
      return ApprovalCompleted[port];
    }
    public uint GetHostSecurityLevel()
    { // Every UI set of the BIOS security level will be read as int by SW Service which use the following 
      // definition in order to distinguish between the different security options:
      // 0:	No security level (0)
      // 1: DP Tunnel
      // 2: User Authorized
      // 3: Secure Connect
      // 4: Display Port and USB
      // Warning: The folowing definition is not compatible with the BIOS definition of the DP tunnel bit (0x80)
      return ((HostConfiguration & HOST_SECURITY_MASK) >> HOST_SECURITY_OFFSET);
    }
    public bool IsHostNoSecurity()
    {
      return GetHostSecurityLevel() == (uint)HostSecurityP.NO_SECURITY ? true : false;
    }
    public bool IsHostUuidSecurity()
    {
      return GetHostSecurityLevel() == (uint)HostSecurityP.UUID_SECURITY ? true : false;
    }
    public bool IsHostKeySecurity()
    {
      return GetHostSecurityLevel() == (uint)HostSecurityP.KEY_SECURITY ? true : false;
    }
    public bool IsHostDpSecurity()
    {
      return GetHostSecurityLevel() == (uint)HostSecurityP.DP_SECURITY ? true : false;
    }
    public uint GetFrimwareMode()
    {
      return (HostConfiguration & HOST_FIRMWARE_MODE_MASK);
    }
    public bool IsFirmwareModeWinCertAllowAny()
    {
      return ((HostConfiguration & (uint)HostConfigurationP.WIN_CERT_ALLOW_ANY) == 0) ? false : true;
    }
    public bool IsFirmwareModeDockAllowAny()
    {
      return ((HostConfiguration & (uint)HostConfigurationP.DOCK_ALLOW_ANY) == 0) ? false : true;
    }
    public bool IsFirmwareModeGpuAllowAny()
    {
      return ((HostConfiguration & (uint)HostConfigurationP.GPU_ALLOW_ANY) == 0) ? false : true;
    }
    public uint GetHostPortNumbers()
    {
      return (HostConfiguration & HOST_PORT_NUM_MASK) >> HOST_PORT_NUM_OFFSET;
    }
    #endregion
  }
  /// <summary>
  /// Notifies SW of an errancy in the BIOS communication with the host.
  /// </summary>
  public class HostDownData
  {
    /// <summary>
    /// Specifes the value of the EventCounter field in the host configuration 
    /// data structure when this event was sent.  This value is incremented each
    /// time a new WMI event is generated.
    /// </summary>
    public uint EventID;
  }
  #endregion
  //---------
  //---------
  #region Enums
  public enum DeviceAccessLevelP
  {
    ACCESS_UNKNOWN            = 0, // DAL
    ACCESS_APPROVE_NOT_REQUIRED,   // ehr
    ACCESS_APPROVE_REQUIRED,       // if required
    ACCESS_REJECTED,               // reject
    ACCESS_APPROVED_NON_ACL,       // once
    ACCESS_APPROVED_ACL            // always
  };
  //---------
  public enum DevicePowerTypeP
  {
    POWER_TYPE_SELF        = 0,    // no power
    POWER_TYPE_BUS_NORMAL  = 1,    // normal power
    POWER_TYPE_BUS_HIGH    = 2,    // high power
    POWER_TYPE_UNKNOWN     = 3
  };
  //---------
  public enum DeviceSecurityLevelP
  {
    DEVICE_NO_SECURITY    = 0,     // no security
    DEVICE_UUID_SECURITY  = 1,     // UUID security
    DEVICE_KEY_SECURITY   = 2      // Key security
  };
  //---------
  public enum DeviceTypeP
  {
    WIN_CERT         = 0x01,          // Win cert only CIO device
    NON_PCIE         = 0x02,          // Displayport device, whether DP tunnel bit is on or off
    NOTIFY_TUNNELED  = 0x04,          // Tunneled DP device
    DOCK_DEVICE      = 0x08,          // This is not a supported feature in Win8 release SW
    GPU_DEVICE       = 0x10,          // This is not a supported feature in Win8 release SW
    REJECTED_FW      = 0x20,          // CIO device that was rejected by the firmware because it is not Win cert
    REJECTED_USER    = 0x40           // Device rejected by user
  }
  //---------
  public enum EventTypeP
  {
    UnplugingCable = 0,    // When we explicitly disconnect the host from the chain, not as a result of a device removal
    AcDcTransition         // When the host switches between AC / DC modes in a connected chain
  }
  //---------
  public enum HostConfigurationP : uint
  {
    WIN_CERT_ALLOW_ANY = (uint)(0x00000001),
    DOCK_ALLOW_ANY     = (uint)(0x00000002), // This is not a supported feature in Win8 release SW
    GPU_ALLOW_ANY      = (uint)(0x00000004), // This is not a supported feature in Win8 release SW
    HOST_SECURITY      = (uint)(0x00000038),    
    HOST_POWER         = (uint)(0x000003C0),
    D0_AWAKE           = (uint)(0x00004000),
    PORT_NUM           = (uint)(0x00003800), // Number of TBT ports
    RESERVED           = (uint)(0x00FFC000), // Reserved for future use (currently not used by SW)
    ERROR_FLAGS        = (uint)(0x7F000000), // Reserved for future use (currently not used by SW)
    VALID_FLAG         = (uint)(0x80000000)
  }
  //---------
  public enum HostPowerP
  {
    AC = 0,
    DC
  };
  //---------
  public enum HostSecurityP
  {
    NO_SECURITY   = 0,
    UUID_SECURITY,
    KEY_SECURITY,
    DP_SECURITY
  };
  #endregion
}
