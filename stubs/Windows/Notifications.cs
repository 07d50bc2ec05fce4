// Stand-in for the Windows toast platform (Windows.UI.Notifications and Windows.Data.Xml.Dom), which
// no registry serves for net48: a notifier per app ID that writes each toast's XML to the console and
// keeps it in that app's history until the history is cleared.
using System;
using System.Collections.Generic;

namespace Windows.Data.Xml.Dom
{
    /// <summary>
    /// Content is held in a System.Xml document, and every notifier files its toast in the one
    /// shared history under its app ID; Clear drops that ID's whole list.
    /// </summary>
    public sealed class XmlDocument
    {
        readonly System.Xml.XmlDocument document = new System.Xml.XmlDocument();

        public void LoadXml(string xml)
        {
            document.LoadXml(xml);
        }

        public string GetXml()
        {
            return document.OuterXml;
        }
    }
}

namespace Windows.UI.Notifications
{
    using Windows.Data.Xml.Dom;

    public sealed class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; }
    }

    public sealed class ToastNotifier
    {
        readonly string appId;

        internal ToastNotifier(string appId)
        {
            this.appId = appId;
        }

        public void Show(ToastNotification notification)
        {
            ToastNotificationManager.History.Add(appId, notification);
            Console.WriteLine("toast " + appId + ": " + notification.Content.GetXml());
        }
    }

    public sealed class ToastNotificationHistory
    {
        readonly Dictionary<string, List<ToastNotification>> shown = new Dictionary<string, List<ToastNotification>>();

        internal void Add(string appId, ToastNotification notification)
        {
            lock (shown)
            {
                if (!shown.ContainsKey(appId))
                    shown[appId] = new List<ToastNotification>();
                shown[appId].Add(notification);
            }
        }

        public void Clear(string applicationId)
        {
            lock (shown)
                shown.Remove(applicationId);
        }
    }

    public static class ToastNotificationManager
    {
        public static ToastNotificationHistory History { get; } = new ToastNotificationHistory();

        public static ToastNotifier CreateToastNotifier(string applicationId)
        {
            return new ToastNotifier(applicationId);
        }
    }
}
