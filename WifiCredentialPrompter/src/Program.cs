using System;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Globalization;
using System.Security.Principal;

namespace WifiCredentialPrompter
{
    static class Program
    {
        [STAThread]
        static void Main( string[] args )
        {
            if (args.Length < 3)
            {
                Console.WriteLine("Usage: WifiCredentialPrompter <interface index 0-1> <ssid> <bssid> [<mask1> <mask2>]");
                return;
            }
            int iface_index = 0;
            string ssid = "";
            string bssid = "";
            ulong mask = 0xffffffff;
            ulong mask2 = 0xffffffff;
            bool bAdmin = false;
            try
            {
                iface_index = Int32.Parse(args[0]);
                if (iface_index < 0 || iface_index >= 2)
                {
                    Console.WriteLine("1st arg: Invalid interface index " + iface_index);
                    return;
                }
                Console.WriteLine("Got interface index " + iface_index);
                ssid = args[1];
                if (ssid.Length <= 0)
                    Console.WriteLine("2nd arg: ssid [" + ssid + "] is blank!");
                bssid = args[2];
                int count = bssid.Split( '-' ).Length - 1;
                if (bssid.Length < 17 || count < 5)
                {
                    Console.WriteLine("3rd arg: Invalid bssid " + bssid);
                    return;
                }
                if (args.Length > 3 )
                {
                    string prefix = "";
                    if (args[3].Length > 2 )
                        prefix = args[3].Substring( 0, 2 );
                    if (prefix == "0x" || prefix == "0X")
                        mask = Convert.ToUInt64( args[3], 16 );
                    else
                        mask = ulong.Parse( args[3], NumberStyles.HexNumber );
                    Console.WriteLine( "Got mask " + mask );
                }
                if (args.Length > 4)
                {
                    string prefix = "";
                    if (args[4].Length > 2)
                        prefix = args[4].Substring(0, 2);
                    if (prefix == "0x" || prefix == "0X")
                        mask2 = Convert.ToUInt64(args[4], 16);
                    else
                        mask2 = ulong.Parse(args[4], NumberStyles.HexNumber);
                    Console.WriteLine("Got mask2 " + mask2);
                }
                if (args.Length > 5)
                {
                    if (args[5] == "1")
                        bAdmin = true;
                    Console.WriteLine(string.Format("[WCP] Got IsAdmin: args[5]={0},  IsAdmin={1}", args[5], bAdmin));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("EXCEPTION " + ex.Message);
                return;
            }

            if (mask == 0)
            {
                Console.WriteLine(string.Format("Got invalid mask {0} ... ABORT", mask) );
                return;
            }

            // only 1 instance at a time else message will be shown in which ever instance it applies
            // Wait up to about 2 min for other instances to exit before checking then exit
            int timeout = 120;
            Process[] pr = null;
            int iCount = 0;
            do
            {
                pr = Process.GetProcessesByName("WifiCredentialPrompter");
                if (pr.Length > 1)
                {
                    Thread.Sleep(1000);
                    iCount++;
                }
            } while (pr.Length > 1 && iCount <= timeout);
            pr = Process.GetProcessesByName("WifiCredentialPrompter");
            if (pr.Length > 1)
            {
                Console.WriteLine("Multiple WifiCredentialPrompter instances not allowed, count=" + pr.Length );
                return;
            }
            
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault( false );

            //Find the ICPS processes
            XtraForm1 frm = null;
            Process[] processes = Process.GetProcessesByName("ICPS");
            if ( processes.Length > 0 )
            {
                IntPtr hndl = IntPtr.Zero;                
                if (bAdmin == false)
                {
                    string currUserName = WindowsIdentity.GetCurrent().Name;
                    SecurityIdentifier currUserSID = WindowsIdentity.GetCurrent().User;
                    foreach (Process proc in processes)
                    {
                        string procUserName = GetProc_UserName(proc);
                        SecurityIdentifier procUserSID = GetProc_UserSID(proc);
                        bool bUserSame = (procUserName == currUserName);
                        bool bSIDSame = (procUserSID == currUserSID);
                        if (bUserSame || bSIDSame)
                        {
                            hndl = proc.MainWindowHandle;
                            break;
                        }
                    }
                }
                if (hndl != IntPtr.Zero)
                {
                    frm = new XtraForm1(iface_index, ssid, bssid, mask, mask2);
                    frm.ShowDialog(new Win32Window(hndl));
                }
                else
                {
                    frm = new XtraForm1(iface_index, ssid, bssid, mask, mask2);
                    frm.ShowDialog();
                }
            }
            else
            {
                frm = new XtraForm1(iface_index, ssid, bssid, mask, mask2);
                frm.ShowDialog();
            }
            if (!frm.IsDisposed) // closed by Application.Exit: under Mono a new loop would never see its quit
                Application.Run();
        }

        //Gets the name of the process owner via token
        static string GetProc_UserName(Process proc)
        {
            IntPtr ptrTokenHandle = IntPtr.Zero;            
            try
            {
                const uint TOKEN_QUERY = 0x00000008;
                if (NativeMethods.OpenProcessToken(proc.Handle, TOKEN_QUERY, out ptrTokenHandle))
                {
                    WindowsIdentity wIdentity = new WindowsIdentity(ptrTokenHandle);
                    return wIdentity.Name;
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
            finally
            {
                // close if token is valid
                if (IntPtr.Zero != ptrTokenHandle)
                {
                    NativeMethods.CloseHandle(ptrTokenHandle);
                    ptrTokenHandle = IntPtr.Zero;
                }
            }
        }

        //Gets the SID of the process owner via token
        static SecurityIdentifier GetProc_UserSID(Process proc)
        {
            IntPtr ptrTokenHandle = IntPtr.Zero;
            try
            {
                const uint TOKEN_QUERY = 0x00000008;
                if (NativeMethods.OpenProcessToken(proc.Handle, TOKEN_QUERY, out ptrTokenHandle))
                {
                    WindowsIdentity wIdentity = new WindowsIdentity(ptrTokenHandle);
                    return wIdentity.User;
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
            finally
            {
                // close if token is valid
                if (IntPtr.Zero != ptrTokenHandle)
                {
                    NativeMethods.CloseHandle(ptrTokenHandle);
                    ptrTokenHandle = IntPtr.Zero;
                }
            }
        }
    }
    public class Win32Window : IWin32Window
    {
        private IntPtr _hwnd;

        public Win32Window(IntPtr handle)
        {
            _hwnd = handle;
        }

        public IntPtr Handle
        {
            get { return _hwnd; }
        }
    }
}
