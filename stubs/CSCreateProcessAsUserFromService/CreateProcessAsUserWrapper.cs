// Stand-in for CSCreateProcessAsUserFromService, which no registry serves: starts a program in the
// session of the user at the console from a process running as SYSTEM, through the Win32 calls
// WTSQueryUserToken, CreateEnvironmentBlock and CreateProcessAsUser. Returns 0, or the Win32 error.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace CSCreateProcessAsUserFromService
{
    public static class CreateProcessAsUserWrapper
    {
        const uint CREATE_UNICODE_ENVIRONMENT = 0x00000400;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct STARTUPINFO
        {
            public int cb;
            public string lpReserved, lpDesktop, lpTitle;
            public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
            public short wShowWindow, cbReserved2;
            public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct PROCESS_INFORMATION
        {
            public IntPtr hProcess, hThread;
            public int dwProcessId, dwThreadId;
        }

        [DllImport("kernel32.dll")]
        static extern uint WTSGetActiveConsoleSessionId();

        [DllImport("wtsapi32.dll", SetLastError = true)]
        static extern bool WTSQueryUserToken(uint sessionId, out IntPtr token);

        [DllImport("userenv.dll", SetLastError = true)]
        static extern bool CreateEnvironmentBlock(out IntPtr environment, IntPtr token, bool inherit);

        [DllImport("userenv.dll")]
        static extern bool DestroyEnvironmentBlock(IntPtr environment);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool CreateProcessAsUser(IntPtr token, string applicationName, string commandLine, IntPtr processAttributes,
            IntPtr threadAttributes, bool inheritHandles, uint creationFlags, IntPtr environment, string currentDirectory,
            ref STARTUPINFO startupInfo, out PROCESS_INFORMATION processInformation);

        [DllImport("kernel32.dll")]
        static extern bool CloseHandle(IntPtr handle);

        public static int LaunchChildProcess(string childProcName, string args)
        {
            IntPtr token = IntPtr.Zero, environment = IntPtr.Zero;
            try
            {
                if (!WTSQueryUserToken(WTSGetActiveConsoleSessionId(), out token) ||
                    !CreateEnvironmentBlock(out environment, token, false))
                    return Marshal.GetLastWin32Error();
                var startupInfo = new STARTUPINFO { lpDesktop = @"winsta0\default" };
                startupInfo.cb = Marshal.SizeOf(startupInfo);
                if (!CreateProcessAsUser(token, childProcName, "\"" + childProcName + "\" " + args, IntPtr.Zero, IntPtr.Zero, false,
                        CREATE_UNICODE_ENVIRONMENT, environment, Path.GetDirectoryName(childProcName), ref startupInfo, out var processInfo))
                    return Marshal.GetLastWin32Error();
                CloseHandle(processInfo.hThread);
                CloseHandle(processInfo.hProcess);
                return 0;
            }
            finally
            {
                if (environment != IntPtr.Zero)
                    DestroyEnvironmentBlock(environment);
                if (token != IntPtr.Zero)
                    CloseHandle(token);
            }
        }
    }
}
