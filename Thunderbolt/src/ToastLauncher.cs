/*
 * Runs a hidden helper executable that shows a toast and can report its exit code. Launch escapes
 * and stores the arguments and callback, then DoLaunch starts the process. With a callback,
 * OnProcessExited later disposes the process and passes the exit code on; without one, the process
 * is disposed right after starting.
 */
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
    private Process process;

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
      // Arguments are the literal TOAST, the app id, the escaped message and title in quotes, and
      // this process's id.
      args = string.Format("{0} \"{1}\" \"{2}\" \"{3}\"  {4}", "TOAST", TBT_SW_APP_ID, EscapeArg(message), EscapeArg(title), pid);
      return DoLaunch();
    }

    /// <summary>
    /// Backslashes are counted and written only once the next character is known: before a quote
    /// they are doubled and one more is added, at the end they are doubled because the closing
    /// quote follows, and otherwise they are unchanged; e.g. a"b becomes a\"b and C:\dir\ becomes
    /// C:\dir\\.
    /// </summary>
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
      ToastDefinitions.TPStatus status;
      bool shouldCallBack = (onResult != null);
      process = new Process();
      try
      {
        process.StartInfo.Arguments = args;
        process.StartInfo.FileName = path;
        process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
        process.StartInfo.CreateNoWindow = true;
        // Must be set before Start for Exited to be raised.
        process.EnableRaisingEvents = true;
        if (shouldCallBack)
        {
          process.Exited += OnProcessExited;
        }
        process.Start();
        if (!shouldCallBack)
        {
          process.Dispose();
        }
        status = ToastDefinitions.TPStatus.Ok;
      }
      catch (Exception)
      {
        process.Dispose();
        status = ToastDefinitions.TPStatus.LaunchingErrGeneral;
      }
      return status;
    }
    private void OnProcessExited(object sender, EventArgs e)
    {
      Process proc = (Process)sender;
      proc.Exited -= OnProcessExited;
      int exitCode = proc.ExitCode;
      proc.Dispose();
      onResult(exitCode);
    }
  }
}
