/*
 * One port of a controller and the chain of devices attached to it. The port keeps its own list of
 * the DataStore devices whose Port is this one, in chain order, and a view of the EP devices the
 * user may approve. Approval queries, error text and user-notified updates work over that list; the
 * port's own notified flag and warnings come from WMI (TbtPort).
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Thunderbolt.Resources;

namespace Thunderbolt.Model
{
    public class Port
    {
        [Flags]
        public enum Warning : byte
        {
            None = 0,
            QoS = 1 << 0,
        }

        private Wmi wmi = Wmi.Instance;

        public Port(Controller controller)
        {
            Controller = controller;
            Devices = new ObservableCollection<Device>();
            ApprovableDevices = new ListCollectionView(Devices)
                                {
                                    Filter = o => ((Device)o).IsEp && ((Device)o).ApprovableDevice
                                };
            DataStore.Me.Devices.CollectionChanged += (sender, args) => UpdateDevices();
        }

        public Controller Controller { get; }

        public byte Index { get; set; }

        public string InstanceName { get; set; }

        public uint DisplayPortNumber { get; set; }

        public UserNotified UserNotified { get; set; }

        public ObservableCollection<Device> Devices { get; }

        public ICollectionView ApprovableDevices { get; }

        private Warning _warnings;

        public Warning Warnings
        {
            get { return _warnings; }
            set { _warnings = value & WarningFilter; }
        }

        private const string SuppressedWarningsRegName = "PortSuppressedWarnings";

        private static Warning? _suppressedWarnings;

        public static Warning SuppressedWarnings
        {
            get { return (_suppressedWarnings ?? (_suppressedWarnings = (Warning)((byte)(RegistryPaths.GetValue(RegistryPaths.TbtUserSettings, SuppressedWarningsRegName, 0))))).Value; }
            set
            {
                _suppressedWarnings = value;
                RegistryPaths.SetValue(RegistryPaths.TbtUserSettings, SuppressedWarningsRegName, (byte)value);
            }
        }

        /// <summary>
        /// Same rule as Device.EpWarningFilter: QoS is filtered out unless App turns it on.
        /// </summary>
        private static Warning _warningFilter = (Warning)254;

        public static Warning WarningFilter
        {
            get { return _warningFilter; }
            set { _warningFilter = value; }
        }

        /// <summary>
        /// Mirrors DataStore.Devices: devices of this port, kept in the store's chain order.
        /// </summary>
        private void UpdateDevices()
        {
            var devices = DataStore.Me.Devices.Where(device => device.Port == this).ToList();
            foreach (var device in Devices.Except(devices).ToList())
            {
                device.PropertyChanged -= OnDeviceUpdated;
                Devices.Remove(device);
            }
            for (int i = 0; i < devices.Count; i++)
            {
                if (!Devices.Contains(devices[i]))
                {
                    Devices.Insert(i, devices[i]);
                    devices[i].PropertyChanged += OnDeviceUpdated;
                }
            }
        }

        /// <summary>
        /// Device.DoneUpdating raises a change of every property (""): the device was updated in
        /// place, so its errors may have changed and the approvable view filters again.
        /// </summary>
        private void OnDeviceUpdated(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName))
            {
                ApprovableDevices.Refresh();
            }
        }

        public bool InApprovalMode
        {
            get { return Controller.InApprovalMode; }
        }

        public bool IsDevicesApprovalRelevant
        {
            get { return Devices.Any(device => device.IsEp && device.IsApprovalRelevant); }
        }

        public bool IsComputersApprovalRelevant
        {
            get { return Devices.Any(device => device.IsP2P && device.IsApprovalRelevant); }
        }

        public bool IsEpApprovalNeeded
        {
            get { return Devices.Any(device => device.IsEp && device.IsApprovalNeeded); }
        }

        public Device FirstEpApprovalRelevant
        {
            get { return Devices.FirstOrDefault(device => device.IsEp && device.IsApprovalRelevant); }
        }

        public Device FirstEpApprovalWanted
        {
            get { return Devices.FirstOrDefault(device => device.IsEp && device.IsApprovalNeeded); }
        }

        public Device FirstEpDevice
        {
            get { return Devices.FirstOrDefault(device => device.IsEp); }
        }

        public bool HasP2P
        {
            get { return P2PDevice != null; }
        }

        public Device P2PDevice
        {
            get { return Devices.FirstOrDefault(device => device.IsP2P); }
        }

        /// <summary>
        /// Errors of devices the user was not told about yet, and the port's own warnings (less the
        /// suppressed ones) while the port is not notified; empty when there is nothing to show.
        /// </summary>
        public string ErrorToDisplay
        {
            get
            {
                var messages = Devices.Where(device => device.HasErrorUserNotNotified)
                                      .Select(device => device.SelectedError.PopupMessage)
                                      .ToList();
                if (UserNotified == UserNotified.NotNotified && (Warnings & ~SuppressedWarnings) != Warning.None)
                {
                    messages.Add(StringTable.WARNING_PORT_BW);
                }
                return string.Join(Environment.NewLine, messages.Distinct());
            }
        }

        public void UpdateErrorsUserNotified()
        {
            foreach (var device in Devices.Where(device => device.HasErrorUserNotNotified).ToList())
            {
                device.UpdateUserNotified();
            }
            UserNotified = UserNotified.Notified;
            wmi.UpdateUserNotified(this);
        }

        public void UpdateNonErrorUserNotified(DeviceType type)
        {
            foreach (var device in Devices.Where(device => device.Type == type && !device.HasErrors && device.UserNotified == UserNotified.NotNotified).ToList())
            {
                device.UpdateUserNotified();
            }
        }

        /// <summary>
        /// Sends the user's decision of each device whose decision differs from its mode, first
        /// device of the chain first.
        /// </summary>
        public void UpdateDeviceConnectionModes(DeviceType type)
        {
            foreach (var device in Devices.Where(device => device.Type == type && device.Decision != device.ConnectionMode).ToList())
            {
                device.UpdateConnectionMode();
            }
        }

        public Device GetLastApprovableEpDevice()
        {
            return ApprovableDevices.Cast<Device>().LastOrDefault();
        }

        public Device FindDevice(string uuid)
        {
            return Devices.FirstOrDefault(device => device.UUID == uuid);
        }

        public void RemoveDevice(Device device)
        {
            DataStore.Me.Devices.Remove(device);
        }

        /// <summary>
        /// A device can be approved only while no device before it in the chain is left
        /// unconnected.
        /// </summary>
        public bool CanDeviceChangeConnectionMode(Device device)
        {
            return device.ApprovableDevice &&
                   Devices.TakeWhile(other => other != device).All(other => other.Decision != ThunderBoltConnectionMode.DontConnect);
        }

        public void DecisionChanged()
        {
            foreach (var device in Devices)
            {
                device.OnPropertyChanged("CanChangeConnectionMode");
            }
        }
    }
}
