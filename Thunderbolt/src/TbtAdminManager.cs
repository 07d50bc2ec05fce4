/*
 * Relaunches the executable with a given argument set, optionally elevated, and reports whether
 * the user is an administrator and whether UAC is on. RestartApplication hands the per-session
 * mutex to the new process: it releases the mutex before Process.Start and takes it back if the
 * start fails. It makes both calls, and the final Shutdown, through the WPF dispatcher, because a
 * mutex can only be released by the thread that owns it.
 */
#region
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Principal;
using System.Text;
using System.Windows;
using Microsoft.Win32;
using Thunderbolt.GUI;
using Thunderbolt.Model;
using Thunderbolt.Resources;

using FormsApp = System.Windows.Forms.Application;
#endregion
namespace Thunderbolt
{
    class TbtAdminManager
    {
        #region
        public static bool IsAdmin()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        public static bool RunAsAdmin(Dictionary<string, string> args)
        {
            return RestartApplication(args, true);
        }

        /// <summary>
        /// Each entry becomes " KEY=VALUE" with a leading space. For example, {SILENT→""} gives "
        /// SILENT=" and {A→A} gives " A=A", and ReadStartupEventArgs parses both back to the same
        /// pairs.
        /// </summary>
        public static string ArgsToString(Dictionary<string, string> argDict)
        {
            var buffer = new StringBuilder();
            foreach (var item in argDict)
            {
                buffer.AppendFormat(" {0}={1}", item.Key, item.Value);
            }

            return buffer.ToString();
        }
        public static bool RestartApplication(Dictionary<string, string> args, bool runAsAdmin = false)
        {
            var processInfo = new ProcessStartInfo();

            // When IsUACEnabled reports false, an error box is shown and nothing is started.
            // Otherwise the runas verb makes the shell ask for elevation.
            if (runAsAdmin)
            {
                if (!IsUACEnabled())
                {
                    var msgbox = new ErrorMessageBox(StringTable.ERROR_UAC_DISABLED, StringTable.ERROR_GENERIC_OPERATION_FAILURE_TITLE, null);
                    msgbox.ShowDialog();
                    return false;
                }
                processInfo.Verb = "runas";
            }
            processInfo.FileName = FormsApp.ExecutablePath;
            processInfo.Arguments = ArgsToString(args);

            try
            {
                // Released first so that the new process's Acquire can succeed.
                System.Windows.Application.Current.Dispatcher.Invoke(() => ((App)Application.Current).ThunderboltSingleton.Release());
                // A declined elevation prompt makes Process.Start throw, which lands in the catch
                // and takes the mutex back.
                if (Process.Start(processInfo) != null)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() => Application.Current.Shutdown());
                    return true;
                }
                else
                    System.Windows.Application.Current.Dispatcher.Invoke(() => ((App)Application.Current).ThunderboltSingleton.Acquire());
            }
            catch
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() => ((App)Application.Current).ThunderboltSingleton.Acquire());
                return false;
            }
            return false;
        }

        /// <summary>
        /// Reads EnableLUA, where any nonzero value means UAC is on. A missing key, a missing value
        /// or any read error returns false, so an elevated relaunch then shows the UAC-disabled
        /// error.
        /// </summary>
        public static bool IsUACEnabled()
        {
            const string subregParent = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System";
            const string regValueName = @"EnableLUA";

            try
            {
                RegistryKey subregKey = Registry.LocalMachine.OpenSubKey(subregParent, RegistryKeyPermissionCheck.ReadSubTree);
                if (subregKey != null)
                {
                    var regValue = subregKey.GetValue(regValueName);
                    subregKey.Close();
                    return (int)regValue != 0;
                }
            }
            catch (Exception ex)
            {
                EtwLogger.Log.ErrorTrace("Reading UAC level registry failed! exception: " + ex.Message, ex.StackTrace);
            }
            return false;
        }

        #endregion
    }
}
