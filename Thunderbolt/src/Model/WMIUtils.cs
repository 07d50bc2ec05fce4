
/*
 * Wraps System.Management access to the Thunderbolt WMI namespace. It builds WQL text, creates
 * searchers with a timeout, runs them while reporting a count and any error, fetches class
 * instances, and loads single objects by UUID. The collection-returning overload of GetEnumeration
 * builds its searcher through the other overload, which composes the query text with GetWMIString.
 * It also checks the computer's manufacturer through Win32_ComputerSystem.
 */
using System;
using System.Management;


namespace Thunderbolt.Model {
    public static class WMIUtils {
        public static readonly string SELECT_FROM = "SELECT * FROM ";
        public static readonly string ORDER_BY = " ORDER BY ";
        public static readonly string WHERE = " WHERE ";
        /// <summary>
        /// A ManagementClass built from a bare class name uses the default namespace. Only the
        /// first instance is checked, because the loop returns on its first pass. The result is
        /// true if its Manufacturer equals either of two fixed names, and false when no instance
        /// exists.
        /// </summary>
        public static bool IsTorritixSystem()
        {
            using (ManagementClass computerSystemClass = new ManagementClass("Win32_ComputerSystem"))
            {
                using (ManagementObjectCollection moCollection = computerSystemClass.GetInstances())
                {
                    if (moCollection.Count != 0)
                    {
                        foreach (ManagementObject mo in moCollection)
                        {
                            return mo["Manufacturer"].ToString() == "Torritix Inc." ||
                                   mo["Manufacturer"].ToString() == "Cyberel";
                        }
                    }
                    return false;
                }
            }
        }
        /// <summary>
        /// The class is disposed on return, but the collection it produced is handed to the caller,
        /// who owns it.
        /// </summary>
        public static ManagementObjectCollection GetClassInstances(string path) {
            EtwLogger.Log.WmiProcedure(path, "GetInstances");
            using (ManagementClass mClass = GetManagementClass(path))
            {
                return mClass.GetInstances();
            }
        }
        public static ManagementClass GetManagementClass(string classPath) {
            ManagementScope scope = new ManagementScope(WMIConsts.TBTPath);
            ManagementPath path = new ManagementPath(classPath);
            return new ManagementClass(scope, path, null);
        }
        public static ManagementObject GetObject(ManagementScope scope, string fullPath, string obj, string instanceID) {
            EtwLogger.Log.WmiProcedure(obj, "Get", instanceID);
            try {
                // The key is always UUID. For example, fullPath root\Intel\Thunderbolt, obj Device
                // and id X give root\Intel\Thunderbolt:Device.UUID='X'. Get throws if no such
                // instance exists, and every exception is turned into a null return.
                ManagementObject wmiObj = new ManagementObject(scope, new ManagementPath(fullPath + ":" + obj + ".UUID='" + instanceID + "'"), null);
                wmiObj.Get();
                return wmiObj;
            }
            catch
            {
                return null;
            }
        }
        public static ManagementObjectCollection GetEnumeration(string obj, out int count, string query, string sort, int timeoutInSeconds, out string error) {
            EtwLogger.Log.WmiProcedure(obj, "GetCollection");
            error = String.Empty;
            // The searcher is disposed on return, while the caller owns the returned collection.
            // On success, error is empty and count holds the number of results. On any exception,
            // error holds the exception text, count is -1 and the result is null.
            using(ManagementObjectSearcher wmiService = GetEnumeration(obj, query, sort, timeoutInSeconds))
            {
                try
                {
                    ManagementObjectCollection response = wmiService.Get();
                    count = response.Count;
                    return response;
                }
                catch (Exception e)
                {
                    error = e.ToString();
                    count = -1;
                    return null;
                }
            }
        }
        /// <summary>
        /// Null query or sort strings are treated as empty, so those clauses are left out.
        /// </summary>
        public static ManagementObjectSearcher GetEnumeration(string obj, string query = "", string sort = "", int timeoutInSeconds = 5) {
            if (query == null) {
                query = string.Empty;
            }
            if (sort == null) {
                sort = string.Empty;
            }
            var response = new ManagementObjectSearcher(WMIConsts.TBTPath, GetWMIString(obj, query, sort));
            // For example, the default of 5 gives a 00:00:05 timeout.
            response.Options.Timeout = new TimeSpan(0, 0, timeoutInSeconds);
            return response;
        }
        /// <summary>
        /// For example, obj Device, query UUID='X' and sort PortNum give SELECT * FROM Device WHERE
        /// UUID='X' ORDER BY PortNum. Empty parts are left out, leaving just SELECT * FROM Device.
        /// </summary>
        private static String GetWMIString(string obj, string query, string sort) {
            string wmiString = SELECT_FROM + obj;
            if (!string.IsNullOrEmpty(query)) {
                wmiString += WHERE + query;
            }
            if (!string.IsNullOrEmpty(sort)) {
                wmiString += ORDER_BY + sort;
            }
            return wmiString;
        }
    }
}
