/*
 * Receives toast clicks through COM. Register stores a handler, registers this class as a
 * multi-use local COM server and writes the running assembly's path under the class ID in the
 * current user's registry, so Windows can call Activate when a notification is clicked. Activate
 * sends the click arguments on to the main process when this process lacks the app mutex, and
 * otherwise invokes the stored handlers. Unregister clears the handlers and revokes the
 * registration if one was made.
 */
using System;
using System.Reflection;
using Thunderbolt.Model;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace Thunderbolt
{
    /// <summary>
    /// This Guid is the class ID that Register writes into the registry key name through
    /// typeof(NotificationActivator).GUID, so the COM registration and the registry entry always
    /// agree.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None),
     ComSourceInterfaces(typeof(INotificationActivationCallback)),
     Guid("a4b2b590-68da-41f0-a570-847212370861"), ComVisible(true)]
    public class NotificationActivator : INotificationActivationCallback
    {
        /// <summary>
        /// Holds the cookie returned by RegisterTypeForComClients and stays null while no
        /// registration has succeeded, so Unregister only revokes a registration that was actually
        /// made.
        /// </summary>
        private static int? _cookie;

        // Define a place for our handler code.
        public static Action<string> ActivationHandle { get; private set; }

        // This method will be called when our process is started by Windows.
        public void Activate(string appUserModelId, string invokedArgs, NOTIFICATION_USER_INPUT_DATA[] data,
            uint dataCount)
        {
            EtwLogger.Log.InfoTrace("Toast activated, args: " + invokedArgs);

            // Only the process holding the app mutex runs the handlers; a second instance that
            // Windows starts passes the arguments to the main process and stops.
            if (!AppInstance.HaveAppMutex)
            {
                AppInstance.SendMsgToMainTbtProcess(invokedArgs);
                return;
            }

            // Handle COM server tasks here.
            ActivationHandle?.Invoke(invokedArgs);
        }

        public static void Register(Action<string> activationHandle)
        {
            EtwLogger.Log.InfoTrace("Registering the Notification Activator");
            // Delegate.Combine appends, so each Register call adds a handler and a handler
            // registered twice runs twice; combining with a null ActivationHandle yields just the
            // new handler.
            ActivationHandle = (Action<string>) Delegate.Combine(ActivationHandle, activationHandle);
            try
            {
                // Start the server, once: a later call only adds its handler.
                _cookie = _cookie ??
                    RegistrationService.RegisterTypeForComClients(typeof(NotificationActivator),
                        RegistrationClassContext.LocalServer, RegistrationConnectionType.MultipleUse);

                // We need to also register the path to our currently running code as the path to our COM server's EXE. Otherwise, Windows will try to launch (which will fail, because there are no file contents for a COM server).
                using (var serverKey =
                    Registry.CurrentUser.CreateSubKey(
                        string.Format("SOFTWARE\\Classes\\CLSID\\{{{0}}}\\LocalServer32", typeof(NotificationActivator).GUID)))
                {
                    serverKey?.SetValue(null, Assembly.GetExecutingAssembly().Location);
                }
            }
            catch
            {
                // Failures from either the COM registration or the registry write land here and
                // are only logged; if the COM call threw, _cookie keeps its earlier value.
                EtwLogger.Log.InfoTrace("COM registration failed");
                // This can fail if the key already exists, we don't care.
            }
        }

        public static void Unregister()
        {
            EtwLogger.Log.InfoTrace("Unregistering the Activator");

            // clear callback
            ActivationHandle = null;

            if (_cookie != null)
            {
                RegistrationService.UnregisterTypeForComClients((int) _cookie);
                _cookie = null;
            }
        }

        /// <summary>
        /// The app's ThunderboltSingleton, the one that takes the app mutex at startup, used both to
        /// check the app mutex and to message the main process.
        /// </summary>
        private static ThunderboltSingleton AppInstance => ((App)System.Windows.Application.Current).ThunderboltSingleton;
        private static RegistrationServices RegistrationService { get; } = new RegistrationServices();
    }
}
