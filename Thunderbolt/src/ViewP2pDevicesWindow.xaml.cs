/*
 * Dialog for choosing a connection mode for each P2P device in DataStore.Me, with one tab per
 * device. On open it copies each device's ConnectionMode into Decision as the starting choice, and
 * it watches the device view so it can close itself when the view becomes empty. OK writes the
 * choices back through UpdateUserNotified and UpdateConnectionMode, but only when the service
 * exists and starts. Every close, including Cancel, unhooks the watcher and calls
 * UpdateUserNotified unless the app reports the service going down.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Thunderbolt.Model;

namespace Thunderbolt
{
    /// <summary>
    /// Interaction logic for ViewP2pDevicesWindow.xaml
    /// </summary>
    public partial class ViewP2pDevicesWindow : Window, INotifyPropertyChanged
    {
        private DataStore dataStore = DataStore.Me;

        /// <summary>
        /// A view over the store's P2P devices rather than a copy; its current item and position
        /// drive which tab is selected.
        /// </summary>
        public ICollectionView P2pDevices
        {
            get { return dataStore.P2PDevices; }
        }

        public Device SelectedDevice
        {
            get
            {
                return DeviceTabControl.SelectedContent as Device;
            }
            set
            {
                if (value == null) return;
                // MoveCurrentTo returns false when the device is not in the view, and the tab is
                // left unchanged. Otherwise the tab index follows the view position; for example,
                // the third device selects tab 2.
                if (!P2pDevices.MoveCurrentTo(value)) return;

                int index = P2pDevices.CurrentPosition;
                if (index >= 0)
                {
                    DeviceTabControl.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ViewP2pDevicesWindow()
        {
            InitializeComponent();

            DataContext = this;

            // store the current settings so we know what was changed
            foreach (Device device in P2pDevices)
            {
                device.Decision = device.ConnectionMode;
            }

            // monitor device changes while the dialog is up.
            P2pDevices.CollectionChanged += OnDevicesChanged;

            DeviceTabControl.SelectedIndex = 0;  // change selection to the first device

            Closing += OnWindowClosing;
        }

        private void OnWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The view belongs to the shared DataStore, so the handler is removed on every close
            // path.
            P2pDevices.CollectionChanged -= OnDevicesChanged;
            // The cast expects the running Application to be App; while it reports the service
            // going down, nothing is written.
            if (!(System.Windows.Application.Current as App).IsServiceGoingDown)
            {
                UpdateUserNotified();
            }
        }


        /// <summary>
        /// onPropertyChanged event
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Method for calling propertyChanged for visibility
        /// </summary>
        /// <param name="info">string</param>
        private void OnPropertyChanged(string info)
        {
            System.ComponentModel.PropertyChangedEventHandler psc = PropertyChanged;
            if (psc != null)
            {
                psc(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// OnDevicesChanged event
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">NotifyCollectionChangedEventArgs</param>
        private void OnDevicesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // When the last device leaves the view, the dialog closes itself, and this goes
            // through OnWindowClosing like any other close.
            if (P2pDevices.IsEmpty)
            {
                Close();
            }
        }

        private void UpdateUserNotified()
        {
            foreach (Device device in P2pDevices)
            {
                device.UpdateUserNotified();
            }
        }

        private void UpdateConnectionMode()
        {
            foreach (Device device in P2pDevices)
            {
                device.UpdateConnectionMode();
            }
        }

        /// <summary>
        /// OnButtonOK
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void OnButtonOK(object sender, RoutedEventArgs e)
        {
            // before storing the setting, check that the service is running
            TbtServiceManager serviceManager = new TbtServiceManager();
            // If the service is missing or fails to start, the dialog stays open and no choice is
            // written.
            if (serviceManager.IsServiceExists() && serviceManager.StartService())
            {
                UpdateUserNotified();
                UpdateConnectionMode();
                // Close raises Closing, so OnWindowClosing calls UpdateUserNotified a second time.
                Close();
            }
        }

        /// <summary>
        /// OnButtonCancel
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void OnButtonCancel(object sender, RoutedEventArgs e)
        {
            // Cancel skips UpdateConnectionMode, but OnWindowClosing still calls
            // UpdateUserNotified.
            Close();
        }

        private void OnDoNotConnect(object sender, RoutedEventArgs e)
        {
            // Each radio handler raises a change for P2pDevices so that bindings re-read the view
            // after a choice; all three handlers do the same thing.
            OnPropertyChanged("P2pDevices");
        }

        private void OnConnectOnce(object sender, RoutedEventArgs e)
        {
            OnPropertyChanged("P2pDevices");
        }

        private void OnAlwaysConnect(object sender, RoutedEventArgs e)
        {
            OnPropertyChanged("P2pDevices");
        }

        private void DeviceTabControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double ah = DeviceTabControl.ActualHeight;
        }
    }
}
