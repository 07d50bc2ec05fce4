// Stand-in for the Wi-Fi connect service client (IntelConnectApi): a connect request succeeds when the
// profile's authentication and key match a line of the networks file (WIFI_NETWORKS_FILE, default networks.txt in the program's folder).
using System;
using System.IO;
using System.Xml;

namespace IntelConnectApi
{
    public interface IIntelConnect
    {
        ART.Art UpdateArt { set; }
        IWifiInterface[] APS { get; }
        void Bye();
    }

    public interface IWifiInterface
    {
        string CurrentConnectStatus { get; }
        string CurrentNetworkBssid { get; }
        bool WFCP_Cancel { set; }
        bool ConnectAP(string ssid, string bssid, string profileXml, bool remember);
    }

    public static class IntelConnectFactory
    {
        public static IIntelConnect CreateIntelConnect(ART.Art art, ART.Art art2, Func<string, string> refresh)
        {
            return new IntelConnect();
        }
    }

    class IntelConnect : IIntelConnect
    {
        public ART.Art UpdateArt { set { } }
        public IWifiInterface[] APS { get; } = { new WifiInterface(0), new WifiInterface(1) };

        public void Bye()
        {
            // also called from a finalizer while the process exits, when the console may be closed already
            if (!Environment.HasShutdownStarted)
                Console.WriteLine("[IntelConnect] Bye");
        }
    }

    class WifiInterface : IWifiInterface
    {
        readonly int index;

        public WifiInterface(int index)
        {
            this.index = index;
        }

        public string CurrentConnectStatus { get; private set; } = "disconnected";
        public string CurrentNetworkBssid { get; private set; } = "";

        public bool WFCP_Cancel
        {
            set { Console.WriteLine("[IntelConnect] WFCP_Cancel on interface " + index); }
        }

        public bool ConnectAP(string ssid, string bssid, string profileXml, bool remember)
        {
            Console.WriteLine("[IntelConnect] ConnectAP on interface " + index + ": " + ssid + " " + bssid + " remember=" + remember + " profile " + profileXml);
            string path = Environment.GetEnvironmentVariable("WIFI_NETWORKS_FILE");
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "networks.txt");
            if (!File.Exists(path))
            {
                Console.WriteLine("[IntelConnect] no networks file " + path);
                return false;
            }
            XmlDocument profile = new XmlDocument();
            profile.LoadXml(profileXml);
            string authentication = profile.GetElementsByTagName("authentication")[0]?.InnerText;
            string key = profile.GetElementsByTagName("keyMaterial")[0]?.InnerText;
            // a connect request leaves the current network
            CurrentConnectStatus = "error";
            CurrentNetworkBssid = "";
            foreach (string line in File.ReadAllLines(path))
            {
                string[] f = line.Split('\t');
                if (f.Length == 4 && !line.StartsWith("#") && f[0] == ssid && string.Equals(f[1], bssid, StringComparison.OrdinalIgnoreCase)
                    && f[2] == authentication && f[3] == key)
                {
                    CurrentConnectStatus = "connected";
                    CurrentNetworkBssid = bssid;
                }
            }
            Console.WriteLine("[IntelConnect] interface " + index + " status " + CurrentConnectStatus);
            return true;
        }
    }
}
