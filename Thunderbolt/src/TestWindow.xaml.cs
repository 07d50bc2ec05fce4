/*
 * Test-mode control panel that binds its own properties to fields on the shared Wmi instance, so
 * editing a box changes the simulated topology settings directly. Buttons call a Wmi test method,
 * such as adding or removing a device, a P2P device or a port, and then call OnRefresh so the
 * change is picked up. Connect and disconnect go to DataStore.Me instead and do not refresh.
 * OnPreviewTextInput keeps typed input in the numeric boxes to digits.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

using Thunderbolt.Model;

namespace Thunderbolt
{
    /// <summary>
    /// TestWindow
    /// </summary>
    public partial class TestWindow : Window
    {
        /// <summary>
        /// Held as a field so every property and handler reads and writes the same singleton that
        /// the rest of the program uses.
        /// </summary>
        Wmi wmi = Wmi.Instance;

        /// <summary>
        /// Constructor
        /// </summary>
        public TestWindow ()
        {
            InitializeComponent();

            // The window binds to itself, so XAML paths such as NumberOfControllers resolve to the
            // properties below.
            DataContext = this;
        }

        public String NumberOfControllers
        {
            set
            {
                // Convert.ToInt16 returns 0 for null, throws FormatException for an empty string
                // and throws OverflowException outside -32768..32767, for example "40000"; the
                // other numeric setters convert the same way.
                wmi.testModeControllerCount = Convert.ToInt16(value);
            }
            get
            {
                return wmi.testModeControllerCount.ToString();
            }
        }

        public String PortsPerController
        {
            set
            {
                wmi.testModePortsPerController = Convert.ToInt16(value);
            }
            get
            {
                return wmi.testModePortsPerController.ToString();
            }
        }

        public String MaxPortChainSize
        {
            set
            {
                wmi.testModeMaxPortChainSize = Convert.ToInt16(value);
            }
            get
            {
                return wmi.testModeMaxPortChainSize.ToString();
            }
        }

        public bool P2pOnEveryPort
        {
            set
            {
                wmi.testModeP2pOnEveryPort = value;
            }
            get
            {
                return wmi.testModeP2pOnEveryPort;
            }
        }

        public bool IsP2POnly
        {
            set
            {
                wmi.testModeIsP2POnly = value;
            }
            get
            {
                return wmi.testModeIsP2POnly;
            }
        }

        public bool LongDeviceNames
        {
            set
            {
                wmi.testModeLongDeviceNames = value;
            }
            get
            {
                return wmi.testModeLongDeviceNames;
            }
        }

        public String MaxDeviceCount
        {
            set
            {
                wmi.testModeMaxDeviceCount = Convert.ToInt16(value);
            }
            get
            {
                return wmi.testModeMaxDeviceCount.ToString();
            }
        }

        public String MaxP2pCount
        {
            set
            {
                wmi.testModeMaxP2pCount = Convert.ToInt16(value);
            }
            get
            {
                return wmi.testModeMaxP2pCount.ToString();
            }
        }

        private void OnUpdate(object sender, System.Windows.RoutedEventArgs e)
        {
            wmi.OnRefresh();
        }

        private void OnAdd1Device(object sender, System.Windows.RoutedEventArgs e)
        {
            wmi.TestAddDevice();
            // Each test change is followed by OnRefresh so it reaches the views; OnUpdate only
            // refreshes.
            wmi.OnRefresh();
       }

        private void OnRemove1Device(object sender, System.Windows.RoutedEventArgs e)
        {
            wmi.TestRemoveDevice();
            wmi.OnRefresh();
        }

        private void OnAdd1P2p(object sender, System.Windows.RoutedEventArgs e)
        {
            wmi.TestAddP2pDevice();
            wmi.OnRefresh();
        }

        private void OnRemove1P2p(object sender, System.Windows.RoutedEventArgs e)
        {
            wmi.TestRemoveP2pDevice();
            wmi.OnRefresh();
        }

        private void OnAddPort(object sender, System.Windows.RoutedEventArgs e)
        {
            // Ports added from this window are always created with DeviceType.EP.
            wmi.TestAddPort(DeviceType.EP);
            wmi.OnRefresh();
        }

        private void OnRemovePort(object sender, System.Windows.RoutedEventArgs e)
        {
            wmi.TestRemovePort();
            wmi.OnRefresh();
        }

        private void ConnectDevices(bool connect)
        {
            // Applies to every device in the data store at once, and no Wmi refresh follows.
            DataStore.Me.ConnectAllDevices(connect);
        }

        private void OnConnectAll(object sender, System.Windows.RoutedEventArgs e)
        {
            ConnectDevices(true);
        }

        private void OnDisconnectAll(object sender, System.Windows.RoutedEventArgs e)
        {
            ConnectDevices(false);
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            // Marking the event handled drops the typed text: "7" passes, while "a" or "-" matches
            // [^0-9]+ and is blocked.
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
