// Stand-in for the Thunderbolt service's host: what the service, its driver, the devices and the
// service control manager hold is kept in one plain XML file that anyone may edit by hand. Its path
// comes from the environment variable THUNDERBOLT_STATE, else ServiceState.xml beside the program.
// Shared by the System.Management, System.ServiceProcess and ThunderToast stand-ins.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace ServiceStandIn
{
    internal static class StateFile
    {
        public const string Variable = "THUNDERBOLT_STATE";
        private static readonly object sync = new object();

        public static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(Variable);
                return string.IsNullOrEmpty(path) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServiceState.xml") : path;
            }
        }

        public static XDocument Parse(string text)
        {
            return XDocument.Parse(text, LoadOptions.PreserveWhitespace);
        }

        // Someone may be writing the file just now: a read that fails is tried again a few times.
        public static XDocument Load()
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return Parse(File.ReadAllText(FilePath));
                }
                catch (Exception e) when ((e is IOException || e is XmlException) && attempt < 5)
                {
                    Thread.Sleep(50);
                }
            }
        }

        // Reads, changes and writes back the state as one step within this process.
        public static void Change(Action<XDocument> change)
        {
            lock (sync)
            {
                XDocument doc = Load();
                change(doc);
                doc.Save(FilePath, SaveOptions.DisableFormatting);
            }
        }

        public static bool Eq(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        // A service is found by its name or its display name, as the service control manager does.
        public static XElement Service(XDocument doc, string name)
        {
            return doc.Root.Elements("Service").FirstOrDefault(s => Eq((string)s.Attribute("Name"), name) || Eq((string)s.Attribute("DisplayName"), name));
        }

        public static bool IsRunning(XElement service)
        {
            return service != null && (string)service.Attribute("Status") == "Running";
        }
    }
}
