/*
 * Builds and shows toast notifications under a fixed app ID and handles clicks on them. Send
 * renders the message as a long-duration toast whose launch string encodes the action and an
 * optional entity UUID as a query string. When the toast is clicked, that same string comes back
 * to OnActivated, which parses it, finds the matching device in DataStore.Me and opens the view or
 * approval screen on the WPF dispatcher. ClearHistory removes every toast this app ID has left in
 * the action center.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using System.Linq;
using System.Windows;
using Thunderbolt.Model;

namespace Thunderbolt
{
    internal static class ToastManager
    {
        /// <summary>
        /// The same ID is used to create the notifier and to clear history, so both act on the same
        /// set of toasts.
        /// </summary>
        internal const string AppId = "Intel.Thunderbolt.UIApplication";
        internal const string Action = "ToastAction";
        // Key pointing to a UUID of an entity as arguments to Activated event
        internal const string ReferncedEntity = "ReferncedEntity";

        /// <summary>
        /// Created on first use of the class and reused for every toast.
        /// </summary>
        private static Windows.UI.Notifications.ToastNotifier Notifier { get; } =
            Windows.UI.Notifications.ToastNotificationManager.CreateToastNotifier(AppId);

        public static void Send(string text)
        {
            // Sends ToastAction.None with no UUID; OnActivated's switch has no case for None, so
            // clicking such a toast opens nothing.
            Send(text, ToastAction.None);
        }

        public static void Send(string text, ToastAction action, string entityUuid = null)
        {
            EtwLogger.Log.InfoTrace($"Sending a toast UUID: {entityUuid}, Action: {action}");

            // set up xml boundaries
            var doc = new Windows.Data.Xml.Dom.XmlDocument();

            var content = new ToastContent
            {
                Visual = new ToastVisual()
                {
                    BindingGeneric = new ToastBindingGeneric()
                    {
                        Children =
                        {
                            new AdaptiveText()
                            {
                                Text = text
                            }
                        }
                    }
                },
                Duration = ToastDuration.Long
            };


            // set up who called this command
            // We need the toast to also contain which toast action was triggered whether the activation was in the foreground or background)
            content.Launch =
                new Microsoft.QueryStringDotNET.QueryString
                {
                    {Action, action.ToString()},
                    {ReferncedEntity, entityUuid}
                }.ToString();

            // The XML includes the launch string built above, for example
            // ToastAction=ApproveAttachedDevices&ReferncedEntity=<uuid>, which OnActivated parses
            // back into an action and a UUID.
            doc.LoadXml(content.GetContent());

            var toast = new Windows.UI.Notifications.ToastNotification(doc);
            Notifier.Show(toast);
        }

        public static void OnActivated(string invokedArgs)
        {
            // invokedArgs is the launch string Send stored, so both keys are read back by the same
            // names.
            var args = Microsoft.QueryStringDotNET.QueryString.Parse(invokedArgs);

            // An action name that does not parse as a ToastAction ends handling without doing
            // anything.
            if (!System.Enum.TryParse(args[Action], out ToastAction action))
                return;

            EtwLogger.Log.InfoTrace($"Invoking toast action: {action}, UUID: {args[ReferncedEntity]}");
            switch (action)
            {
                case ToastAction.ViewAttachedDevices:
                {
                    // Looks up the device by UUID in the current device list; if it is no longer
                    // there, nothing is shown.
                    var device =
                        DataStore.Me.Devices.FirstOrDefault(entity => entity.UUID == args[ReferncedEntity]);

                           if (device != null)
                           Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() =>
                           {
                               ScreenManager.Instance.ShowViewAttachedDevices(device);
                           }));
                    
                }
                break;

                case ToastAction.ApproveAttachedDevices:
                {
                    // Same lookup as in the view case, but this case opens the approval screen
                    // instead.
                    var device =
                        DataStore.Me.Devices.FirstOrDefault(entity => entity.UUID == args[ReferncedEntity]);

                           if (device != null)
                           Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() =>
                           {
                               ScreenManager.Instance.showApproveDevice(device);
                           }));
                    
                }
                break;
            }
        }

        public static void ClearHistory()
        {
            EtwLogger.Log.InfoTrace("Removing all notifications sent by this app from action center");
            // Get a toast history and remove all Tbt notifications
            Windows.UI.Notifications.ToastNotificationManager.History.Clear(AppId);
        }
    }
}
