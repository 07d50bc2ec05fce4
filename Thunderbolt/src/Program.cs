/*
 * Entry point that keeps a single running instance through a named mutex and passes later launches
 * to the running one over a named pipe. A RUN_YOURSELF argument relaunches the program with
 * RUN_YOURSELF_2 and exits, or refuses with a message for guest accounts. A guest launch without
 * that argument is handed to RunYourself with its first argument and then carries on. The instance
 * that owns the mutex runs frmConnectedDevices with all of its arguments.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using Thunderbolt.Model;
using System.Security.Principal;
using System.IO;
using System.IO.Pipes;

namespace Thunderbolt
{
    static class Program
    {
        /// <summary>
        /// Used as the mutex name shared by every instance; changing it lets two instances run side
        /// by side.
        /// </summary>
        static private readonly string appIdentifier = "4187ED28-561F-4E6F-9BBD-5A26067095B1";
        public static Mutex mutex;
        public static bool Closing;

        static void sendMsgToMainProcess(string message)
        {
            try
            {
                // Connect to the named pipe
                using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(LowLevelUtils.pipeName()))
                {
                    // Connect waits at most five seconds for the running instance's pipe server
                    // to accept. Any failure is only logged.
                    pipeClient.Connect(5000);

                    // Send the message to main process
                    using (StreamWriter sw = new StreamWriter(pipeClient))
                    {
                        sw.AutoFlush = true;
                        sw.WriteLine(message);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Instance.WriteLog("Error while tring to connect the main process: " + e.Message);
            }
        }

        [STAThread]
        static void Main(string[] args)
         {
            if (args.Length > 0 && args[0] == "RUN_YOURSELF")
            {
                if (WindowsIdentity.GetCurrent().IsGuest)
                {
                    frmMessageBox form = new frmMessageBox(string.Format(Resources.StringTable.GUEST_NEEDS_ADMIN, Application.ExecutablePath), Resources.StringTable.ERROR_CANNOT_RUN_APP_TITLE, 0, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    form.ShowDialog();
                }
                else
                {
                    try
                    {
                        Closing = true;
                        LowLevelUtils.RunYourself("RUN_YOURSELF_2", false);
                    }
                    catch
                    {
                    }
                }
                return;
            }

            if (WindowsIdentity.GetCurrent().IsGuest)
            { 
                LowLevelUtils.RunYourself((args.Length > 0)? args[0] : String.Empty /*for example: RUN_YOURSELF_2*/, true);
            }

            try
            {
                // The using block keeps the mutex open for the whole of Application.Run and
                // disposes it afterwards.
                using (mutex = new Mutex(false, appIdentifier))
                {
                    // WaitOne(0) tests the mutex without waiting. When another instance holds it,
                    // only a launch with no arguments or with RUN_YOURSELF_2 notifies that
                    // instance and exits. Any other argument still goes on to run the form.
                    bool owned;
                    try
                    {
                        owned = mutex.WaitOne(0, false);
                    }
                    catch (AbandonedMutexException)
                    {
                        // The last owner ended without releasing it; it is this instance's now.
                        owned = true;
                    }
                    if (!owned)
                    {
                        if (args.Length == 0 || args[0] == "RUN_YOURSELF_2")
                        {
                            sendMsgToMainProcess("NotifyUser");
                            return;
                        }
                    }

                    Logger.Instance.WriteLog("Entered program at: " + DateTime.Now.ToShortTimeString());
                    Logger.Instance.WriteLog("got mutex");

                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new frmConnectedDevices(args));
                }
            }
            catch (UnauthorizedAccessException)
            {
                // An UnauthorizedAccessException while opening the mutex is reported as the app
                // already running under another user.
                frmMessageBox form = new frmMessageBox(Resources.StringTable.ERROR_APP_RUNNING_OTHER_USER, Resources.StringTable.ERROR_CANNOT_RUN_APP_TITLE, 0, MessageBoxButtons.OK, MessageBoxIcon.Error);
                form.ShowDialog();
            }
        }
    }
}
