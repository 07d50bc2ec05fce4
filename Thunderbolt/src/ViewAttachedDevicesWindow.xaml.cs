/*
 * Shows the controllers tree from DataStore.Me and lets the user open the approval dialog for a
 * device by clicking its connection status.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Thunderbolt.Model;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;

namespace Thunderbolt
{
    /// <summary>
    /// Interaction logic for ViewAttachedDevicesWindow.xaml
    /// </summary>
    public partial class ViewAttachedDevicesWindow : Window
    {
        public ObservableCollection<Controller> Controllers
        {
            // Returns the shared collection itself rather than a copy, so the tree follows
            // controllers as DataStore.Me adds or removes them.
            get { return DataStore.Me.Controllers; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ViewAttachedDevicesWindow()
        {
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// Open approve device for a device
        /// </summary>
        /// <param name="device">Device</param>
        private void OpenApproveDevice(Device device)
        {
            if (device != null)
            {
                ScreenManager.Instance.showApproveDevice(device);
            }
        }

        /// <summary>
        /// Open approve device
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">MouseButtonEventArgs</param>
        private void OnDeviceStatus(object sender, MouseButtonEventArgs e)
        {
            Device selectedDevice = (Device)DevicesTree.SelectedValue;
            // Only devices whose status is clickable open the dialog; other devices return before
            // anything is logged.
            if (!selectedDevice.IsConnectionStatusClickable)
                return;

            EtwLogger.Log.Gui("Show ApproveAttachedDevices", "Attached Devices Window");
            // The click is logged first, and OpenApproveDevice then hands the device to
            // ScreenManager.
            OpenApproveDevice(selectedDevice);
        }

        public ImageSource WarningImage
        {
            get
            {
                // The image is built from the system warning icon on every read; it is not cached.
                return LowLevelUtils.GetSystemIconAsImage(System.Drawing.SystemIcons.Warning);
            }
        }
    }
}
