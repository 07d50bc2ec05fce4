/*
 * Reads the OS version once through a WMI query of Win32_OperatingSystem and keeps only its major
 * and minor parts, so callers can compare it with the fixed Windows 7 and 8.1 versions.
 */
using System;
using System.Linq;
using System.Management;
using Thunderbolt.Model;

namespace Thunderbolt
{
  static class OSRealVersion
  {
    public static Version RealVersion { get; private set;}
    public static readonly Version Win7;
    public static readonly Version Win81;

    static OSRealVersion()
    {
      Win7 = new Version(6, 1);
      Win81 = new Version(6, 3);
      try
      {
        var query = new SelectQuery("select * from Win32_OperatingSystem");
        using (var searcher = new ManagementObjectSearcher(query))
        {
          using (var results = searcher.Get())
          {
            // Only the first result is used, cut to major.minor, so 6.1.7601 becomes 6.1; if this
            // throws, the error is logged and RealVersion stays null.
            var version = new Version(results.Cast<ManagementObject>().First().GetPropertyValue("version").ToString());
            RealVersion = new Version(version.Major, version.Minor);
          }
        }
      }
      catch (Exception ex)
      {
        EtwLogger.Log.ErrorTrace(ex);
      }
    }
  }
}
