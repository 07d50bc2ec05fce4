/*
 * Connects the Windows Forms program to the service's WMI namespace named by WMIConsts.TBTPath.
 * The static Wmi class keeps three handlers and starts one ManagementEventWatcher per query in
 * WMIConsts.Events.QueryString, routing each arriving event by its class name. Its other methods
 * find a Device, AclEntry, settings or controller-details instance through WMIUtils, then invoke a
 * method on it, delete it, read it or write it. WMIUtils builds scopes, keyed instance paths and
 * query text from the names in WMIConsts. The enums give meaning to the numeric fields those
 * instances carry. The device, settings and controller methods of Wmi catch every exception and
 * report it as false or null.
 */
using System;
using System.Management;
using Thunderbolt.Model;

namespace Thunderbolt
{
    /// <summary>
    /// The calls the Windows Forms program makes to the Thunderbolt service: device decisions and
    /// notifications, approved-device removal, settings, controller details, and the three service
    /// events (topology change, service down, instability), each handed to its handler.
    /// </summary>
    public static class Wmi
    {
        public delegate void IncomingEventHandler();
        /// <summary>
        /// Set by StartWMIEventsWatchers and read on the watcher threads by OnEventArrived; a null
        /// handler makes its event be ignored.
        /// </summary>
        private static IncomingEventHandler refreshLogicHandler = null;
        private static IncomingEventHandler goDownLogicHandler = null;
        private static IncomingEventHandler serviceInstableHandler = null;
        /// <summary>
        /// Indexed by query position in StartWMIEventsWatchers, so MAX_EVENT_WATCHERS must be at
        /// least QueryString.Length (both are three here).
        /// </summary>
        private static ManagementEventWatcher[] watchers = new ManagementEventWatcher[WMIConsts.Events.MAX_EVENT_WATCHERS];

        /// <summary>
        /// Stores the three handlers, replacing any from an earlier call, then creates, subscribes
        /// and starts one watcher per event query. Returns true when every watcher started. A
        /// ManagementException from any watcher is logged and gives false; other exception types
        /// propagate to the caller.
        /// </summary>
        public static bool StartWMIEventsWatchers(IncomingEventHandler refreshHandler, IncomingEventHandler driversDownHandler,
                                                  IncomingEventHandler instabilityHandler)
        {
            refreshLogicHandler = refreshHandler;
            goDownLogicHandler = driversDownHandler;
            serviceInstableHandler = instabilityHandler;
            try
            {
                for (int i = 0; i < WMIConsts.Events.QueryString.Length; i++)
                {
                    watchers[i] = new ManagementEventWatcher(WMIConsts.TBTPath, WMIConsts.Events.QueryString[i]);
                    // The handler is attached before Start, so an event delivered right after the
                    // watcher starts already has somewhere to go.
                    watchers[i].EventArrived += new EventArrivedEventHandler(OnEventArrived);
                    watchers[i].Start();
                }
            }
            catch (ManagementException e)
            {
                Logger.Instance.WriteLog("Starting the WMI event watchers failed: " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs on the watcher's delivery thread, not the UI thread. It dispatches on the event's
        /// WMI class name: TbtTopologyChange goes to the refresh handler, TbtServiceDown to the
        /// service-down handler and TbtInstableTopology to the instability handler. Any other
        /// class, or a class whose handler is null, is dropped.
        /// </summary>
        private static void OnEventArrived(object sender, EventArrivedEventArgs e)
        {
            try
            {
                string className = e.NewEvent.ClassPath.ClassName;
                if (className == WMIConsts.Events.RefreshEvent && refreshLogicHandler != null)
                    refreshLogicHandler();
                else if (className == WMIConsts.Events.ServiceDownEvent && goDownLogicHandler != null)
                    goDownLogicHandler();
                else if (className == WMIConsts.Events.InstabilityEvent && serviceInstableHandler != null)
                    serviceInstableHandler();
            }
            catch (Exception exc)
            {
                // Exceptions thrown by a handler are logged and swallowed here, so they never
                // reach the watcher's thread.
                Logger.Instance.WriteLog("Exception in Wmi::OnEventArrived() " + exc.ToString());
            }
        }

        /// <summary>
        /// Looks up the Device instance whose UUID key equals the argument; gives null when it does
        /// not exist or the lookup throws (see WMIUtils.GetObject).
        /// </summary>
        private static ManagementObject GetDeviceObject(string UUID)
        {
            return WMIUtils.GetObject(new ManagementScope(WMIConsts.TBTPath), WMIConsts.TBTPath, WMIConsts.Device.Path, UUID);
        }

        /// <summary>
        /// Shared by SetUserDecision and SetUserNotified: fetches the device, puts value into the
        /// single named input field of the WMI method and invokes it. Returns false when the device
        /// is not found or anything throws, including an unknown method or field name.
        /// </summary>
        private static bool InvokeDeviceMethod(string UUID, string method, string field, uint value)
        {
            try
            {
                ManagementObject mo = GetDeviceObject(UUID);
                if (mo == null)
                    return false;
                ManagementBaseObject inParams = mo.GetMethodParameters(method);
                inParams[field] = value;
                // A null out-parameters object means the call failed.
                return mo.InvokeMethod(method, inParams, null) != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sends the decision as its numeric value through the device's UserDecision method, e.g.
        /// AlwaysConnect becomes 2 and DontConnect becomes 0.
        /// </summary>
        public static bool SetUserDecision(string UUID, ThunderBoltConnectionMode decision)
        {
            return InvokeDeviceMethod(UUID, WMIConsts.Device.Funcs.UserDecision, WMIConsts.Device.Funcs.UserDecisionFields.UserDecision, (uint)decision);
        }

        /// <summary>
        /// Passes the bitmap on as uint, e.g. UserNotified.ErrorAndToast gives 1 and NotNotified
        /// gives 0.
        /// </summary>
        public static bool SetUserNotified(string UUID, int bitmap)
        {
            return InvokeDeviceMethod(UUID, WMIConsts.Device.Funcs.SetUserNotified, WMIConsts.Device.Funcs.SetUserNotifiedFields.UserNotifiedBitmap, (uint)bitmap);
        }

        /// <summary>
        /// Removes the AclEntry instance keyed by UUID. Returns false when it is not found or the
        /// delete throws, and true only after Delete has returned.
        /// </summary>
        public static bool DeleteACLEntry(string UUID)
        {
            try
            {
                ManagementObject mo = WMIUtils.GetObject(new ManagementScope(WMIConsts.TBTPath), WMIConsts.TBTPath, WMIConsts.ACLEntry.Path, UUID);
                if (mo == null)
                    return false;
                mo.Delete();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The first TbtSettings instance, or null when there is none or the read fails.
        /// </summary>
        public static TbtSettings GetSettings()
        {
            try
            {
                // Only the first instance is used: the loop returns on its first pass, so an empty
                // collection falls through to null. A missing or non-bool field makes the cast
                // throw, which is also reported as null.
                foreach (ManagementObject mo in WMIUtils.GetClassInstances(WMIConsts.Settings.Path))
                {
                    return new TbtSettings()
                    {
                        CertifiedOnly = (bool)mo[WMIConsts.Settings.Fields.CertifiedOnly],
                        OverrideFirstDepth = (bool)mo[WMIConsts.Settings.Fields.OverrideFirstDepth]
                    };
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Writes both flags into the first TbtSettings instance and commits them with Put. Returns
        /// false when no instance exists or when reading, writing or Put throws.
        /// </summary>
        public static bool SetSettings(TbtSettings settings)
        {
            try
            {
                foreach (ManagementObject mo in WMIUtils.GetClassInstances(WMIConsts.Settings.Path))
                {
                    mo[WMIConsts.Settings.Fields.CertifiedOnly] = settings.CertifiedOnly;
                    mo[WMIConsts.Settings.Fields.OverrideFirstDepth] = settings.OverrideFirstDepth;
                    mo.Put();
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// The first controller's details, or null when there is none or the read fails.
        /// </summary>
        public static TbtControllerDetails GetControllerDetails()
        {
            try
            {
                // SecurityLevel is unboxed as uint before the enum cast, because a boxed uint
                // cannot be unboxed directly to this int-based enum. For example, a stored 2
                // becomes KeyChallengeBased.
                foreach (ManagementObject mo in WMIUtils.GetClassInstances(WMIConsts.ControllerDetails.Path))
                {
                    return new TbtControllerDetails()
                    {
                        FWVersion = (string)mo[WMIConsts.ControllerDetails.Fields.FWVersion],
                        DriverVersion = (string)mo[WMIConsts.ControllerDetails.Fields.DriverVersion],
                        SecurityLevel = (ThunderBoltSecurityLevel)(uint)mo[WMIConsts.ControllerDetails.Fields.SecurityLevel]
                    };
                }
            }
            catch
            {
            }
            return null;
        }
    }

    /// <summary>
    /// Helpers that open classes, instances and queries inside the namespace named by
    /// WMIConsts.TBTPath.
    /// </summary>
    public static class WMIUtils
    {
        /// <summary>
        /// Query fragments joined by GetWMIString; the leading spaces in WHERE and ORDER_BY keep
        /// them apart from the preceding text.
        /// </summary>
        public static readonly string SELECT_FROM = "SELECT * FROM ";
        public static readonly string ORDER_BY = " ORDER BY ";
        public static readonly string WHERE = " WHERE ";

        /// <summary>
        /// Enumerates every instance of the class named by path in the service namespace.
        /// </summary>
        public static ManagementObjectCollection GetClassInstances(string path)
        {
            using (ManagementClass managementClass = GetManagementClass(path))
            {
                return managementClass.GetInstances();
            }
        }

        /// <summary>
        /// Builds a class handle in the service namespace; passing null for the options uses the
        /// defaults.
        /// </summary>
        public static ManagementClass GetManagementClass(string classPath)
        {
            ManagementScope scope = new ManagementScope(WMIConsts.TBTPath);
            ManagementPath path = new ManagementPath(classPath);
            return new ManagementClass(scope, path, null);
        }

        /// <summary>
        /// Builds a keyed path of the form fullPath:obj.UUID='instanceID' and calls Get to fetch
        /// the instance's properties. For example, obj Device with id abc gives a path ending in
        /// :Device.UUID='abc'. Get throws when the instance does not exist, and every exception
        /// becomes null, so callers treat null as not found.
        /// </summary>
        public static ManagementObject GetObject(ManagementScope scope, string fullPath, string obj, string instanceID)
        {
            try
            {
                ManagementObject mo = new ManagementObject(scope, new ManagementPath(fullPath + ":" + obj + ".UUID='" + instanceID + "'"), null);
                mo.Get();
                return mo;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Runs a SELECT over obj, with an optional WHERE condition, an optional ORDER BY clause
        /// and a timeout. On success, count holds the number of results and error is empty. On any
        /// exception the result is null, count is -1 and error holds the exception text. The
        /// searcher is disposed in every case.
        /// </summary>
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
            finally
            {
                searcher.Dispose();
            }
            return result;
        }

        /// <summary>
        /// A null query or sort becomes empty, so GetWMIString leaves that clause out.
        /// timeoutInSeconds fills the seconds field of the TimeSpan, e.g. 5 gives a five-second
        /// timeout.
        /// </summary>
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

            ManagementObjectSearcher searcher = new ManagementObjectSearcher(WMIConsts.TBTPath, GetWMIString(obj, query, sort));
            searcher.Options.Timeout = new TimeSpan(0, 0, timeoutInSeconds);
            return searcher;
        }

        /// <summary>
        /// With obj Device and empty query and sort this gives SELECT * FROM Device. With query
        /// PortNum=1 and sort UUID it gives SELECT * FROM Device WHERE PortNum=1 ORDER BY UUID.
        /// </summary>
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

    /// <summary>
    /// Names of the namespace, classes, properties and methods used in the lookups and casts. They
    /// have to match the service's WMI schema, since a wrong name makes the lookup throw or return
    /// null.
    /// </summary>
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
            /// <summary>
            /// Must be at least QueryString.Length, because both watcher arrays are filled by query
            /// index.
            /// </summary>
            public const int MAX_EVENT_WATCHERS = 3;
            public static string RefreshEvent = "TbtTopologyChange";
            public static string ServiceDownEvent = "TbtServiceDown";
            public static string InstabilityEvent = "TbtInstableTopology";
            /// <summary>
            /// One query per event class; the order fixes which watcher slot each event class uses.
            /// </summary>
            public static readonly string[] QueryString = new string[]
            {
                "SELECT * FROM " + RefreshEvent,
                "SELECT * FROM " + ServiceDownEvent,
                "SELECT * FROM " + InstabilityEvent
            };

            /// <summary>
            /// Values of the instability event's InstabilityCause property, cast to this enum in
            /// Wmi.OnEventArrived.
            /// </summary>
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
                public static string SecurityLevel = "SecurityLevel";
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

    /// <summary>
    /// Bit flags, so several errors combine: NonCert | DockNotFirst is 9, and 0 means no error.
    /// </summary>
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

    /// <summary>
    /// Matches the service's DeviceType field: 0 is read as EP and 1 as P2P.
    /// </summary>
    public enum DeviceType
    {
        EP = 0,
        P2P = 1,
    }

    /// <summary>
    /// Sent as uint through the UserDecision method and read back from the DeviceState field.
    /// </summary>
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

    /// <summary>
    /// Backed by uint, so a boxed uint DevicePower value can be unboxed straight to this enum.
    /// </summary>
    public enum ThunderBoltDevicePowerMode : uint
    {
        Self = 0,
        BusNormal = 1,
        BusHigh = 2,
        Unknown = 3,
    }

    /// <summary>
    /// Unknown is -1 and has no SecurityLevelString text, so it is shown as an empty string.
    /// </summary>
    public enum ThunderBoltSecurityLevel
    {
        Unknown = -1,
        NoSecurity = 0,
        IDBased = 1,
        KeyChallengeBased = 2,
        DPOnly = 3,
    }

    /// <summary>
    /// Written as the UserNotifiedBitmap parameter and read back from the UserNotified field.
    /// </summary>
    [Flags]
    public enum UserNotified
    {
        NotNotified = 0,
        ErrorAndToast = 1,
    }

    /// <summary>
    /// Flags: NonCert | NotFirst is 3.
    /// </summary>
    [Flags]
    public enum Warning
    {
        NoWarning = 0,
        NonCert = 1,
        NotFirst = 2,
    }
}
