/*
 * Declares the toast-activation COM interface, through which Windows passes the clicked arguments
 * and any user input as key/value pairs, and the actions a toast can request.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Thunderbolt
{
    public delegate void AnotherAppInstanceHandler();
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true), Guid("53E31837-6600-4A81-9395-75CFFE746F94")]
    public interface INotificationActivationCallback
    {
        /// <summary>
        /// SizeParamIndex 3 points at count, the zero-based fourth parameter, so count sets how
        /// many data entries are marshalled.
        /// </summary>
        void Activate([MarshalAs(UnmanagedType.LPWStr)] string appUserModelId, [MarshalAs(UnmanagedType.LPWStr)] string invokedArgs, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] NOTIFICATION_USER_INPUT_DATA[] data, uint count);
    }

    [Serializable]
    public struct NOTIFICATION_USER_INPUT_DATA
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Key;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string Value;
    }

    public enum ToastAction
    {
        None,
        ViewAttachedDevices,
        ApproveAttachedDevices
    }
}
