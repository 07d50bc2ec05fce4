using System;
using System.Diagnostics;
using System.Text;

namespace Thunderbolt
{
  class ToastLauncher
  {
    private const string TBT_SW_APP_ID = "Intel.Thunderbolt.UIApplication";
    public delegate void ResultDelegate(int result);
    private ResultDelegate onResult;
    private string args;
    private string path;
    private Process theProc;

    public ToastLauncher(string exePath)
    {
      path = exePath;
    }

    public ToastDefinitions.TPStatus Launch(
      ResultDelegate resultFunc,
      string message,
      string title = "" )
    {
      onResult = resultFunc;
      int pid = Process.GetCurrentProcess().Id;
      args = string.Format("{0} \"{1}\" \"{2}\" \"{3}\"  {4}", "TOAST", TBT_SW_APP_ID, EscapeArg(message), EscapeArg(title), pid);
      return DoLaunch();
    }

    private static string EscapeArg(string value)
    {
      if (string.IsNullOrEmpty(value))
      {
        return value;
      }
      var sb = new StringBuilder();
      int backslashes = 0;
      foreach (char ch in value)
      {
        if (ch == '\\')
        {
          backslashes++;
          continue;
        }
        if (ch == '"')
        {
          sb.Append('\\', backslashes * 2 + 1);
        }
        else
        {
          sb.Append('\\', backslashes);
        }
        sb.Append(ch);
        backslashes = 0;
      }
      sb.Append('\\', backslashes * 2);
      return sb.ToString();
    }

    public ToastDefinitions.TPStatus DoLaunch()
    {
      ToastDefinitions.TPStatus ret;
      bool shouldCallBack = (onResult != null);
      theProc = new Process();
      try
      {
        theProc.StartInfo.Arguments = args;
        theProc.StartInfo.FileName = path;
        theProc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
        theProc.StartInfo.CreateNoWindow = true;
        theProc.EnableRaisingEvents = true;
        if (shouldCallBack)
        {
          theProc.Exited += myExitFunctionCaller;
        }
        theProc.Start();
        if (!shouldCallBack)
        {
          theProc.Dispose();
        }
        ret = ToastDefinitions.TPStatus.Ok;
      }
      catch (Exception)
      {
        theProc.Dispose();
        ret = ToastDefinitions.TPStatus.LaunchingErrGeneral;
      }
      return ret;
    }
    private void myExitFunctionCaller(object sender, EventArgs e)
    {
      Process proc = (Process)sender;
      proc.Exited -= myExitFunctionCaller;
      int ret = proc.ExitCode;
      proc.Dispose();
      onResult(ret);
    }
  }
}
