// Stand-in for ThunderToast.exe, the helper that shows a toast for the Thunderbolt program:
// ThunderToast TOAST "<app id>" "<message>" "<title>" <pid>. It prints the toast it was asked for
// and exits with the answer that the state file's Toast attribute names: activated or dismissed.
using System;
using ServiceStandIn;

namespace ThunderToast
{
    static class Program
    {
        // ToastDefinitions.TPStatus of the Thunderbolt program.
        private const int ToastUserCancelled = 209;
        private const int ToastActivated = 211;
        private const int ToastErrData = 201;

        static int Main(string[] args)
        {
            if (args.Length < 5 || args[0] != "TOAST")
            {
                Console.Error.WriteLine("usage: ThunderToast TOAST \"<app id>\" \"<message>\" \"<title>\" <pid>");
                return ToastErrData;
            }
            string answer = (string)StateFile.Load().Root.Attribute("Toast");
            Console.WriteLine("Toast for {0} (process {1}): {2} | {3} -> {4}", args[1], args[4], args[3], args[2], answer);
            return answer == "activated" ? ToastActivated : ToastUserCancelled;
        }
    }
}
