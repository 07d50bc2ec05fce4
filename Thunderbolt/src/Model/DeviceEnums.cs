/*
 * Defines byte-sized flag sets for endpoint warnings and errors. Each flagged member carries a
 * Notification attribute naming the string keys for its popup text and, for warnings, its info
 * text. DeviceType separates endpoint devices from peer-to-peer connections.
 */
using System;

namespace Thunderbolt.Model
{
    /// <summary>
    /// Members are single bits and can be combined. For example, GpuNotSupported | NotFirst is 2 |
    /// 32 = 34. Seven bits are used, from 1 up to 64.
    /// </summary>
    [Flags]
    public enum EpWarning : byte
    {
        /// <summary>
        /// None has no attribute because no bit is set, so there is no message to show.
        /// </summary>
        None = 0,
        [Notification(PopupMessage = "WARNING_DEVICE_BW", InfoMessage = "WARNING_DEVICE_BW")]
        QosNoBwAvailable = 1 << 0,
        [Notification(PopupMessage = "WARNING_GPU_NOT_SUPPORTED", InfoMessage = "WARNING_GPU_NOT_SUPPORTED")]
        GpuNotSupported = 1 << 1,
        [Notification(PopupMessage = "WARNING_GPU_DEVICE_NOT_AT_FIRST_POS", InfoMessage = "WARNING_GPU_NOT_AT_FIRST_POS_ICON_STRING")]
        GpuNotFirstDepth = 1 << 2,
        [Notification(PopupMessage = "WARNING_DEVICE_INCOMPLETE", InfoMessage = "WARNING_DEVICE_INCOMPLETE_ICON_STRING")]
        IncompleteDevice = 1 << 3,
        /// <summary>
        /// NonCert and NotFirst are the only warnings that set BlocksApproval.
        /// </summary>
        [Notification(PopupMessage = "WARNING_NON_CERT_DEVICE_CONNECTION", InfoMessage = "WARNING_NON_CERTIFIED_DEVICE_ICON_STRING", BlocksApproval = true)]
        NonCert = 1 << 4,
        [Notification(PopupMessage = "WARNING_NOT_FIRST_DEPTH_DEVICE_CONNECTION", InfoMessage = "WARNING_NOT_FIRST_DEPTH_ICON_STRING", BlocksApproval = true)]
        NotFirst = 1 << 5,
        [Notification(PopupMessage = "WARNING_ONLY_USB_DEVICE", InfoMessage = "WARNING_ONLY_USB_DEVICE")]
        OnlyUSBDevices = 1 << 6,
    }

    /// <summary>
    /// Error flags use bits 1 through 32. None of them sets InfoMessage; each names only a popup
    /// key. EpError.NotFirst is 2, while EpWarning.NotFirst is 32, so the two cannot be compared by
    /// value.
    /// </summary>
    [Flags]
    public enum EpError : byte
    {
        None = 0,
        [Notification(PopupMessage = "ERROR_FIRMWARE_DOESNT_ALLOW_NON_CERT_DEVICES")]
        NotCert = 1 << 0,
        [Notification(PopupMessage = "ERROR_CHAIN_DEVICE_ERROR")]
        NotFirst = 1 << 1,
        [Notification(PopupMessage = "ERROR_CHAIN_DEVICE_ERROR_SECURITY_LEVEL")]
        NonSl2Device = 1 << 2,
        [Notification(PopupMessage = "ERROR_CHAIN_DEVICE_SW_REJECTED")]
        BehindSwReject = 1 << 3,
        [Notification(PopupMessage = "ERROR_CHAIN_DEVICE_REJECTED")]
        BehindUserRejected = 1 << 4,
        [Notification(PopupMessage = "ERROR_SL4_REJECTED")]
        SL4Rejected = 1 << 5,
    }

    public enum DeviceType
    {
        EP,
        P2P
    }
}
