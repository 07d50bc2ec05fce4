/*
 * Models one Thunderbolt device for a UI bound through INotifyPropertyChanged. It holds the
 * device's identity and names, its type, the connection state reported for it (ConnectionMode,
 * Tunneled), the user's pending Decision, and bitwise warning and error flags. Setters keep
 * derived state in step: a new ConnectionMode rebuilds ApprovalChoices and carries Decision along
 * when the two matched, and Warnings or Errors pick one selected flag with its
 * NotificationAttribute. UUID and UserNotified changes set NeedsReNotification, which DoneUpdating
 * consumes. Changes go outward by handing the device to the shared Wmi instance, and suppressed
 * warnings are cached in a static that is backed by the registry.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Thunderbolt.Resources;

namespace Thunderbolt.Model
{
    public class Device : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Read in this class only by the debug trace in SelectedDecisionItem.
        /// </summary>
        public uint PositionInChain;

        /// <summary>
        /// Set here by a real UUID change or by setting UserNotified to NotNotified; within this
        /// class only DoneUpdating clears it.
        /// </summary>
        public bool NeedsReNotification;

        public bool UpdatedFromService;

        public ThunderBoltDevicePowerMode DevicePowerType;

        public string ControllerId;

        /// <summary>
        /// Shared instance that UpdateUserNotified and both UpdateConnectionMode overloads hand
        /// this device to.
        /// </summary>
        private Wmi wmi = Wmi.Instance;

        /// <summary>
        /// The decision texts the UI offers. CreateApprovalChoices maintains them, and
        /// SelectedDecisionItem maps them back to modes through StringToMode.
        /// </summary>
        private ObservableCollection<string> approvalChoices = new ObservableCollection<string>();

        public delegate void FieldChangedDelegate(Device device);

        #endregion

        /// <summary>
        /// Leaves the Port constructor as the only public way to build a device.
        /// </summary>
        private Device() { }

        public event FieldChangedDelegate DoneUpdater;

        /// <summary>
        /// Call this after a batch of field updates. DoneUpdater fires only if something flagged
        /// re-notification, and the flag is reset either way. The empty property name tells
        /// bindings that every property may have changed.
        /// </summary>
        public void DoneUpdating()
        {
            if (DoneUpdater != null && NeedsReNotification)
            {
                DoneUpdater(this);
            }

            NeedsReNotification = false;
            OnPropertyChanged("");
        }

        /// <summary>
        /// userNotified is assigned through the field, not the property, so construction does not
        /// set NeedsReNotification.
        /// </summary>
        public Device(Port port)
        {
            this.Port = port;
            CreateApprovalChoices();
            userNotified = UserNotified.NotNotified;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string info)
        {
            // Copying the handler to a local means an unsubscribe between the null check and the
            // call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;

            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(info));
            }
        }

        private ThunderBoltConnectionMode connectionMode;

        private bool tunneled;
        private bool _selected;

        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                OnPropertyChanged("Selected");
            }
        }

        private string uuid;

        /// <summary>
        /// Setting the same value leaves NeedsReNotification alone. No PropertyChanged is raised
        /// here, so bindings refresh only when DoneUpdating runs.
        /// </summary>
        public string UUID
        {
            get { return uuid; }
            set
            {
                var old = uuid;
                uuid = value;
                if (old != value)
                {
                    NeedsReNotification = true;
                }
            }
        }

        #region Device Types

        public event FieldChangedDelegate TypeUpdater;

        private DeviceType type;
        /// <summary>
        /// Fires TypeUpdater only on a real change and raises no PropertyChanged.
        /// </summary>
        public DeviceType Type
        {
            get { return type; }
            set
            {
                var old = type;
                type = value;
                if (old != value)
                {
                    if (TypeUpdater != null)
                    {
                        TypeUpdater(this);
                    }
                }
            }
        }

        #endregion

        #region   Fields exposed to the GUI

        private string computerName;

        public string ComputerName
        {
            get { return computerName; }
            set
            {
                computerName = value;
                OnPropertyChanged("ComputerName");
            }
        }

        private string vendorName;

        public string VendorName
        {
            get { return vendorName; }
            set
            {
                vendorName = value;
                OnPropertyChanged("VendorName");
            }
        }

        private string modelName;

        public string ModelName
        {
            get { return modelName; }
            set
            {
                modelName = value;
                OnPropertyChanged("ModelName");
            }
        }

        private ThunderBoltConnectionMode decision;

        /// <summary>
        /// _needsWarning records whether the previous decision was DontConnect. Example: with
        /// ConnectionMode and decision both DontConnect, choosing AlwaysConnect sets it true, and
        /// NeedsWarning can then report true because decision now differs from a DontConnect mode.
        /// The four raised names refresh both the combo-box binding and the three radio-button
        /// bindings.
        /// </summary>
        public ThunderBoltConnectionMode Decision
        {
            get { return decision; }
            set
            {
                bool wasDontConnect = decision == ThunderBoltConnectionMode.DontConnect;

                decision = value;

                NeedsWarning = wasDontConnect;

                OnPropertyChanged("SelectedDecisionItem");
                OnPropertyChanged("IsDoNotConnect");
                OnPropertyChanged("IsConnectOnce");
                OnPropertyChanged("IsAlwaysConnect");
            }
        }

        public bool InAutoApproveMode
        {
            get
            {
                return !InApprovalMode;
            }
        }

        /// <summary>
        /// Unlike InApprovalMode, this ignores the P2P auto-approve setting. A P2P device on a
        /// UsbFirstDepthOnly controller stays clickable even when auto-approve is on.
        /// </summary>
        public bool IsConnectionStatusClickable
        {
            get
            {
                return (this.Port.InApprovalMode || (this.Port.Controller.SecurityLevel == ThunderBoltSecurityLevel.UsbFirstDepthOnly && this.IsP2P));
            }
        }

        /// <summary>
        /// A P2P device needs approval when its port is in approval mode or its controller is at
        /// UsbFirstDepthOnly, unless the first settings entry turns on P2P auto-approve. All other
        /// types follow the port alone.
        /// </summary>
        public bool InApprovalMode
        {
            get
            {
                if (this.Type == DeviceType.P2P)
                {
                    try
                    {
                        return ((this.Port.InApprovalMode || this.Port.Controller.SecurityLevel == ThunderBoltSecurityLevel.UsbFirstDepthOnly) && !DataStore.Me.GetSettings()[0].P2PAutoApprove);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                else
                {
                    return this.Port.InApprovalMode;
                }
            }
        }

        /// <summary>
        /// The getter returns the offered text whose mode equals decision. If nothing matches, the
        /// connect-once text is returned; that happens, for example, when decision is DontConnect
        /// after CreateApprovalChoices removed that entry.
        /// </summary>
        public string SelectedDecisionItem
        {
            get
            {
                EtwLogger.Log.DebugTrace("" + this.DisplayName + ", Decision: " + this.Decision + ", Position in chain: " + this.PositionInChain);
                foreach (string choice in approvalChoices)
                {
                    if (decision == StringToMode(choice))
                    {
                        return choice;
                    }
                }
                return StringTable.DECISION_CONNECT_ONCE;
            }

            // A null value is ignored. Unlike the IsDoNotConnect, IsConnectOnce and
            // IsAlwaysConnect setters, this path also calls Port.DecisionChanged after updating
            // Decision.
            set
            {
                if (value == null)
                {
                    return;
                }
                this.Decision = StringToMode(value);
                this.Port.DecisionChanged();
            }
        }

        /// <summary>
        /// None and DontConnect both render as the do-not-connect text; any other value yields an
        /// empty string.
        /// </summary>
        public static string ModeToString(ThunderBoltConnectionMode mode)
        {
            switch (mode)
            {
                case ThunderBoltConnectionMode.None:
                    return StringTable.DECISION_DO_NOT_CONNECT;

                case ThunderBoltConnectionMode.DontConnect:
                    return StringTable.DECISION_DO_NOT_CONNECT;

                case ThunderBoltConnectionMode.ConnectOnce:
                    return StringTable.DECISION_CONNECT_ONCE;

                case ThunderBoltConnectionMode.AlwaysConnect:
                    return StringTable.DECISION_ALWAYS_CONNECT;

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// The comparisons are culture-sensitive, and any unrecognised text falls back to
        /// DontConnect. A null argument throws NullReferenceException at the first Equals call.
        /// </summary>
        public static ThunderBoltConnectionMode StringToMode(string str)
        {
            if (str.Equals(StringTable.DECISION_DO_NOT_CONNECT, StringComparison.CurrentCulture))
            {
                return ThunderBoltConnectionMode.DontConnect;
            }
            else if (str.Equals(StringTable.DECISION_CONNECT_ONCE, StringComparison.CurrentCulture))
            {
                return ThunderBoltConnectionMode.ConnectOnce;
            }
            else if (str.Equals(StringTable.DECISION_ALWAYS_CONNECT, StringComparison.CurrentCulture))
            {
                return ThunderBoltConnectionMode.AlwaysConnect;
            }
            else
            {
                return ThunderBoltConnectionMode.DontConnect;
            }
        }

        public bool IsEp
        {
            get
            {
                return Type == DeviceType.EP;
            }
        }

        public bool IsP2P
        {
            get
            {
                return Type == DeviceType.P2P;
            }
        }

        public bool ExternalGpu { get; set; }

        public bool IdentifiedExGpu
        {
            get
            {
                // Both the device flag and the controller's support must hold.
                return ExternalGpu && Port.Controller.SupportsExGpu;
            }
        }

        public virtual string ImagePath
        {
            get
            {
                // Pack URIs into this assembly's resources: a computer icon for P2P, the
                // Thunderbolt icon for everything else.
                return IsP2P ? "/Thunderbolt;component/Resources/icon_computer.png" : "/Thunderbolt;component/Resources/Thunderbolt.ico";
            }
        }


        public ObservableCollection<string> ApprovalChoices
        {
            get { return approvalChoices; }
        }

        /// <summary>
        /// hasApprovalMode is true when ConnectionMode ranks above DontConnect in the enum's
        /// numeric order. The list is edited in place so bound views see collection changes. When
        /// the do-not-connect entry is added, the list is cleared first so that entry comes first.
        /// Example: DontConnect on an empty list gives [DoNot, Once, Always]. A later AlwaysConnect
        /// removes DoNot, leaving [Once, Always]. A return to DontConnect clears and rebuilds
        /// [DoNot, Once, Always].
        /// </summary>
        public void CreateApprovalChoices()
        {
            bool hasApprovalMode = this.ConnectionMode > ThunderBoltConnectionMode.DontConnect;

            if (!hasApprovalMode && !approvalChoices.Contains(StringTable.DECISION_DO_NOT_CONNECT))
            {
                if (approvalChoices.Count > 0)
                {
                    approvalChoices.Clear();
                }
                approvalChoices.Add(StringTable.DECISION_DO_NOT_CONNECT);
            }

            if (hasApprovalMode && approvalChoices.Contains(StringTable.DECISION_DO_NOT_CONNECT))
            {
                approvalChoices.Remove(StringTable.DECISION_DO_NOT_CONNECT);
            }

            if (!approvalChoices.Contains(StringTable.DECISION_CONNECT_ONCE))
            {
                approvalChoices.Add(StringTable.DECISION_CONNECT_ONCE);
            }

            if (!approvalChoices.Contains(StringTable.DECISION_ALWAYS_CONNECT))
            {
                approvalChoices.Add(StringTable.DECISION_ALWAYS_CONNECT);
            }
        }


        public bool Tunneled
        {
            get
            {
                return tunneled;
            }
            set
            {
                // Same-value writes return early, so no choice rebuild and no full refresh happen.
                if (value == tunneled)
                {
                    return;
                }
                tunneled = value;
                CreateApprovalChoices();
                OnPropertyChanged("");
            }
        }

        public bool IsApprovalRelevant
        {
            get
            {
                //User may have connected Once.
                // dont't notify anymore
                return !HasErrors && ConnectionMode == ThunderBoltConnectionMode.DontConnect;
            }
        }

        /// <summary>
        /// Decision follows the new mode only while the two matched before. Example: mode and
        /// decision are DontConnect, and mode becomes AlwaysConnect, so decision also becomes
        /// AlwaysConnect. Had the user picked ConnectOnce first, decision would stay ConnectOnce.
        /// The choices are rebuilt before Decision is assigned, so the bindings that Decision
        /// refreshes see the new list.
        /// </summary>
        public ThunderBoltConnectionMode ConnectionMode
        {
            get
            {
                return connectionMode;
            }
            set
            {
                var shouldChangeDecision = decision == connectionMode;
                connectionMode = value;
                CreateApprovalChoices();
                if (shouldChangeDecision)
                {
                    Decision = value;
                }
            }
        }

        private UserNotified userNotified;

        public UserNotified UserNotified
        {
            get
            {
                return userNotified;
            }
            // Only NotNotified flags re-notification, and no PropertyChanged is raised.
            set
            {
                if (value == UserNotified.NotNotified)
                    NeedsReNotification = true;
                userNotified = value;
            }
        }

        public Port Port { get; set; }

        #endregion

        /// <summary>
        /// True only for an error-free device that is still DontConnect and that the user has not
        /// yet been told about.
        /// </summary>
        public bool IsApprovalNeeded
        {
            get
            {
                return IsApprovalRelevant && UserNotified == UserNotified.NotNotified;
            }
        }

        /// <summary>
        /// Any mode other than DontConnect counts as authorized here, None included.
        /// </summary>
        public bool IsDeviceConnected
        {
            get
            {
                return !(ConnectionMode == ThunderBoltConnectionMode.DontConnect);
            }
        }

        public bool IsDoNotConnectAllowed
        {
            get
            {
                return (this.ConnectionMode == ThunderBoltConnectionMode.DontConnect);
            }
        }

        public bool IsDoNotConnect
        {
            get
            {
                return (this.Decision == ThunderBoltConnectionMode.DontConnect);
            }
            // A false write does nothing, so a radio button unchecking while a sibling is checked
            // cannot reset the decision. The same holds for the two setters below.
            set
            {
                if (value)
                {
                    this.Decision = ThunderBoltConnectionMode.DontConnect;
                }
            }
        }

        public bool IsConnectOnce
        {
            get
            {
                return (this.Decision == ThunderBoltConnectionMode.ConnectOnce);
            }
            set
            {
                if (value)
                {
                    this.Decision = ThunderBoltConnectionMode.ConnectOnce;
                }
            }
        }

        public bool IsAlwaysConnect
        {
            get
            {
                return (this.Decision == ThunderBoltConnectionMode.AlwaysConnect);
            }
            set
            {
                if (value)
                {
                    this.Decision = ThunderBoltConnectionMode.AlwaysConnect;
                }
            }
        }

        public bool IsLastApprovableDevice
        {
            get
            {
                // A reference comparison with the device the port reports as its last approvable
                // endpoint.
                return (this.Port.GetLastApprovableEpDevice() == this);
            }
        }

        public bool IsNotLastApprovableDevice
        {
            get
            {
                return (!this.IsLastApprovableDevice);
            }
        }

        public bool CanChangeConnectionMode
        {
            get
            {
                return this.Port.CanDeviceChangeConnectionMode(this);
            }
        }

        public bool ApprovableDevice
        {
            get
            {
                // A device with errors is still approvable when its error value is exactly
                // BehindUserRejected.
                return ((!HasErrors) || (Errors == EpError.BehindUserRejected));
            }
        }

        private EpWarning _warnings;

        internal EpWarning Warnings
        {
            get { return _warnings; }
            // The value is masked by the static EpWarningFilter before storing. SelectedWarning
            // becomes the first defined member (Enum.GetValues orders members by value) other than
            // None whose bits are all present, or the enum's default when none are. Example: with
            // two flags set, the lower-valued one is selected.
            set
            {
                _warnings = value & EpWarningFilter;
                SelectedWarning = Enum.GetValues(typeof(EpWarning))
                    .Cast<EpWarning>()
                    .FirstOrDefault(item => item != EpWarning.None && (item & _warnings) == item);
            }
        }

        private EpWarning _selectedWarning;

        public EpWarning SelectedWarning
        {
            get { return _selectedWarning; }
            private set
            {
                _selectedWarning = value;
                // Looks up the display attribute for the selected warning through GetProperties.
                // The setter below raises change notification for it.
                SelectedWarningInfo = _selectedWarning.GetProperties();
            }
        }

        private NotificationAttribute _selectedWarningInfo;

        public NotificationAttribute SelectedWarningInfo
        {
            get
            {
                return _selectedWarningInfo;
            }
            private set
            {
                _selectedWarningInfo = value;
                OnPropertyChanged("SelectedWarningInfo");
            }
        }

        private const string SuppressedWarningsRegName = "DeviceSuppressedWarnings";

        private static EpWarning? _suppressedWarnings;

        public bool SuppressPopups
        {
            get
            {
                // True when the selected warning shares any bit with the suppressed set; the boxed
                // enum converts to true when it is nonzero.
                return Convert.ToBoolean(SelectedWarning & SuppressedWarnings);
            }
        }

        public static EpWarning? SuppressedWarnings
        {
            // Loaded once from the user-settings registry value, defaulting to 0, then cached in a
            // static shared by every device. The setter writes through to the registry as a single
            // byte.
            get { return _suppressedWarnings ?? (_suppressedWarnings = (EpWarning)((byte)(RegistryPaths.GetValue(RegistryPaths.TbtUserSettings, SuppressedWarningsRegName, 0)))); }
            set
            {
                _suppressedWarnings = value;
                RegistryPaths.SetValue(RegistryPaths.TbtUserSettings, SuppressedWarningsRegName, (byte)_suppressedWarnings.Value);
            }
        }

        /// <summary>
        /// Bitwise relation [a AND b = Warnings to show]
        /// a [MSB=0]: filter any Warnings from being shown
        /// b [MSB=0]: suppress any Warnings from being shown
        /// </summary>
        private static EpWarning _epWarningFilter = (EpWarning)254;

        /// <summary>
        /// Static and shared by every device; a new filter applies only to Warnings values assigned
        /// afterwards.
        /// </summary>
        public static EpWarning EpWarningFilter
        {
            get { return _epWarningFilter; }
            set { _epWarningFilter = value; }
        }

        public bool HasWarnings
        {
            get
            {
                return Warnings != EpWarning.None;
            }
        }

        private bool _needsWarning;

        public bool NeedsWarning
        {
            get
            {
                // A warning pops up only when there is a warning that is not suppressed, the last
                // Decision change moved away from DontConnect, and the device is still DontConnect
                // while the user's decision differs from it.
                return HasWarnings && !SuppressPopups && _needsWarning && (ConnectionMode == ThunderBoltConnectionMode.DontConnect && !(decision == ConnectionMode));
            }
            private set
            {
                _needsWarning = value;
            }
        }

        private EpError _errors;

        public EpError Errors
        {
            get { return _errors; }
            // Selects the error the same way Warnings selects its warning, but with no filter
            // mask, and stores the attribute directly. No PropertyChanged is raised.
            set
            {
                _errors = value;

                SelectedError = Enum.GetValues(typeof(EpError))
                    .Cast<EpError>()
                    .FirstOrDefault(item => item != EpError.None && (item & value) == item)
                    .GetProperties();
            }
        }

        public NotificationAttribute SelectedError { get; private set; }

        public bool HasErrors
        {
            get
            {
                return Errors != EpError.None;
            }
        }

        public bool HasErrorUserNotNotified
        {
            get
            {
                return HasErrors && UserNotified == UserNotified.NotNotified;
            }
        }

        /// <summary>
        /// P2P devices show the computer name. Otherwise the result is vendor and model combined
        /// through the format string, or whichever one is present. When both are empty, ModelName
        /// is returned as is.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (IsP2P)
                {
                    return ComputerName;
                }

                if (string.IsNullOrEmpty(VendorName))
                {
                    return ModelName;
                }
                if (string.IsNullOrEmpty(ModelName))
                {
                    return VendorName;
                }
                return (string.Format(StringTable.STRING_COMMA_STRING, VendorName, ModelName));
            }
        }

        /// <summary>
        /// Local state changes before WMI is called. Because the value is Notified,
        /// NeedsReNotification is not set.
        /// </summary>
        public void UpdateUserNotified()
        {
            UserNotified = UserNotified.Notified;
            wmi.UpdateUserNotified(this);
        }

        /// <summary>
        /// Hands the device's own state to WMI; the overload below also passes an explicit user
        /// decision.
        /// </summary>
        public void UpdateConnectionMode()
        {
            wmi.UpdateConnectionMode(this);
        }

        public void UpdateConnectionMode(ThunderBoltConnectionMode userDecision)
        {
            wmi.UpdateConnectionMode(this, userDecision);
        }

        public string DisplayDeviceStatus
        {
            // Tunneled wins. An untunneled device with any mode other than DontConnect is
            // authorized but not connected, and anything else shows as rejected.
            get
            {
                if (this.Tunneled)
                {
                    return StringTable.STATUS_CONNECTED;
                }
                else if (this.IsDeviceConnected)
                {
                    return StringTable.STATUS_AUTHORIZED_NOT_CONNECTED;
                }
                return StringTable.STATUS_REJECTED;
            }
        }

        public string DisplayPowerMode
        {
            get
            {
                // Power types without their own text, including any unlisted value, show as
                // unknown.
                switch (this.DevicePowerType)
                {
                    case ThunderBoltDevicePowerMode.Self:
                        return StringTable.POWER_MODE_SELF;
                    case ThunderBoltDevicePowerMode.BusNormal:
                        return StringTable.POWER_MODE_BUS_NORMAL;
                    case ThunderBoltDevicePowerMode.BusHigh:
                        return StringTable.POWER_MODE_BUS_HIGH;
                    default:
                        return StringTable.POWER_MODE_UNKNOWN;
                }
            }
        }

        public bool BootApproved { get; set; }

        public override string ToString()
        {
            return string.Format("{0}: {1}, ConnectionMode: {2}, Tunneled: {3}, UserNotified: {4}, ExternalGpu: {5}", Type, DisplayName, ConnectionMode, Tunneled, UserNotified, ExternalGpu);
        }
    }
}
