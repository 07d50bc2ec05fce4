using System;
using System.Management;

namespace Thunderbolt
{
    public static class WMIUtils
    {
        public static readonly string SELECT_FROM = "SELECT * FROM ";
        public static readonly string ORDER_BY = " ORDER BY ";
        public static readonly string WHERE = " WHERE ";

        public static ManagementObjectCollection GetClassInstances(string path)
        {
            ManagementClass managementClass = GetManagementClass(path);
            ManagementObjectCollection instances = managementClass.GetInstances();
            return instances;
        }

        public static ManagementClass GetManagementClass(string classPath)
        {
            ManagementScope scope = new ManagementScope(WMIConsts.TBTPath);
            ManagementPath path = new ManagementPath(classPath);
            ManagementClass managementClass = new ManagementClass(scope, path, null);
            return managementClass;
        }

        public static ManagementObject GetObject(ManagementScope scope, string fullPath, string obj, string instanceID)
        {
            try
            {
                using (ManagementObject mo = new ManagementObject(scope, new ManagementPath(fullPath + ":" + obj + ".UUID='" + instanceID + "'"), null))
                {
                    mo.Get();
                    return mo;
                }
            }
            catch
            {
                return null;
            }
        }

        public static ManagementObjectCollection GetEnumeration(string obj, out int count, string query, string sort, int timeoutInSeconds, out string error)
        {
            error = string.Empty;
            ManagementObjectCollection result;
            ManagementObjectSearcher searcher = GetEnumerationInternal(obj, query, sort, timeoutInSeconds);
            try
            {
                result = searcher.Get();
                count = result.Count;
            }
            catch (Exception e)
            {
                result = null;
                error = e.ToString();
                count = -1;
            }
            return result;
        }

        private static ManagementObjectSearcher GetEnumerationInternal(string obj, string query, string sort, int timeoutInSeconds)
        {
            if (query == null)
            {
                query = string.Empty;
            }
            if (sort == null)
            {
                sort = string.Empty;
            }

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(WMIConsts.TBTPath, GetWMIString(obj, query, sort)))
            {
                searcher.Options.Timeout = new TimeSpan(0, 0, timeoutInSeconds);
                return searcher;
            }
        }

        private static string GetWMIString(string obj, string query, string sort)
        {
            string wmiString = SELECT_FROM + obj;
            if (!string.IsNullOrEmpty(query))
            {
                wmiString = wmiString + WHERE + query;
            }
            if (!string.IsNullOrEmpty(sort))
            {
                wmiString = wmiString + ORDER_BY + sort;
            }
            return wmiString;
        }
    }

    public static class WMIConsts
    {
        public static string TBTPath = "root\\Intel\\Thunderbolt";

        public static class ControllerDetails
        {
            public static string Path = "TbtControllerDetails";

            public static class Fields
            {
                public static string FWVersion = "FWVersion";
                public static string SecurityLevel = "SecurityLevel";
                public static string DriverVersion = "DriverVersion";
                public static string IsPoweredOn = "IsPoweredOn";
                public static string NumOfPorts = "NumOfPorts";
                public static string ControllerId = "InstanceName";
            }
        }

        public static class Events
        {
            public const int MAX_EVENT_WATCHERS = 3;
            public static string RefreshEvent = "TbtTopologyChange";
            public static string ServiceDownEvent = "TbtServiceDown";
            public static string InstabilityEvent = "TbtInstableTopology";
            public static readonly string[] QueryString = new string[]
            {
                "SELECT * FROM " + RefreshEvent,
                "SELECT * FROM " + ServiceDownEvent,
                "SELECT * FROM " + InstabilityEvent
            };

            public enum InstabilityReasons
            {
                SX = 0,
                POWER_CYCLE = 1,
            }
        }

        public static class Settings
        {
            public static string Path = "TbtSettings";

            public static class Fields
            {
                public static string CertifiedOnly = "CertifiedOnly";
                public static string OverrideFirstDepth = "OverrideFirstDepth";
                public static string ControllerId = "InstanceName";
            }
        }

        public static class ACLEntry
        {
            public static string Path = "AclEntry";

            public static class Fields
            {
                public static string UUID = "UUID";
                public static string Vendor = "Vendor";
                public static string Model = "Model";
                public static string ComputerName = "ComputerName";
                public static string UserNotified = "SecurityLevel";
            }
        }

        public static class Device
        {
            public static string Path = "Device";

            public static class Fields
            {
                public static string UUID = "UUID";
                public static string ControllerId = "ControllerId";
                public static string PortNum = "PortNum";
                public static string PositionInChain = "PositionInChain";
                public static string Warnings = "Warnings";
                public static string Errors = "Errors";
                public static string DeviceState = "DeviceState";
                public static string DevicePower = "DevicePower";
                public static string IsTunneled = "IsTunneled";
                public static string Vendor = "Vendor";
                public static string Model = "Model";
                public static string ComputerName = "ComputerName";
                public static string DeviceType = "DeviceType";
                public static string UserNotified = "UserNotified";
            }

            public static class Funcs
            {
                public static string UserDecision = "UserDecision";
                public static string SetUserNotified = "SetUserNotified";

                public static class UserDecisionFields
                {
                    public static string UserDecision = "UserDecision";
                }

                public static class SetUserNotifiedFields
                {
                    public static string UserNotifiedBitmap = "UserNotifiedBitmap";
                }
            }
        }
    }

    [Flags]
    public enum DeviceError
    {
        NoError = 0,
        NonCert = 1,
        NotFirst = 2,
        BehindSWReject = 4,
        DockNotFirst = 8,
        NonSL2Device = 16,
        BehindUserRejected = 32,
    }

    public enum DeviceType
    {
        EP = 0,
        P2P = 1,
    }

    public enum ThunderBoltConnectionMode
    {
        DontConnect = 0,
        ConnectOnce = 1,
        AlwaysConnect = 2,
    }

    public enum ThunderBoltDeviceAccessLevel
    {
        Unknown = 0,
        ApproveNotRequired = 1,
        ApproveRequired = 2,
        Rejected = 3,
        ApprovedNonAcl = 4,
        ApprovedAcl = 5,
    }

    public enum ThunderBoltDevicePowerMode : uint
    {
        Self = 0,
        BusNormal = 1,
        BusHigh = 2,
        Unknown = 3,
    }

    public enum ThunderBoltSecurityLevel
    {
        Unknown = -1,
        NoSecurity = 0,
        IDBased = 1,
        KeyChallengeBased = 2,
        DPOnly = 3,
    }

    [Flags]
    public enum UserNotified
    {
        NotNotified = 0,
        ErrorAndToast = 1,
    }

    [Flags]
    public enum Warning
    {
        NoWarning = 0,
        NonCert = 1,
        NotFirst = 2,
    }
}
