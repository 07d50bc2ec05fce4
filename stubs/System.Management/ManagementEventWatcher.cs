// Stand-in for System.Management (WMI client): event watchers for "SELECT * FROM EventClass".
// One background thread per process looks at the state file a few times a second; what the
// Thunderbolt service raises for a change is in ThunderboltService.Events. Each event reaches its
// handlers on a pool thread, so a slow handler holds up no other event; no thread keeps the
// process alive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using ServiceStandIn;

namespace System.Management
{
    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class EventArrivedEventArgs : EventArgs
    {
        internal EventArrivedEventArgs(ManagementBaseObject newEvent)
        {
            NewEvent = newEvent;
        }

        public ManagementBaseObject NewEvent { get; }
    }

    public class ManagementEventWatcher
    {
        private const int PollMilliseconds = 200;
        private static readonly List<ManagementEventWatcher> started = new List<ManagementEventWatcher>();
        private static Thread poller;
        private readonly string scope;
        private readonly string eventClass;

        public ManagementEventWatcher(string scope, string query)
        {
            this.scope = scope;
            eventClass = query.Trim().Split(' ').Last();
        }

        public event EventArrivedEventHandler EventArrived;

        public void Start()
        {
            lock (started)
            {
                started.Add(this);
                if (poller == null)
                {
                    poller = new Thread(Poll) { IsBackground = true, Name = "WMI event poller" };
                    poller.Start();
                }
            }
        }

        internal static void Raise(ManagementBaseObject e)
        {
            ManagementEventWatcher[] watchers;
            lock (started)
            {
                watchers = started.Where(w => StateFile.Eq(w.scope, e.NamespacePath) && StateFile.Eq(w.eventClass, e.ClassName)).ToArray();
            }
            foreach (ManagementEventWatcher w in watchers)
            {
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        w.EventArrived?.Invoke(w, new EventArrivedEventArgs(e));
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }

        // Compares each new content of the file with the one before; the first content seen (or
        // the first after the path changed) only sets what later contents are compared with.
        private static void Poll()
        {
            string path = null;
            string text = null;
            XDocument before = null;
            for (; ; Thread.Sleep(PollMilliseconds))
            {
                try
                {
                    string newPath = StateFile.FilePath;
                    string newText = File.ReadAllText(newPath);
                    if (newPath == path && newText == text)
                    {
                        continue;
                    }
                    XDocument now = StateFile.Parse(newText);
                    if (newPath == path)
                    {
                        ThunderboltService.Events(before, now);
                    }
                    path = newPath;
                    text = newText;
                    before = now;
                }
                catch (Exception)
                {
                    // missing or half-written file: looked at again on the next round
                }
            }
        }
    }
}
