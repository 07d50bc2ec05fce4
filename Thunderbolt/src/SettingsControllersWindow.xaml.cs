/*
 * Code-behind for a window that lists controllers and software version details. It binds to its
 * own properties, each of which reads the shared DataStore.Me or the application's product version
 * and writes most values to the debug trace.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;

using Thunderbolt.Model;
using Thunderbolt.GUI;
using System.Windows.Forms;
using System.Windows.Controls;

namespace Thunderbolt
{
    /// <summary>
    /// Interaction logic for SettingsControllersWindow.xaml
    /// </summary>
    public partial class SettingsControllersWindow : Window
    {
        public SettingsControllersWindow()
        {

            InitializeComponent();
            // With DataContext set to this window, XAML bindings resolve against the properties
            // below; GetSwDetails runs on each construction of the window.
            DataContext = this;
            DataStore.Me.GetSwDetails();

        }

        public ObservableCollection<Controller> Controllers
        {
            get
            {
                // UpdateControllerDetails runs on every read, so each binding evaluation refreshes
                // controller data before the shared collection is returned.
                DataStore.Me.UpdateControllerDetails();
                return DataStore.Me.Controllers;
            }
        }

        public DataStore Data
        {
            get { return DataStore.Me; }
        }

        public string ServiceVersion
        {
            get
            {
                // Each read logs the value it returns, so trace output shows what the window
                // displayed.
                EtwLogger.Log.DebugTrace("Service Version: " + DataStore.Me.ServiceVersion);
                return DataStore.Me.ServiceVersion;
            }
        }

        public string ControllerDriverVersion
        {
            get
            {
                EtwLogger.Log.DebugTrace("Controller Driver Version: " + DataStore.Me.ControllerDriverVersion);
                return DataStore.Me.ControllerDriverVersion;
            }
        }

        public string NetworkingDriverVersion
        {
            get
            {
                EtwLogger.Log.DebugTrace("Networking Driver Version: " + DataStore.Me.NetworkingDriverVersion);
                return DataStore.Me.NetworkingDriverVersion;
            }
        }

        public string ApplicationVersion
        {
            get
            {
                EtwLogger.Log.DebugTrace("Application Version: " + System.Windows.Forms.Application.ProductVersion);
                // Windows Forms reports the product version of the entry assembly here.
                return System.Windows.Forms.Application.ProductVersion;
            }
        }

        public ImageSource WarningImage
        {
            get
            {
                // Creates a new ImageSource from the system warning icon on each read.
                return LowLevelUtils.GetSystemIconAsImage(System.Drawing.SystemIcons.Warning);
            }
        }

    }
}
