/*
 * Lets the user pick a connection mode for each endpoint device on one port, and pushes the
 * choices to the service when the user presses OK. Assigning the port gives each endpoint device
 * an initial decision equal to its current connection mode and hooks its property changes through
 * a wrapping list. When a device that needs a warning gets a new decision item, a modal warning
 * appears, and any answer other than Yes reverts the decision. The dialog closes itself once no
 * approvable endpoint device remains. A warning that is still open is dismissed when an item at or
 * before the warned chain position leaves or moves. Closing the window unhooks every subscription
 * the dialog made.
 */
namespace Thunderbolt
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Thunderbolt.GUI;
    using Thunderbolt.Model;
    using Thunderbolt.Resources;
    using DialogResult = System.Windows.Forms.DialogResult;

    /// <summary>
    /// This dialog approves attached devices.
    /// </summary>
    public partial class ApproveAttachedDevicesWindow : Window, INotifyPropertyChanged
    {
        private readonly ScreenManager _screenManager = ScreenManager.Instance;
        /// <summary>
        /// Holds the chain position of the device whose warning was last shown; -1 means none yet.
        /// Collection change indices are compared against it.
        /// </summary>
        private int _warningIndex = -1;
        private Port _port;
        /// <summary>
        /// The wrapper's Add and Clear hide List's own members, so devices must go through this
        /// field's declared type for hooks and unhooks to stay balanced.
        /// </summary>
        private readonly CallbackWrappedDevicesList _decisionChangedDevices;
        /// <summary>
        /// Keeps the last warning box, so activation can bring it forward and closing or collection
        /// changes can shut it.
        /// </summary>
        private WarningMessageBox _messageBoxEx;

        /// <summary>
        /// Constructs a dialog window used to approve attached devices for thunderbolt port.
        /// </summary>
        /// <param name="p">The pertinent port.</param>
        public ApproveAttachedDevicesWindow(Port p)
        {
            InitializeComponent();
            // Created before Port is set, because the Port setter adds devices to it.
            _decisionChangedDevices = new CallbackWrappedDevicesList(device_PropertyChanged);
            Closing += OnWindowClosing;
            Port = p;
            // Devices is read from Port, so this subscription has to follow the Port assignment.
            Devices.CollectionChanged += Devices_CollectionChanged;
            DataContext = this;
        }

        /// <summary>
        /// Get the collection of the attached devices.
        /// </summary>
        public ICollectionView Devices => this.Port != null ? this.Port.ApprovableDevices : null;

        /// <summary>
        /// Gets the dialog descriptive introduction, based on the number of controllers.
        /// </summary>
        public string IntroText
        {
            get
            {
                // One controller with one port gives the plain text, and one controller with
                // several ports adds the port number. Any other controller count adds both the
                // controller ID and the port number.
                if (DataStore.Me.Controllers.Count == 1)
                {
                    return Port.Controller.NumOfPorts != 1
                               ? string.Format(StringTable.ATTACHED_DEVICES_CHAINS_APPROVAL2, Port.DisplayPortNumber)
                               : StringTable.ATTACHED_DEVICES_CHAINS_APPROVAL;
                }

                return string.Format(StringTable.ATTACHED_DEVICES_CHAINS_APPROVAL1, Port.Controller.DisplayID, Port.DisplayPortNumber);
            }
        }

        /// <summary>
        /// Gets the port.
        /// </summary>
        public Port Port
        {
            get
            {
                return this._port;
            }

            private set
            {
                // Assigning the same port again is ignored, so its devices are not hooked a second
                // time.
                if (value == null || this._port == value)
                {
                    return; // The value was not changed, so don't update.
                }

                this._port = value;
                // Only endpoint devices are enrolled here; their decision starts at their current
                // mode, so nothing is pending until the user changes it.
                foreach (var device in this._port.Devices.Where(device => device.IsEp))
                {
                    device.Decision = device.ConnectionMode;
                    this._decisionChangedDevices.Add(device);
                }
            }
        }

        /// <summary>
        /// Shows the device's selected warning modally. If the user ticks suppression, the warning
        /// is ORed into Device's suppressed flags, and a no-bandwidth QoS warning also sets the
        /// port's QoS flag. It returns the box's result.
        /// </summary>
        public DialogResult ShowMessageBox(Device device)
        {
            _messageBoxEx = new WarningMessageBox(device.SelectedWarningInfo.PopupMessage, StringTable.POPUP_HEADER, device.SelectedWarningInfo.BlocksApproval);
            _messageBoxEx.ShowDialog();
            if (_messageBoxEx.Suppressed)
            {
                Device.SuppressedWarnings |= device.SelectedWarning;
                if (device.SelectedWarning == EpWarning.QosNoBwAvailable)
                {
                    Port.SuppressedWarnings |= Port.Warning.QoS;
                }
            }

            return _messageBoxEx.Result;
        }

        private void device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the selected decision item can trigger a warning; all other
            // property changes are ignored.
            if (e.PropertyName != "SelectedDecisionItem")
            {
                return;
            }
            var d = sender as Device;
            if (d == null)
            {
                return;
            }

            if (d.NeedsWarning)
            {
                // Remembered so that a later removal at or before this position can dismiss the
                // still-open box.
                this._warningIndex = (int)(d.PositionInChain);
                if (this.ShowMessageBox(d) != System.Windows.Forms.DialogResult.Yes)
                {
                    d.Decision = d.ConnectionMode; // Cancel the decision change
                }
            }
        }

        /// <summary>
        /// Brings the open warning box forward whenever the dialog is activated.
        /// </summary>
        protected override void OnActivated(System.EventArgs e)
        {
            base.OnActivated(e);
            if (this._messageBoxEx != null)
            {
                this._messageBoxEx.Activate();
            }
        }

        private void Devices_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Nothing is left to approve, so the dialog closes itself.
            if (this.Port == null || this.Port.GetLastApprovableEpDevice() == null)
            {
                this.Close();
                return;
            }

            // Example: the warned device sits at position 2; a change starting at index 1 closes
            // the box, one at index 3 leaves it open, and -1 (nothing removed) is skipped.
            if (e.OldStartingIndex <= this._warningIndex && e.OldStartingIndex >= 0 && this._messageBoxEx != null)
            {
                this._messageBoxEx.ExternalClose();
            }

            // A NewStartingIndex of -1 means the change added no items, so there is nothing to
            // enroll.
            if (e.NewStartingIndex <= -1)
            {
                return;
            }

            // Every added item is enrolled here, endpoint or not, unlike the Port setter.
            foreach (Device d in e.NewItems)
            {
                this._decisionChangedDevices.Add(d);
                d.Decision = d.ConnectionMode; // This make sure all non-EP attached devices don't have empty values
            }
        }

        #region INotifyPropertyChanged

        /// <summary>
        /// Occurs when a property of this object is changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when a property of this object is changed.
        /// </summary>
        /// <param name="name">The name of the property changed.</param>
        private void OnPropertyChanged(string name)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Returns true when the user declines to go on. The first endpoint set to DontConnect
        /// decides the text: if it is the view's first item, the "no device approved" warning is
        /// used, otherwise "not all approved". MoveCurrentToFirst also moves the view's current
        /// item. With no such device it returns false.
        /// </summary>
        private bool NotifyDoNotConnect()
        {
            foreach (Device d in this.Devices)
            {
                if (d.IsEp && d.Decision == ThunderBoltConnectionMode.DontConnect)
                {
                    this.Devices.MoveCurrentToFirst();
                    return d == this.Devices.CurrentItem ?
                               !this._screenManager.ShowWarningAndConfirm(
                               StringTable.WARNING_NO_ANY_DEVICE_APPROVED, StringTable.POPUP_HEADER) :
                               !this._screenManager.ShowWarningAndConfirm(StringTable.WARNING_NOT_ALL_DEVICES_APPROVED, StringTable.POPUP_HEADER);
                }
            }
            return false;
        }

        private void OnButtonOK(object sender, RoutedEventArgs e)
        {
            EtwLogger.Log.Gui("Update Connection Mode", string.Empty);
            if (this.NotifyDoNotConnect())
            {
                return;
            }

            // Closing first runs OnWindowClosing, which marks the port notified and unhooks all
            // handlers before any changes are applied.
            this.Close();
            var serviceManager = new TbtServiceManager();
            // If the service is missing or fails to start, the dialog is already closed and no
            // modes are applied.
            if (!serviceManager.IsServiceExists() || !serviceManager.StartService())
            {
                return;
            }

            this.Port.UpdateNonErrorUserNotified(DeviceType.EP);
            this.Port.UpdateDeviceConnectionModes(DeviceType.EP);
            this.Port = null;
        }

        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            EtwLogger.Log.DebugTrace("OnWindowClosing approval form");

            // Skipped while the app reports that the service is going down.
            if (this.Port != null && !((App)Application.Current).IsServiceGoingDown)
            {
                this.Port.UpdateNonErrorUserNotified(DeviceType.EP);
            }

            if (this._messageBoxEx != null)
            {
                this._messageBoxEx.Close();
            }

            this._decisionChangedDevices.Clear();
            this.Devices.CollectionChanged -= this.Devices_CollectionChanged;
        }

        #endregion

        #region Internal classes

        /// <summary>
        /// Subscribes the given handler to each device it holds. Because Clear unhooks once per
        /// entry, a device added twice is unhooked twice.
        /// </summary>
        private class CallbackWrappedDevicesList : List<Device>
        {
            private readonly PropertyChangedEventHandler _callback;

            public CallbackWrappedDevicesList(PropertyChangedEventHandler callback)
            {
                this._callback = callback;
            }

            public new void Add(Device d)
            {
                base.Add(d);
                d.PropertyChanged += this._callback;
            }

            public new void Remove(Device d)
            {
                d.PropertyChanged -= this._callback;
                base.Remove(d);
            }

            public new void Clear()
            {
                foreach (var d in this)
                {
                    d.PropertyChanged -= this._callback;
                }

                base.Clear();
            }
        }

        #endregion

        /// <summary>
        /// Finds the selected item by reference among the combo box items and writes its position
        /// back to SelectedIndex. If no item matches, the index is left unchanged.
        /// </summary>
        private void ApproveComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cb = sender as ComboBox;
            if (cb == null)
            {
                return;
            }
            var index = 0;
            foreach (var item in cb.Items)
            {
                if (cb.SelectedItem == item)
                {
                    cb.SelectedIndex = index;
                }
                index++;
            }
        }
    }
}
