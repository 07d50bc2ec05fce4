/*
 * Gets the Windows shield stock icon for WPF and Windows Forms, and converts icons to WPF image
 * sources. GetUACIconResult asks the shell for the shield icon in large or small size.
 * GetUacImageSource wraps the large icon as a WPF ImageSource, and SetUacShield puts the small one
 * on a menu item. NativeMethods holds the P/Invoke declarations and structures these calls rely
 * on.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Win32;
using Thunderbolt.Model;

namespace Thunderbolt
{
    class LowLevelUtils
    {
        /// <summary>
        /// Converts the icon to a Bitmap, takes a GDI bitmap handle from it, then copies that
        /// handle into a WPF BitmapSource; the empty rectangle keeps the whole image. The Bitmap
        /// and the handle are released once copied.
        /// </summary>
        public static System.Windows.Media.ImageSource GetSystemIconAsImage(System.Drawing.Icon icon)
        {
            using (System.Drawing.Bitmap bitmap = icon.ToBitmap())
            {
                IntPtr hBitmap = bitmap.GetHbitmap();
                try
                {
                    return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    NativeMethods.DeleteObject(hBitmap);
                }
            }
        }

        public static System.Windows.Media.ImageSource GetUacImageSource()
        {
            // Uses the large shield icon, because small is passed as false. The shell's icon is
            // destroyed once copied.
            IntPtr hIcon = GetUACIconResult(false).hIcon;
            try
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(hIcon, System.Windows.Int32Rect.Empty, null);
            }
            finally
            {
                NativeMethods.DestroyIcon(hIcon);
            }
        }

        private static NativeMethods.SHSTOCKICONINFO GetUACIconResult(bool small)
        {
            NativeMethods.SHSTOCKICONINFO icoInfo = new NativeMethods.SHSTOCKICONINFO();
            // cbSize must hold the marshaled struct size before the call, because
            // SHGetStockIconInfo reads it to know which structure layout it was given.
            icoInfo.cbSize = (UInt32)Marshal.SizeOf(icoInfo);
            // SHGSI_ICON asks for an icon handle in hIcon; adding SHGSI_SMALLICON switches the
            // request to the small size.
            NativeMethods.SHGSI shgsiFlag = small ? (NativeMethods.SHGSI.SHGSI_ICON | NativeMethods.SHGSI.SHGSI_SMALLICON) : (NativeMethods.SHGSI.SHGSI_ICON);
            // The returned status is not checked, and the struct is returned as the call left it.
            NativeMethods.SHGetStockIconInfo(NativeMethods.SHSTOCKICONID.SIID_SHIELD, shgsiFlag, ref icoInfo);
            return icoInfo;
        }

        public static void SetUacShield(ToolStripMenuItem menuItem)
        {
            menuItem.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            try
            {
                // Menu items get the small shield icon. A failed lookup (no shell to ask) or
                // conversion is logged and the item keeps whatever image it had; the
                // transparency setting below is applied either way.
                NativeMethods.SHSTOCKICONINFO icoInfo = GetUACIconResult(true);
                menuItem.Image = System.Drawing.Bitmap.FromHicon(icoInfo.hIcon);
                NativeMethods.DestroyIcon(icoInfo.hIcon);
            }
            catch
            {
                EtwLogger.Log.DebugTrace("failed to create UAC icon");
            }
            // Black pixels in the menu image are drawn as transparent.
            menuItem.ImageTransparentColor = System.Drawing.Color.Black;
        }

        public static bool IsAdmin()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// One pipe per session, so instances of other users' sessions do not meet.
        /// </summary>
        public static string pipeName()
        {
            return "ThunderboltNamedPipeServer" + Process.GetCurrentProcess().SessionId.ToString();
        }

        /// <summary>
        /// Starts this program again with the given arguments, elevated through the runas verb when
        /// asked; false when it could not be started (for example, the user declined elevation).
        /// </summary>
        public static bool RunYourself(string args, bool elevated)
        {
            ProcessStartInfo processInfo = new ProcessStartInfo(Application.ExecutablePath, args);
            if (elevated)
                processInfo.Verb = "runas";
            try
            {
                return Process.Start(processInfo) != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A value under HKEY_LOCAL_MACHINE, or null when the key or the value is missing.
        /// </summary>
        public static object ReadRegistryValue(string subKey, string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subKey))
            {
                return (key == null) ? null : key.GetValue(name);
            }
        }

        /// <summary>
        /// Closes every open window whose caption is the given one.
        /// </summary>
        public static void CloseMessageBox(string caption)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Text == caption).ToList())
                form.Close();
        }

        static class NativeMethods
        {
            internal const int BCM_FIRST = 0x1600; //Normal button
            /// <summary>
            /// The value is BCM_FIRST plus an offset: 0x1600 + 0x000C = 0x160C.
            /// </summary>
            internal const int BCM_SETSHIELD = (BCM_FIRST + 0x000C);

            [DllImport("user32")]
            internal extern static UInt32 SendMessage(IntPtr hWnd, UInt32 msg, UInt32 wParam, UInt32 lParam);

            [DllImport("Shell32.dll", SetLastError = false)]
            internal static extern int SHGetStockIconInfo(SHSTOCKICONID siid, SHGSI uFlags, ref SHSTOCKICONINFO psii);

            [DllImport("user32")]
            internal static extern bool DestroyIcon(IntPtr hIcon);

            [DllImport("gdi32")]
            internal static extern bool DeleteObject(IntPtr hObject);

            [Flags]
            internal enum SHGSI : uint
            {
                SHGSI_ICON = 0x000000100,
                SHGSI_SMALLICON = 0x000000001
            }

            internal enum SHSTOCKICONID : uint
            {
                /// <summary>
                /// Stock icon index passed as siid to select the shield.
                /// </summary>
                SIID_SHIELD = 77
            };

            /// <summary>
            /// The sequential Unicode layout matches the native structure, and szPath is marshaled
            /// as an inline buffer of 260 characters, so Marshal.SizeOf includes that buffer.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            internal struct SHSTOCKICONINFO
            {
                public uint cbSize;
                public IntPtr hIcon;
                public int iSysIconIndex;
                public int iIcon;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
                public string szPath;
            };
        }

    }
}
