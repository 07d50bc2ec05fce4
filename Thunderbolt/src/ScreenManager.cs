/*
 * A lazily created singleton that decides which WPF windows, toasts and message boxes the tray
 * application shows. It reacts to changes in the shared DataStore and to startup arguments. The
 * constructor subscribes to the DataStore's Devices and Controllers collections, so added devices
 * flow through Devices_CollectionChanged into NotifyDevice and the approval windows, and added
 * controllers flow into the NVM update check. Open windows are tracked in windowList, keyed by
 * type name, or by a per-port name for approval windows; their Closing handlers drop the entries
 * again. When device management needs administrator rights and the process isn't elevated, the
 * show methods pass a window name or device UUID to RunAsAdmin, and ShowFirstWindow reads those
 * same keys in the restarted instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Security.Principal;
using System.Windows;
using System.Windows.Interop;
using Thunderbolt.GUI;
using Thunderbolt.Model;
using Thunderbolt.Resources;

namespace Thunderbolt
{
    class ScreenManager
    {
        /// <summary>
        /// Keys shared by RestartArgs and ShowFirstWindow/MarkIfRestartedForShowingDevice; the
        /// elevated instance finds what to open only if both sides use the same strings.
        /// </summary>
        private const string DeviceKey = "Device";
        private const string WindowKey = "Window";
        private const string AttachedDevicesWindowKey = "AttachedDevicesWindow";
        /// <summary>
        /// Shared DataStore instance whose Devices and Controllers collections the constructor
        /// subscribes to.
        /// </summary>
        DataStore dataStore = DataStore.Me;
        /// <summary>
        /// One entry per open window: the Type.Name for single-instance windows, or
        /// nameForDeviceApprovalWindow(port) for approval windows, so each port gets at most one
        /// approval window.
        /// </summary>
        Dictionary<string, Window> windowList = new Dictionary<string, Window>();
        /// <summary>
        /// Keyed "controllerIndex.portNumber", for example "0.2"; ShowPortsErrors builds these keys
        /// and later parses them back.
        /// </summary>
        Dictionary<string, ErrorMessageBox> errorMessageBoxesList = new Dictionary<string, ErrorMessageBox>();
        /// <summary>
        /// Cascade offsets for approval windows, each one twentieth of the work area; a work area
        /// whose right edge is 1920 gives rightStep 96.
        /// </summary>
        double downStep;
        double rightStep;
        /// <summary>
        /// Startup parameter keys; RunAsAdmin copies TestWithNoService into the elevated instance's
        /// arguments when this instance has it.
        /// </summary>
        public string TestScreenKey = "TestScreen";
        public string TestWithNoService = "NoService";
        /// <summary>
        /// Once ShowIfInSafeMode sets this, the safe-mode box is not shown again for the life of
        /// this instance.
        /// </summary>
        bool _safeModeMsgShown = false;
        /// <summary>
        /// Set by MarkIfRestartedForShowingDevice; while set, it suppresses the new-device approval
        /// toast and the NVM update dialog until ClearMarkForRestartedForShowingDevice runs.
        /// </summary>
        bool toastAlreadyShown = false;
        
        bool SafeModeMessageShown
        {
            get
            {
                return _safeModeMsgShown;
            }
            set
            {
                _safeModeMsgShown = value;
            }
        }

        /// <summary>
        /// Singleton backing field and its lock object, used only by Instance.
        /// </summary>
        static ScreenManager screenManager = null;
        static object synScreenManager = new object();
        /// <summary>
        /// Checked before creating any window that needs the service to exist or start.
        /// </summary>
        TbtServiceManager serviceManager = new TbtServiceManager();

        /// <summary>
        /// Private, so only Instance creates it; the work area is read once here, so later
        /// resolution changes don't alter the cascade steps.
        /// </summary>
        ScreenManager()
        {
            Rect r = SystemParameters.WorkArea;
            rightStep = r.Right / 20.0;
            downStep = r.Bottom / 20.0;
            // CollectionChanged reports only later changes, so devices already in the collection
            // are not raised here; ShowFirstWindow walks dataStore.Devices for those.
            dataStore.Devices.CollectionChanged += new NotifyCollectionChangedEventHandler(Devices_CollectionChanged);
            // Delegates are used to avoid issues on Threads
            dataStore.Controllers.CollectionChanged += new NotifyCollectionChangedEventHandler((sender, args) =>
            {
                // Removals and resets report -1 and are ignored; only the first new item is
                // checked for the NVM update.
                if (args.NewStartingIndex >= 0)
                {
                    ShowNvmUpdateDialog((Controller)args.NewItems[0]);
                }
            });
        }

        /// <summary>
        /// Meant to pair with WarningClosed around a warning's lifetime; both cast App.Current to
        /// App and throw if the running application is another type.
        /// </summary>
        public static void WarningOpened()
        {
            var app = (App)App.Current;
            app.DisableIcon();
        }

        public static void WarningClosed()
        {
            var app = (App)App.Current;
            app.EnableIcon();
        }

        /// <summary>
        /// Handles only adds: it wires the new device's DoneUpdater handlers, may send an approval
        /// toast, runs NotifyDevice at once, and may mark a boot-approved device as notified.
        /// </summary>
        void Devices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewStartingIndex >= 0)
            { // Add
                Device d = e.NewItems[0] as Device;
                // These handlers run on every DoneUpdater raise for this device: NotifyDevice is
                // re-run, then the NVM check for the device's controller.
                d.DoneUpdater += NotifyDevice;
                d.DoneUpdater += device => ShowNvmUpdateDialog(device.Port.Controller);

                //To make sure that both toast and approve window won't be displayed for same device, we are testing this delegate with if condition
                if (d.UserNotified != UserNotified.Notified)
                {
                    // WarningToast is attached only if the device isn't yet Notified when added;
                    // WarningToast also re-checks this itself at each raise.
                    d.DoneUpdater += WarningToast;
                }

                // The toast is skipped while a restart mark is set, because the restarted instance
                // already opened what the user asked for.
                if (d.IsApprovalNeeded && !toastAlreadyShown)
                {
                    ToastManager.Send(StringTable.INFO_NEW_DEVICES_ATTACHED_BALLOON_TITLE, ToastAction.ApproveAttachedDevices, d.UUID);
                }
                // Runs right after the toast, so an approval window can open as well when
                // elevation isn't required.
                NotifyDevice(d);
                //Making UserNotified True if Boot Approved & Tunneled
                if (d.BootApproved && d.Tunneled && !d.HasErrors && d.UserNotified == UserNotified.None)
                {
                    // For a boot-approved, tunnelled, error-free device never notified before:
                    // connect-once mode gets a toast, and either way the device is marked notified
                    // so WarningToast later does nothing.
                    if (d.ConnectionMode == ThunderBoltConnectionMode.ConnectOnce)
                    {
                        ToastManager.Send(StringTable.BOOT_APPROVED_NOT_IN_ACL, ToastAction.ApproveAttachedDevices, d.UUID);
                    }
                    d.UpdateUserNotified();
                }
            }
        }

        /// <summary>
        /// Returns silently for devices with errors, for devices needing no approval, or when admin
        /// rights are required but missing; EP devices get the per-port approval window and others
        /// the P2P window.
        /// </summary>
        void NotifyDevice(Device d)
        {
            if (d.HasErrors)
            {
                return;
            }
            if (d.IsApprovalNeeded)
            {
                if (!IsAdmin() && dataStore.DeviceManagementRequiresAdmin)
                {
                    return;
                }
                if (d.IsEp)
                {
                    Window window;
                    // An existing approval window for this port is only raised, skipping the log
                    // entry and any repositioning.
                    if (windowList.TryGetValue(nameForDeviceApprovalWindow(d), out window))
                    {
                        BringToFront(window);
                        return;
                    }
                    EtwLogger.Log.Gui("Show ApproveAttachedDevices", "New Device");
                    showApproveAttachedEPDevices(d.Port);
                }
                else
                {
                    showViewP2pDevices(d);
                }
            }
        }

        public void WarningToast(Device device)
        {
            // Sends at most one warning toast per device: only for tunnelled, error-free devices
            // with warnings and popups not suppressed, and marking the device notified afterwards
            // blocks repeats.
            if (device.UserNotified == UserNotified.Notified || device.HasErrors || device.SuppressPopups || !device.HasWarnings || !device.Tunneled)
            {
                return;
            }
            ToastManager.Send(StringTable.DEVICE_WARNING_TOAST, ToastAction.ViewAttachedDevices, device.UUID);
            device.UpdateUserNotified();
        }

        string nameForDeviceApprovalWindow(Device d)
        {
            return nameForDeviceApprovalWindow(d.Port);
        }

        string nameForDeviceApprovalWindow(Port port)
        {
            // Type name, port display number and controller display ID joined without separators;
            // port 2 on controller 1 gives "ApproveAttachedDevicesWindow21".
            return String.Concat(typeof(ApproveAttachedDevicesWindow).Name, port.DisplayPortNumber, port.Controller.DisplayID);
        }

        /// <summary>
        /// Position of the most recently placed approval window; -1 means none yet, so
        /// PositionSideBySide seeds from the screen centre.
        /// </summary>
        double LastLeft = -1;
        double LastTop = -1;

        public static ScreenManager Instance
        {
            get
            {
                // Every read takes the lock, so two threads racing on first use still create a
                // single instance.
                lock (synScreenManager)
                {
                    if (screenManager == null)
                    {
                        screenManager = new ScreenManager();
                    }
                }
                return screenManager;
            }
        }

        public bool IsExitBlockingScreenOpen
        {
            get
            {
                // True while the settings, controllers or approved-devices window is registered;
                // CloseScreensDueToServiceDown leaves these same three open.
                Window settingsWindow = FindWindow(typeof(ViewSettingsWindow).Name);
                Window controllersWindow = FindWindow(typeof(SettingsControllersWindow).Name);
                Window approvedDevicesWindow = FindWindow(typeof(ManageApprovedDevicesWindow).Name);

                return (settingsWindow != null) || (controllersWindow != null) || (approvedDevicesWindow != null);
            }
        }

        #region Window opening management

        void onWindowClosing(object sender, CancelEventArgs e)
        {
            // The runtime type name matches the key FindOrCreateWindow used, so closing drops the
            // entry and the next request creates a fresh window.
            string windowName = sender.GetType().Name;
            windowList.Remove(windowName);
        }

        void onApprovalWindowClosing(object sender, CancelEventArgs e)
        {
            Rect r = SystemParameters.WorkArea;
            var approvalWindow = (ApproveAttachedDevicesWindow)sender;
            var windowName = nameForDeviceApprovalWindow(approvalWindow.Port);

            // If the closing window holds the last cascade slot, the slot steps back so the next
            // window reuses it. With right 1920, width 400 and step 96, LastLeft 576 becomes 480.
            // LastLeft 50 becomes -46, because C# % keeps the dividend's sign, and
            // PositionSideBySide then reseeds from the centre.
            try
            {
                Window window = windowList[windowName];
                // adjust positions so next screen fits
                if (window.Left == LastLeft)
                {
                    LastLeft = (LastLeft - rightStep) % (r.Right - window.Width);
                }
                if (window.Top == LastTop)
                {
                    LastTop = (LastTop - downStep) % (r.Bottom - window.Height);
                }
                windowList.Remove(windowName);
            }
            catch
            {
            }
        }

        Window FindWindow(string newWindowName)
        {
            // Returns null when no window is registered under that name.
            if (windowList.ContainsKey(newWindowName))
            {
                return windowList[newWindowName];
            }
            return null;
        }

        // can return null if the service is not present
        Window FindOrCreateWindow(Type newWindow, bool allowNonAdmin = false)
        {
            // Returns null when the service is missing. With allowNonAdmin false the service must
            // also start; with true, existence alone is enough.
            if (!serviceManager.IsServiceExists())
            {
                return null;
            }
            if (!allowNonAdmin && !serviceManager.StartService())
            {
                return null;
            }
            // Reuses the registered window, so repeated requests raise one instance instead of
            // stacking copies.
            Window window = FindWindow(newWindow.Name);

            // Create only if required
            if (window == null)
            {
                // Activator.CreateInstance needs a public parameterless constructor on the window
                // type.
                window = (Window)Activator.CreateInstance(newWindow);
                window.Closing += new CancelEventHandler(onWindowClosing);
                windowList[newWindow.Name] = window;
            }

            return window;
        }

        public void UpdateUserNotifiedForNonAdminCancel()
        {
            // No-op when elevated; otherwise, for every port of every controller, calls
            // UpdateNonErrorUserNotified for both EP and P2P devices.
            if (IsAdmin())
            {
                return;
            }
            foreach (Controller controller in this.dataStore.Controllers)
            {
                foreach (Port port in controller.Ports)
                {
                    port.UpdateNonErrorUserNotified(DeviceType.EP);
                    port.UpdateNonErrorUserNotified(DeviceType.P2P);
                }
            }
        }

        // not an override
        void PositionBottomRight(Window window)
        {
            // Uses ActualWidth/ActualHeight, which WPF reports as 0 until the window has been laid
            // out, so placement accounts for size only after rendering.
            Rect r = SystemParameters.WorkArea;
            window.Left = r.Right - window.ActualWidth;
            window.Top = r.Bottom - window.ActualHeight;
        }

        void PositionSideBySide(Window window)
        {
            Rect r = SystemParameters.WorkArea;

            // Cascades windows down and to the right. With work area 1920x1040, window 400x300 and
            // steps 96/52, the seeds are 664 and 208, so the first window lands at 760,260 and the
            // next at 856,312. The modulo wraps positions that would pass the usable width (1520)
            // or height (740) back toward the origin.
            if (this.LastLeft < 0)
            {
                this.LastLeft = r.Right / 2 - window.Width / 2 - this.rightStep;
            }
            if (this.LastTop < 0)
            {
                this.LastTop = r.Bottom / 4 - this.downStep;
            }
            this.LastLeft = window.Left = (this.LastLeft + this.rightStep) % (r.Right - window.Width);
            this.LastTop = window.Top = (this.LastTop + this.downStep) % (r.Bottom - window.Height);
        }

        void BringToFront(Window window)
        {
            if (window == null)
            {
                return;
            }
            // Show makes it visible; toggling Topmost on then off lifts it above other windows
            // without pinning it. Exceptions are swallowed, including the
            // InvalidOperationException WPF throws when showing a closed window.
            try
            {
                window.Show();
                window.Topmost = true;
                window.Topmost = false;
                // necessary to make the window active again when
                // shown if it was active when it was hidden.
                window.Activate();
                window.WindowState = WindowState.Normal;
            }
            catch { }
        }

        #endregion 

        #region Admin
        Dictionary<string, string> RestartArgs(Device device)
        {
            // Single-entry arguments read back by ShowFirstWindow's Device branch, which looks the
            // UUID up with FindDevice.
            return new Dictionary<string, string>
            {
                [DeviceKey] = device.UUID,
            };
        }

        Dictionary<string, string> RestartArgs(Type windowType)
        {
            return new Dictionary<string, string>
            {
                [WindowKey] = windowType.Name,
            };
        }

        internal bool RunAsAdmin()
        {
            // Sends the UUID of a freshly built Device, not a listed one; when FindDevice finds
            // nothing, ShowFirstWindow carries on with its general startup path.
            return RunAsAdmin(RestartArgs(new Device(new Port(new Controller()))));
        }
        
        bool IsAdmin()
        {
            return TbtAdminManager.IsAdmin();
        }

        bool RunAsAdmin(Type windowType)
        {
            return RunAsAdmin(RestartArgs(windowType));
        }

        bool RunAsAdmin(Device device)
        {
            return RunAsAdmin(RestartArgs(device));
        }

        bool RunAsAdmin(Dictionary<string, string> args)
        {
            var app = (App)App.Current;
            // Mutates the caller's dictionary so the elevated instance keeps the no-service test
            // flag, then returns TbtAdminManager's result.
            if (app.StartupArgs.ContainsKey(TestWithNoService))
            {
                args[TestWithNoService] = TestWithNoService;
            }
            return TbtAdminManager.RunAsAdmin(args);
        }

        #endregion 

        #region Involking Windows

        internal void ShowViewAttachedDevices(Device device = null)
        {
            // Selection is set before the window opens, so it can show the chosen device;
            // allowNonAdmin lets it open without starting the service.
            if (device != null)
            {
                device.Selected = true;
            }
            Window window = FindOrCreateWindow(typeof(ViewAttachedDevicesWindow), /*allowNonAdmin*/ true);
            BringToFront(window);
        }

        public void showApproveAttachedEPDevices(Port port)
        {

            // Elevation is checked first: a non-admin user under admin-only management gets a
            // restart naming the port's first approval-relevant EP device, and no window here.
            if (dataStore.DeviceManagementRequiresAdmin && !IsAdmin())
            {
                RunAsAdmin(port.FirstEpApprovalRelevant);
                return;
            }
            if (!serviceManager.IsServiceExists() || !serviceManager.StartService())
            {
                return;
            }

            string windowName = nameForDeviceApprovalWindow(port);
            Window window = FindWindow(windowName);
            if (window == null)
            {
                // The port is passed to the window's constructor and onApprovalWindowClosing is
                // attached, so closing also frees its cascade slot.
                window = (Window)Activator.CreateInstance(typeof(ApproveAttachedDevicesWindow), new object[] { port });
                window.Closing += new CancelEventHandler(onApprovalWindowClosing);
                windowList[windowName] = window;
            }
            // if it was not already visible, re-position
            bool notWasVisible = window.Visibility != Visibility.Visible;
            BringToFront(window);
            if (notWasVisible)
            {
                PositionSideBySide(window);
            }
        }

        internal void showViewP2pDevices(Device device)
        {
            EtwLogger.Log.DebugTrace("Show ViewP2pDevices window");
            // Restarts elevated with the device UUID when given one, otherwise with the window
            // type name, as ShowFirstWindow does for startup.
            if (!IsAdmin() && dataStore.DeviceManagementRequiresAdmin)
            {
                if (device != null)
                {
                    RunAsAdmin(device);
                }
                else
                {
                    RunAsAdmin(typeof(ViewP2pDevicesWindow));
                }
                return;
            }

            // The as-cast gives null when FindOrCreateWindow returns null, and BringToFront then
            // does nothing.
            ViewP2pDevicesWindow window = FindOrCreateWindow(typeof(ViewP2pDevicesWindow)) as ViewP2pDevicesWindow;
            if (window != null)
            {
                window.SelectedDevice = device;
            }
            BringToFront(window);
        }

        internal void showApproveDevice(Device d)
        {
            // EP devices are approved per port; other devices go to the P2P window with the device
            // preselected.
            if (d.IsEp)
            {
                showApproveAttachedEPDevices(d.Port);
            }
            else
            {
                showViewP2pDevices(d);
            }
        }

        internal void showManageApprovedDevices()
        {
            Type t = typeof(ManageApprovedDevicesWindow);
            //User has requested to change Service Mode but there is no service; to allow the user to change the mode, we allow it with admin right
            if ((dataStore.DeviceManagementRequiresAdmin || !serviceManager.IsServiceRunning()) && !IsAdmin())
            {
                RunAsAdmin(t);
                return;
            }
            Window window = FindOrCreateWindow(t);
            BringToFront(window);
        }

        internal void showViewSettingsWindow()
        {
            EtwLogger.Log.DebugTrace("Show ViewSettings window");
            Type t = typeof(ViewSettingsWindow);
            //User has requested to change Service Mode but there is no service; to allow the user to change the mode, we allow it with admin right
            if ((dataStore.DeviceManagementRequiresAdmin || !serviceManager.IsServiceRunning()) && !IsAdmin())
            {
                RunAsAdmin(t);
                return;
            }
            Window window = FindOrCreateWindow(t);
            BringToFront(window);
        }
        
        internal void showSettingsControllersWindow()
        {
            EtwLogger.Log.DebugTrace("Show SettingsControllers window");
            Type t = typeof(SettingsControllersWindow);
            // Only a stopped service forces elevation here; the admin-only management setting
            // isn't checked.
            if (!serviceManager.IsServiceRunning() && !IsAdmin())
            {
                RunAsAdmin(t);
                return;
            }
            Window window = FindOrCreateWindow(t);
            BringToFront(window);
        }

        internal void showTestWindow()
        {
            Window window = FindOrCreateWindow(typeof(TestWindow));
            BringToFront(window);
        }

        internal bool ShowWarningAndConfirm(string text, string caption)
        {
            // Modal; returns true only for Yes, so No or closing the box counts as a refusal.
            return MessageBox.Show(text, caption, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes;
        }
        internal void ShowError(string text, string caption)
        {
            MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        internal bool IsWindowDisplayed(Type windowType)
        {
            // Counts any registered window, even a hidden one, since entries leave the map only on
            // Closing.
            string windowName = windowType.Name;
            return windowList.ContainsKey(windowName);
        }

        public bool isApprovalFormOpen()
        {
            // True for the P2P window or any port's approval window; ShowFirstWindow uses this to
            // avoid stacking the default view over approvals.
            if (IsWindowDisplayed(typeof(ViewP2pDevicesWindow)))
            {
                return true;
            }
            foreach (Port port in dataStore.GetAllPorts())
            {
                if (windowList.ContainsKey(nameForDeviceApprovalWindow(port)))
                {
                    return true;
                }
            }
            return false;
        }

        internal bool ShowOpenWarnings()
        {
            // Scans the application's windows because warning boxes aren't registered in
            // windowList; the lazy query is enumerated again by Any.
            var warnings = Application.Current.Windows.OfType<WarningMessageBox>();
            foreach (var warning in warnings)
            {
                BringToFront(warning);
            }
            return warnings.Any();
        }
        #endregion

        #region External Screeen Launcher Handlers

        // It is possible that if another app attempt to open this app, this method will be called. 
        internal bool OtherAppAskingBringScreensToFocus()
        {
            // show that we are processing the command in all cases
            bool shown = false;
            // Returns true exactly when windowList has at least one entry, each of which has been
            // raised.
            foreach (KeyValuePair<string, Window> entry in windowList)
            {
                BringToFront(entry.Value);
                shown = true;
            }
            return shown;
        }

        // It is possible that if another app attempt to open this app, this method will be called. 
        internal bool OtherAppRequestingShowApprovalWindow()
        {
            // show that we are processing the command in all cases
            bool shown = false;
            // Launch non-visible windows if needed
            foreach (Port p in dataStore.GetAllPorts())
            {
                // A port with an EP device wanting approval opens its window when permitted;
                // otherwise only a toast is sent, with no elevated restart.
                if (p.FirstEpApprovalWanted != null)
                {
                    shown = true;
                    if (IsAdmin() || !dataStore.DeviceManagementRequiresAdmin)
                    {
                        EtwLogger.Log.Gui("Show ApproveAttachedDevices", "Other App Requesting");
                        showApproveAttachedEPDevices(p);
                    }
                    else
                    {
                        ToastManager.Send(StringTable.INFO_NEW_DEVICES_ATTACHED_BALLOON_TITLE, ToastAction.ApproveAttachedDevices, p.FirstEpDevice.UUID);
                    }
                }
                // P2P devices follow the same rule as EP devices, using the port's P2P device for
                // both the window and the toast.
                if (p.HasP2P && p.P2PDevice.IsApprovalRelevant)
                {
                    shown = true;
                    if (IsAdmin() || !dataStore.DeviceManagementRequiresAdmin)
                    {
                        showViewP2pDevices(p.P2PDevice);
                    }
                    else
                    {
                        ToastManager.Send(StringTable.INFO_NEW_DEVICES_ATTACHED_BALLOON_TITLE, ToastAction.ApproveAttachedDevices, p.P2PDevice.UUID);
                    }
                }
            }
            return shown;
        }
        
        public void ShowPortsErrors()
        {
            // display new errors
            for (int c = 0; c < dataStore.Controllers.Count; c++)
            {
                var controller = dataStore.Controllers[c];
                foreach (Port port in controller.Ports)
                {
                    // Uses the list position c, not the controller's DisplayID, so reordering
                    // Controllers changes which key a port maps to.
                    var portName = c.ToString() + "." + port.DisplayPortNumber;
                    // display errors
                    ErrorMessageBox mbx;
                    if (!errorMessageBoxesList.TryGetValue(portName, out mbx))
                    {
                        // A dialog is created only for a non-empty error; ports without one and
                        // without a dialog are left alone.
                        if (!string.IsNullOrEmpty(port.ErrorToDisplay))
                        {
                            // The OK callback is port.UpdateErrorsUserNotified, so confirming the
                            // dialog updates the port's error notification state.
                            mbx = new ErrorMessageBox(port.ErrorToDisplay, StringTable.POPUP_HEADER, new ErrorMessageBox.OnOk(port.UpdateErrorsUserNotified));

                            mbx.Closed += new EventHandler(mbx_Closed);
                            errorMessageBoxesList.Add(portName, mbx);
                            BringToFront(mbx);
                        }
                    }
                    // If we already have a dialog being displayed, we need to close
                    // it and open a new one since the error text may have changed
                    else if (!string.IsNullOrEmpty(port.ErrorToDisplay) && mbx.error == port.ErrorToDisplay)
                    {
                        BringToFront(mbx);
                    }
                    else if (!string.IsNullOrEmpty(port.ErrorToDisplay))
                    {
                        // The existing dialog gets the new error text in place and is raised
                        // again, rather than being closed and reopened.
                        mbx.error = port.ErrorToDisplay;
                        BringToFront(mbx);
                    }
                    else
                    {
                        // No need to show error anymore (those propably were fixed), but still in dictionary so we'll delete the item 
                        errorMessageBoxesList.Remove(portName);
                        mbx.Close();
                    }

                }
            }
            // If there are dialogs that belong to devices that removed, remove them. 
            List<string> keysToRemove = new List<string>();
            foreach (string portName in errorMessageBoxesList.Keys)
            {
                // Keys are split back into controller index and port number; a port is stale when
                // its index is past the end or no port has that DisplayPortNumber.
                string[] parts = portName.Split('.');
                int controllerIndex = int.Parse(parts[0]);
                uint portIndex = uint.Parse(parts[1]);
                if (controllerIndex >= dataStore.Controllers.Count)
                {
                    keysToRemove.Add(portName);
                }
                else
                {

                    if (dataStore.Controllers[controllerIndex].Ports.FirstOrDefault(p => p.DisplayPortNumber == portIndex) == null)
                    {
                        keysToRemove.Add(portName);
                    }
                }

            }
            // Removal is collected first because a Dictionary can't be modified while its Keys are
            // being enumerated.
            foreach (string key in keysToRemove)
            {
                var mbx = errorMessageBoxesList[key];
                errorMessageBoxesList.Remove(key);
                mbx.Close();
            }
        }

        public void ShowIfInSafeMode()
        {
            if (SafeModeMessageShown)
            {
                return;
            }
            foreach (Controller c in dataStore.Controllers)
            {
                // Stops at the first powered-on controller in safe mode; this modal box blocks
                // until dismissed.
                if (c.PoweredOn && c.SafeMode)
                {
                    MessageBox.Show(StringTable.INFO_SAFE_MODE, StringTable.ERROR_MSG_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                    SafeModeMessageShown = true;
                    return;
                }
            }
        }

        void mbx_Closed(object sender, EventArgs e)
        {
            ErrorMessageBox mbx = sender as ErrorMessageBox;
            // The return right after Remove matters, because continuing the foreach after
            // modifying the dictionary throws InvalidOperationException.
            foreach (var userErrMap in errorMessageBoxesList)
            {
                if (mbx == userErrMap.Value)
                {
                    errorMessageBoxesList.Remove(userErrMap.Key);
                    return;
                }
            }
        }

        #endregion

        // Called for each instance after it starts
        internal void ShowFirstWindow(Dictionary<string, string> startupParams)
        {
            // Steps run in order: test window, attached-devices flag, explicit Window key (which
            // returns), Device key, port errors, pending approvals, then the default view and
            // safe-mode check.
            if (Wmi.Instance.isTestMode || startupParams.ContainsKey(TestScreenKey))
            {
                Wmi.Instance.isTestMode = true;
                showTestWindow();
            }
            if (startupParams.ContainsKey(AttachedDevicesWindowKey))
            {
                ShowViewAttachedDevices();
            }

            // Check first if a screen should be opened explicitly.
            if (startupParams.ContainsKey(WindowKey))
            {
                string windowName = startupParams[WindowKey];
                EtwLogger.Log.Gui("Show " + windowName, "Startup params");
                // Unknown window names match no case, but the method still returns without the
                // general startup path.
                switch (windowName)
                {
                    case "ManageApprovedDevicesWindow":
                        showManageApprovedDevices();
                        break;
                    case "ViewSettingsWindow":
                        showViewSettingsWindow();
                        break;
                    case "SettingsControllersWindow":
                        showSettingsControllersWindow();
                        break;
                    case "ViewP2pDevicesWindow":
                        showViewP2pDevices(null);
                        break;
                }
                return;
            }
            if (startupParams.ContainsKey(DeviceKey))
            {
                EtwLogger.Log.Gui("Show ApproveAttachedDevices", "Startup params");
                string uuid = startupParams[DeviceKey];
                // An unknown UUID falls through to the general path instead of returning.
                Device device = dataStore.FindDevice(uuid);
                if (device != null)
                {
                    showApproveDevice(device);
                    return;
                }
            }

            // screenManager is the static singleton, which is this object when ShowFirstWindow is
            // reached through Instance.
            screenManager.ShowPortsErrors();

            if (screenManager.isApprovalFormOpen())
            {
                return;
            }
            //Listing All the devices.
            foreach (Device d in dataStore.Devices)
            {
                // Reopens approval for devices that are approval-relevant and already notified;
                // when elevation is needed and missing, showApproveDevice starts a restart, so the
                // loop stops after the first device.
                if (d.IsApprovalRelevant && d.UserNotified == UserNotified.Notified
                )
                {
                    EtwLogger.Log.Gui("Show ApproveAttachedDevices", "Init - Approval Relevant");
                    showApproveDevice(d);
                    if (dataStore.DeviceManagementRequiresAdmin && !IsAdmin())
                    {
                        return;
                    }
                }
            }
            if (screenManager.isApprovalFormOpen())
            {
                return;
            }

            // "SILENT" suppresses only the default attached-devices window; the safe-mode check
            // below still runs.
            if (!startupParams.ContainsKey("SILENT"))
            {
                screenManager.ShowViewAttachedDevices();
            }
            screenManager.ShowIfInSafeMode();

        }
        // mark that no need to pop join or warning for the first time because restart was used to select a window/perform an approve/refuse action
        // and we don't want to reject user action with an popup that may stay (unobscurred) on top
        public void MarkIfRestartedForShowingDevice(Dictionary<string, string> startupParams)
        {
            // we always want to pop toast if nothing was required, otherwise the user has already been informed of something
            if (startupParams.ContainsKey(DeviceKey) || startupParams.ContainsKey(WindowKey))
            {
                // Set only when the restart carried a Device or Window key; other startups leave
                // new-device toasts enabled.
                toastAlreadyShown = true;
            }
        }

        // clear so every subsequent event generates a toast
        public void ClearMarkForRestartedForShowingDevice()
        {
            // Re-enables the approval toast and the NVM dialog check.
            toastAlreadyShown = false;
        }

        /// <summary>
        /// Close all screens that use the service.
        /// </summary>
        public void CloseScreensDueToServiceDown()
        {
            // ToList takes a snapshot, so removing entries inside the loop doesn't break
            // enumeration. Close raises Closing, whose handlers already remove most entries; the
            // later Remove returns false without throwing for a missing key.
            foreach (var pair in windowList.Where(pair => pair.Key != typeof(ViewSettingsWindow).Name &&
                                                          pair.Key != typeof(SettingsControllersWindow).Name &&
                                                          pair.Key != typeof(ManageApprovedDevicesWindow).Name).ToList())
            {
                pair.Value.Close();
                windowList.Remove(pair.Key);
            }


        }

        #region NvmUpdateDailog
        bool NeedsNvmUpdateDialog(Controller controller)
        {
            // Returns false while a restart mark is set, for a powered-off controller, for any
            // device ID other than the two listed, or when NvmVersion is NOT_APPLICABLE; otherwise
            // the major version decides.
            if (toastAlreadyShown)
            {
                return false;
            }
            if (!controller.PoweredOn)
            {
                return false;
            }
            if (controller.DeviceId != "(1575)" && controller.DeviceId != "(1577)")
            {
                return false;
            }
            if (controller.NvmVersion == StringTable.NOT_APPLICABLE)
            {
                return false;
            }
            // Any NVM major version below 16 requires upgrade
            if (new Version(controller.NvmVersion).Major < 16)
            {
                return true;
            }
            return false;
        }
        void ShowNvmUpdateDialog(Controller controller)
        {
            try
            {
                if (NeedsNvmUpdateDialog(controller))
                {
                    EtwLogger.Log.Gui("Show NvmUpdateDialog", "");
                    // allowNonAdmin lets the dialog open with the service present but not started;
                    // as a single-instance window, repeat triggers only raise it.
                    Window window = FindOrCreateWindow(typeof(NvmUpdateDialog), true);
                    BringToFront(window);
                }
            }
            catch (Exception e)
            {
                // Parsing or window errors are logged rather than rethrown, so the
                // collection-change and DoneUpdater handlers that call this keep working.
                EtwLogger.Log.ErrorTrace(e);
            }
        }
        #endregion
    }

}
