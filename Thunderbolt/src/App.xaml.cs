/*
 * Drives the tray application's life cycle from start to exit. OnStartup looks at the command-line
 * arguments, the user's identity and the service state, then either relaunches, quits, or becomes
 * the single main instance for the session. The main instance starts WMI event watchers and shows
 * the first screen. Watcher callbacks arrive off the UI thread and are passed through the
 * dispatcher to handlers that reload DataStore and then update the context menu and screens. A
 * service-exit event either shuts the app down or, when a screen blocks exit, clears device state
 * instead. OnExit stops the watchers and gives up the session mutex taken during startup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using Thunderbolt.GUI;
using Thunderbolt.Model;
using static Thunderbolt.Model.WMIConsts.Events;
using Thunderbolt.Resources;
using System.Windows.Input;

using System.IO.Pipes;

using Application = System.Windows.Application;
using System.Reflection;
using Microsoft.Toolkit.Uwp.Notifications;
using Windows.UI.Notifications;
using Windows.Data.Xml.Dom;

namespace Thunderbolt
{
    public partial class App : Application
    {
        #region Members
        private ScreenManager screenManager = ScreenManager.Instance;

        private ThunderboltContextMenu    contextMenu = new ThunderboltContextMenu();
        /// <summary>
        /// Parsed command-line arguments. OnStartup removes entries from this dictionary, and the
        /// relaunch paths pass it on, so its contents change while startup runs.
        /// </summary>
        public Dictionary<string, string> StartupArgs;
        private DataStore                 dataStore = DataStore.Me;
        /// <summary>
        /// Holds the per-session mutex and pipe server. TbtAdminManager.RestartApplication reaches
        /// it through the ThunderboltSingleton property to release the mutex and take it back
        /// around a relaunch.
        /// </summary>
        ThunderboltSingleton              thunderboltSingleton = new ThunderboltSingleton();

        private Wmi wmi = Wmi.Instance;
        System.Timers.Timer               instabilityTimer;
        /// <summary>
        /// Starts true. OnInstability clears it, and while it is false, further instability reports
        /// are ignored.
        /// </summary>
        private bool isServiceStable = true;

        /// <summary>
        /// Set by ServiceDown so that other code can tell the service is exiting. OnStartup resets
        /// it.
        /// </summary>
        public bool                       IsServiceGoingDown;

        public ThunderboltSingleton ThunderboltSingleton{
            get { return thunderboltSingleton; }
        }

        #endregion

        #region Global Utilities

        /// <summary>
        /// Blocks the calling thread until a debugger attaches, checking every two seconds.
        /// </summary>
        public static void StartDebug()
        {
            Debugger.Launch();
            while (!Debugger.IsAttached)
                Thread.Sleep(2000);
        }
        #endregion

        #region Utilities

        
        /// <summary>
        /// Turns "KEY=VALUE" arguments into entries. An argument without '=' maps to itself, so
        /// SILENT gives SILENT→SILENT, while "SILENT=" gives SILENT with an empty value. Only the
        /// text between the first and second '=' is kept, so "A=b=c" gives A→b. The first
        /// occurrence of a key wins over later duplicates.
        /// </summary>
        private Dictionary<string, string> ReadStartupEventArgs(StartupEventArgs e)
        {
            var ret = new Dictionary<string, string>();
            for (int i = 0; i < e.Args.Length; i++)
            {
                var parts = e.Args[i].Split('=').ToList();
                if (parts.Count >= 2)
                {
                    if (!ret.ContainsKey(parts[0]))
                        ret.Add(parts[0], parts[1]);
                }
                else if (parts.Count == 1)
                {
                    if (!ret.ContainsKey(parts[0]))
                        ret.Add(parts[0], parts[0]);
                }
            }
            return ret;
        }

        #region Event handlers

        /// <summary>
        /// Full refresh run on each WMI refresh event. Data is reloaded first because the menu and
        /// screen updates read from DataStore; then the safe-mode and port-error screens are
        /// applied again.
        /// </summary>
        private void OnRefresh()
        {
            OnRefreshData();
            contextMenu.UpdateApprovalDevicesSubmenu();
            contextMenu.EnableP2P();
            contextMenu.EnableACL();
            screenManager.ShowIfInSafeMode();
            screenManager.ShowPortsErrors();

        }

        /// <summary>
        /// Reloads controller, software, port and ACL data. Shared by OnRefresh and by startup.
        /// </summary>
        private void OnRefreshData()
        {
            dataStore.UpdateControllerDetails();
            dataStore.UpdateSwDetails();
            dataStore.UpdatePorts();
            dataStore.UpdateACL();

        }

        /// <summary>
        /// Runs on a thread-pool thread when the one-shot 1500 ms timer fires, because
        /// System.Timers.Timer has no synchronizing object set here.
        /// </summary>
        private void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            isServiceStable = true;
        }
        /// <summary>
        /// Only a call made while isServiceStable is true has any effect: it clears the flag and
        /// enables the one-shot timer. The timer is created on the first such call and reused
        /// afterwards, and AutoReset false makes it fire once per enable.
        /// </summary>
        public void OnInstability(InstabilityReasons e)
        {
            if (!isServiceStable)
                return;
            isServiceStable = false;
            if (instabilityTimer == null)
            {
                instabilityTimer = new System.Timers.Timer(1500);
                instabilityTimer.Elapsed += OnTimedEvent;
                instabilityTimer.AutoReset = false;
            }
            instabilityTimer.Enabled = true;
        }

        /// <summary>
        /// DisableIcon and EnableIcon swap the normal and disabled tray icons. Each removes one
        /// icon before showing the other, so only one is visible at a time.
        /// </summary>
        public void DisableIcon()
        {
            contextMenu.RemoveNotifyIcon();
            contextMenu.ShowDisabledIcon();
        }

        public void EnableIcon()
        {
            contextMenu.RemoveDisabledIcon();
            contextMenu.ShowNotifyIcon();
        }

        /// <summary>
        /// Handles a NotifyUser message from another instance of this app. The first screen-manager
        /// step that reports it handled the request ends the chain. The attached-devices view is
        /// shown only if no step handled it and a non-SL0 controller exists.
        /// </summary>
        void OnOtherTbtProcess()
        {

            if (screenManager.ShowOpenWarnings())
                return;

            if (screenManager.OtherAppAskingBringScreensToFocus())
                return;

            if (screenManager.OtherAppRequestingShowApprovalWindow())
                return;

            if (dataStore.HasNonSL0Controllers)
                screenManager.ShowViewAttachedDevices(null);
        }

        /// <summary>
        /// These callbacks are called from the pipe-server and WMI watcher threads.
        /// Dispatcher.Invoke runs the handler on the UI thread, which WPF objects require, and
        /// blocks the caller until the handler finishes.
        /// </summary>
        void OnOtherTbtProcessCallback()
        {
            Current.Dispatcher.Invoke(OnOtherTbtProcess);
        }

        void OnRefreshCallback()
        {
            Current.Dispatcher.Invoke(OnRefresh);
        }

        void OnExitCallback()
        {
            Current.Dispatcher.Invoke(ServiceDown);
        }


        void OnInstabilityCallback(InstabilityReasons e)
        {
            Current.Dispatcher.Invoke(() => OnInstability(e));
        }


        /// <summary>
        /// Removes param from the caller's dictionary, makes sure SILENT is present, and
        /// relaunches. For example, {RUN_YOURSELF→RUN_YOURSELF} becomes the argument string "
        /// SILENT=", so the new process takes the normal silent path instead of relaunching again.
        /// A true result means the new process started and this one is shutting down.
        /// </summary>
        private bool silentRestartWithParam(Dictionary<string, string> startParams, string param) 
        {
            EtwLogger.Log.DebugTrace("Restarting");
            startParams.Remove(param);
            if (!startParams.ContainsKey("SILENT"))
            {
                startParams.Add("SILENT", string.Empty);
            }
            return TbtAdminManager.RestartApplication(startParams);
        }

        #endregion

        #endregion

        protected override void OnStartup(StartupEventArgs e)
        {
            // Logs exceptions that nothing else handles, from any thread. This does not keep the
            // process from terminating.
            AppDomain.CurrentDomain.UnhandledException += ((object sender, UnhandledExceptionEventArgs args) =>
            {
                Model.EtwLogger.Log.ErrorTrace((Exception)args.ExceptionObject);
            });
            Thunderbolt.Model.EtwLogger.Log.InfoTrace(String.Format("Starting up. Version: {0}", Assembly.GetExecutingAssembly().GetName().Version));
            // When the Universal value exists, the app refuses to run before any argument parsing
            // or instance check.
            if (IsUniversalDriverExists())
            {
                MessageBox.Show(StringTable.APP_NOT_IN_USE, StringTable.ERROR_CANNOT_RUN_APP_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                Shutdown();
                return;
            }
            base.OnStartup(e);
            IsServiceGoingDown = false;
            
             StartupArgs = ReadStartupEventArgs(e);
            EtwLogger.Log.InfoTrace("Startup args: " + StartupArgs.Aggregate(string.Empty, (current, startupArg) => current + (startupArg.Key + " " + startupArg.Value + "\t\n")));
            // Toast activations go to ToastManager.OnActivated, the same handler the pipe server
            // uses for ToastAction messages from other instances.
            NotificationActivator.Register(ToastManager.OnActivated);
            // RUN_YOURSELF asks this process to relaunch itself silently without that key. A guest
            // user gets a message instead.
            if(StartupArgs.ContainsKey("RUN_YOURSELF"))
            {
                if (WindowsIdentity.GetCurrent().IsGuest)
                {
                    MessageBox.Show(string.Format(StringTable.GUEST_NEEDS_ADMIN, System.Windows.Forms.Application.ExecutablePath), StringTable.ERROR_CANNOT_RUN_APP_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                    Shutdown();
                    return;
                }

                Thread.Sleep(200);
                if (!(silentRestartWithParam(StartupArgs, "RUN_YOURSELF")))
                    Shutdown();
                return;
            }
          
            // A guest user is relaunched through the elevation path, and this process shuts down
            // whether or not that succeeds.
            if (WindowsIdentity.GetCurrent().IsGuest)
            {
                TbtAdminManager.RunAsAdmin(StartupArgs);
                Shutdown();
                return;
            }

            var serviceManager = new TbtServiceManager();

            // Polls once a second while the service is StartPending, and continues only if the
            // service then runs. Under the SYSTEM account it relaunches into the user's session
            // with SILENT and exits with the launcher's result as its code.
            if (StartupArgs.ContainsKey("CONDITIONALLY_STARTED"))
            {
                while(serviceManager.IsServiceLoading())
                {
                    Thread.Sleep(TimeSpan.FromSeconds(1));
                }
                if (serviceManager.IsServiceRunning())
                {
                    if (Environment.UserName == "SYSTEM")
                    {
                        Model.EtwLogger.Log.DebugTrace("Running under system user. About to re-run under user privileges.");
                        Shutdown(CSCreateProcessAsUserFromService.CreateProcessAsUserWrapper.LaunchChildProcess(System.Windows.Forms.Application.ExecutablePath, "SILENT"));
                        return;
                    }
                }
                else
                {
                    Shutdown();
                    return;
                }
            }
            // Subscribed before IsMainTbtProcess starts the pipe server, so a NotifyUser message
            // arriving right after this process becomes main still reaches OnOtherTbtProcess.
            thunderboltSingleton.AnotherAppInstanceEvent += OnOtherTbtProcessCallback;


            contextMenu.AddNotifyIcon();

            // Silent or -Embedding launches quit quietly when another instance is main. An
            // interactive launch passes true, so the running main instance is told to bring its
            // screens forward.
            if (StartupArgs.ContainsKey("-Embedding") || StartupArgs.ContainsKey("SILENT"))
            {
                wmi.isTestMode = StartupArgs.ContainsKey(screenManager.TestWithNoService);
                if (!thunderboltSingleton.IsMainTbtProcess(false))
                {
                    EtwLogger.Log.DebugTrace("This is a secondary instance. Closing.");
                    Shutdown();
                    return;
                }
            }
            else
            {
                wmi.isTestMode = StartupArgs.ContainsKey(screenManager.TestWithNoService);
                if (!thunderboltSingleton.IsMainTbtProcess(true))
                {
                    EtwLogger.Log.DebugTrace("This is a secondary instance. Closing.");
                    Shutdown();
                    return;
                }
            }

            // In test mode the service check is skipped. Otherwise a missing service ends the app,
            // and IsServiceExists has already shown an error screen by then.
            if (!wmi.isTestMode && !serviceManager.IsServiceExists())
            {
                Model.EtwLogger.Log.DebugTrace("No Service");
                Shutdown();
                return;
            }

            SetQoSNotify();

            // From here on, refresh, service-exit and instability events arrive through the
            // dispatcher callbacks above.
            wmi.StartWMIEventsWatchers(OnRefreshCallback, OnExitCallback, OnInstabilityCallback);
            // The mark is set before ShowFirstWindow and cleared right after it, so it only
            // affects the choice of the first window.
            screenManager.MarkIfRestartedForShowingDevice(StartupArgs);
            // Repeats the data and menu steps of OnRefresh, but startup ends with ShowFirstWindow
            // instead of the safe-mode and port-error screens.
            OnRefreshData();
            contextMenu.UpdateApprovalDevicesSubmenu();
            contextMenu.EnableP2P();
            contextMenu.EnableACL();
            if(wmi.isTestMode)
                dataStore.ConnectAllDevices(true);
            wmi.GetNotSupportedNetworkProtocol();
            wmi.NotifyShell();
            screenManager.ShowFirstWindow(StartupArgs);
            screenManager.ClearMarkForRestartedForShowingDevice();
        }

        /// <summary>
        /// Reads QoS notify configuration from the registry and sets Port.WarningFilter & Device.EpWarningFilter
        /// </summary>
        private static void SetQoSNotify()
        {
            try
            {
                // The key name is built from Registry.LocalMachine's name plus the path. The
                // default 0 applies when the value is missing. Any exception is logged and leaves
                // both filters unchanged.
                int notifyQosEnabled = (int)Registry.GetValue(Registry.LocalMachine +
                                                              @"\SYSTEM\CurrentControlSet\Services\ThunderboltService",
                                                              "EnableQoSNotifications", 0);
                if (notifyQosEnabled == 0)
                {
                    return;
                }
                // Any nonzero value adds the QoS flags with OR, keeping flags that are already
                // set.
                Port.WarningFilter |= Port.Warning.QoS;
                Device.EpWarningFilter |= EpWarning.QosNoBwAvailable;
            }
            catch (Exception ex)
            {
                EtwLogger.Log.ErrorTrace(ex);
            }
        }

        private static bool IsUniversalDriverExists()
        {
            try
            {
                // A missing key gives null and so false. Any value named Universal counts,
                // whatever its data.
                using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\nhi"))
                {
                    var val = key?.GetValue("Universal");
                    return (val != null);
                }
            }
            catch (Exception ex)
            {
                EtwLogger.Log.ErrorTrace(ex);
                return false;
            }
        }

        /// <summary>
        /// Runs on the UI thread through OnExitCallback. If a screen that blocks exit is open, the
        /// app stays up: it closes screens, empties device data and marks every controller as
        /// powered off. Otherwise the app shuts down.
        /// </summary>
        private void ServiceDown()
        {
            EtwLogger.Log.DebugTrace("ServiceDown");
            IsServiceGoingDown = true;

            if (screenManager.IsExitBlockingScreenOpen)
            {
                screenManager.CloseScreensDueToServiceDown();
                dataStore.ClearAllDevices();
                contextMenu.UpdateApprovalDevicesSubmenu();
                foreach (var item in dataStore.Controllers)
                    item.PoweredOn = false;
            }
            else
                Current.Shutdown();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            EtwLogger.Log.InfoTrace("App Exit");
            wmi.StopWMIEventsWatchers();
            // History is cleared only by the instance holding the session mutex, so a secondary
            // instance that quits leaves the main instance's notifications alone. This must come
            // before Release, which resets HaveAppMutex.
            if (thunderboltSingleton.HaveAppMutex) 
            {
                ToastManager.ClearHistory();
            }
            thunderboltSingleton.Release();
            NotificationActivator.Unregister();
            base.OnExit(e);
            // Ends the process with exit code 0, even if other threads are still running.
            Environment.Exit(0);
        }
    }
}
