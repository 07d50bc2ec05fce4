/*
 * Settings dialog for the P2P options, bound to itself. The constructor loads the first entry
 * returned by DataStore.GetSettings into P2PHasIcon and P2PAutoApprove. OK pushes these values
 * back through SetSettings once the service is running. ResetWarnings clears the warnings
 * suppressed on devices and ports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Thunderbolt.Model;
using Thunderbolt.GUI;
using Thunderbolt.Resources;

namespace Thunderbolt
{
    /// <summary>
    /// ViewSettingsWindow
    /// </summary>
    public partial class ViewSettingsWindow : Window
    {
        public List<Settings> SettingsList;
        private ICommand _resetWarnings;

        private DataStore dataStore = DataStore.Me;

        public String InfoText
        {
            get
            {
                // The external GPU sentence is added only when at least one controller reports
                // SupportsExGpu.
                if (!dataStore.Controllers.Any(controller => controller.SupportsExGpu))
                {
                    return StringTable.SETTINGS_MORE_INFO;
                }
                else
                {
                    return StringTable.SETTINGS_MORE_INFO + " " + StringTable.SETTINGS_MORE_INFO_GPU;
                }
            }
        }

        public bool P2PHasIcon { get; set; }

        public bool P2PAutoApprove { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public ViewSettingsWindow()
        {
            InitializeComponent();

            DataContext = this;

            SettingsList = dataStore.GetSettings();
            // With a null or empty list, both flags keep their default value of false.
            if (SettingsList != null && SettingsList.Count > 0)
            {
                Settings firstSetting = SettingsList[0];
                P2PHasIcon = firstSetting.P2PAddsIcon;
                P2PAutoApprove = firstSetting.P2PAutoApprove;

            }
        }

        /// <summary>
        /// Implement OK button
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void OnButtonOK(object sender, RoutedEventArgs e)
        {
            EtwLogger.Log.Gui("Set", "");
            // before storing the setting, check that the service is running
            TbtServiceManager serviceManager = new TbtServiceManager();
            // If the service is missing or will not start, nothing is saved and the dialog stays
            // open.
            if (serviceManager.IsServiceExists() && serviceManager.StartService())
            {
                // Each pass writes a new Settings holding the two window flags, once per loaded
                // entry; a null list writes nothing, and the window still closes.
                foreach (Settings settings in SettingsList ?? Enumerable.Empty<Settings>())
                {
                    Settings newSettings = new Settings();
                    newSettings.P2PAddsIcon = P2PHasIcon;
                    newSettings.P2PAutoApprove = P2PAutoApprove;
                    dataStore.SetSettings(newSettings);
                }

                Close();
            }
        }

        /// <summary>
        /// Implement Cancel button
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void OnButtonCancel(object sender, RoutedEventArgs e)
        {
            EtwLogger.Log.Gui("Cancel", "");
            Close();
        }

        public ICommand ResetWarnings
        {
            get
            {
                // The command is built on the first read and reused after that.
                return _resetWarnings ?? (_resetWarnings = new CommandHelper(o =>
                {
                    // Both fields are static, so clearing them affects every device and port, not
                    // only those shown.
                    Device.SuppressedWarnings = EpWarning.None;
                    Port.SuppressedWarnings = Port.Warning.None;
                }, null));
            }
        }
    }
}
