/*
 * Decides once, at type initialization, whether toasts can be shown: only on an OS newer than 6.1
 * whose helper executable sits beside the entry assembly.
 */
using System.IO;
using System.Reflection;

namespace Thunderbolt
{
  static class ToastLauncherFactory
  {
    private const string EXE_NAME = "ThunderToast.exe";
    public static readonly bool ShouldToast;
    private static string path = null;

    static ToastLauncherFactory()
    {
      if (OSRealVersion.RealVersion == null || OSRealVersion.RealVersion <= OSRealVersion.Win7)
      {
        return;
      }
      string dir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
      if (dir == null)
      {
        return;
      }
      path = Path.Combine(dir, EXE_NAME);
      ShouldToast = File.Exists(path);
    }

    public static ToastLauncher Get()
    {
      // Callers get null when toasts are unavailable and must check for it.
      if (!ShouldToast)
      {
        return null;
      }
      return new ToastLauncher(path);
    }
  }
}
