/*
 * Emits the app's Event Tracing for Windows events through one shared EventSource, grouped by
 * keyword into general, WMI and GUI categories. Each public event method passes its own id and
 * arguments to LogMessage. LogMessage appends the caller's method and file name to the last
 * argument before WriteEvent sends it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Diagnostics.Tracing;

namespace Thunderbolt.Model
{
    [EventSource(Name = "Intel-Thunderbolt-App", Guid = "{8ef15e41-05bf-5bcd-4aa8-4f0559564dc0}")]
    public sealed class EtwLogger : EventSource
    {
        public static EtwLogger Log = new EtwLogger();

        /// <summary>
        /// Flag values, so listeners can combine categories, e.g. General | Gui = 5.
        /// </summary>
        public class Keywords
        {
            public const EventKeywords General = (EventKeywords)1;

            public const EventKeywords Wmi = (EventKeywords)2;

            public const EventKeywords Gui = (EventKeywords)4;
        }

        /// <summary>
        /// Each Event attribute id equals the id given to LogMessage, as WriteEvent matches events
        /// by id.
        /// </summary>
        [Event(1, Level = EventLevel.Verbose, Channel = EventChannel.Debug, Keywords = Keywords.General, Message = "Debug: {0}")]
        public void DebugTrace(string message)
        {
            LogMessage(1, message);
        }

        [Event(2, Level = EventLevel.Error, Keywords = Keywords.General, Message = "Error: {0}")]
        public void ErrorTrace(string message, string stackTrace)
        {
            LogMessage(2, message, stackTrace);
        }

        [Event(3, Level = EventLevel.Warning, Keywords = Keywords.General, Message = "Warning: {0}")]
        public void WarningTrace(string message)
        {
            LogMessage(3, message);
        }

        /// <summary>
        /// Log a plain message.
        /// </summary>
        [Event(4, Level = EventLevel.Informational, Keywords = Keywords.General, Message = "{0}")]
        public void InfoTrace(string message)
        {
            LogMessage(4, message);
        }

        [Event(5, Level = EventLevel.Informational, Keywords = Keywords.Wmi, Message = "Wmi Event: {0}")]
        public void WmiEvent(string eventName)
        {
            LogMessage(5, eventName);
        }

        /// <summary>
        /// Log a WMI procedure.
        /// </summary>
        [Event(6, Level = EventLevel.Informational, Keywords = Keywords.Wmi, Message = "Wmi: {0}.{1}({2}) {3}")]
        public void WmiProcedure(string obj, string method, string inparams = "", string stackFrame = "")
        {
            // With both optional arguments left empty, the location tag fills stackFrame, e.g.
            // "Wmi: A.B()  [Run Probe]" when called from Run in Probe.cs.
            LogMessage(6, obj, method, inparams, stackFrame);
        }

        [Event(7, Level = EventLevel.Error, Keywords = Keywords.Wmi, Message = "WmiError: {0}")]
        public void WmiError(string message)
        {
            LogMessage(7, message);
        }

        [Event(8, Level = EventLevel.Informational, Keywords = Keywords.Wmi, Message = "WmiInfo: {0}")]
        public void WmiInfo(string info)
        {
            LogMessage(8, info);
        }

        [Event(9, Level = EventLevel.Informational, Keywords = Keywords.Gui, Message = "GUI: {0} -{1}")]
        public void Gui(string action, string message = "")
        {
            LogMessage(9, action, message);
        }

        /// <summary>
        /// Doesn't need to know how many arguments you want to pass.
        /// </summary>
        [NonEvent]
        private void LogMessage(int id, params object[] args)
        {
            // Without arguments there is no last slot to tag.
            if (args.Length > 0)
            {
                // Frame 0 is LogMessage and frame 1 the public event method, so frame 2 is the
                // logger's caller.
                var frame = new StackFrame(2, true);
                // E.g. DebugTrace("x") called from Load in Main.cs logs "Debug: x [Load Main]".
                args[args.Length - 1] += string.Format(" [{0} {1}]", frame.GetMethod().Name, Path.GetFileNameWithoutExtension(frame.GetFileName()));
            }
            this.WriteEvent(id, args);
        }

        [NonEvent]
        public void ErrorTrace(Exception exception)
        {
            this.ErrorTrace(exception.Message, exception.StackTrace);
        }
    }
}
