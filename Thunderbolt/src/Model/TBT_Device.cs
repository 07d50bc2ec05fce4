/*
 * Defines two bit-flag enums, one for device errors and one for device warnings, whose single-bit
 * values can be OR-combined so one value reports several reasons at once, tested with a bitwise
 * AND or HasFlag. Both enums reuse bits 0x1 and 0x2 for NonCert and NotFirst, so a number only has
 * meaning once read as a specific enum.
 */
namespace Thunderbolt.Model
{
    using System;

    /// <summary>
    /// Used to decribe <see cref="Status"/>: device has error.
    /// </summary>
    [Flags]
    public enum DeviceError
    {
        /// <summary>
        /// Zero holds no bits, so it marks the absence of errors; HasFlag(NoError) is true for
        /// every value, so compare with equality instead.
        /// </summary>
        NoError = 0,

        /// <summary>
        /// Indicates a device is not an Intel certified device.
        /// </summary>
        NonCert = 0x1,

        /// <summary>
        /// Indicates a device is not first in the chain or the device is not directly connected to the host (user error).
        /// </summary>
        NotFirst = 0x2,

        /// <summary>
        /// Indicates that device has been authorized, but after enumeration, the system has deemed this device unauthorized.
        /// </summary>
        BehindSWReject = 0x4,

        /// <summary>
        /// Indicates the device is a docking station and it is not first in the chain (user error).
        /// </summary>
        DockNotFirst = 0x8,

        /// <summary>
        /// Indicates LC has run into an error occurred when enumerating certain TBT devices.
        /// </summary>
        NonSL2Device = 0x10,

        /// <summary>
        /// Indicates a device fails SkyLake Thunderbolt chain topology validation checking sequence.
        /// </summary>
        BehindUserRejected = 0x20
    }

    /// <summary>
    /// Used to decribe <see cref="Status"/>: device has warnings.
    /// </summary>
    [Flags]
    public enum Warning
    {
        /// <summary>
        /// Zero means no warning bit is set; for example NonCert | IncompleteDevice gives 0x5,
        /// which is not NoWarning.
        /// </summary>
        NoWarning = 0,

        /// <summary>
        /// Indicates a device is not an Intel certified device.
        /// </summary>
        NonCert = 0x1,

        /// <summary>
        /// Indicates a device is not first in the chain but it is directly connected to the host (not user error).
        /// </summary>
        NotFirst = 0x2,

        /// <summary>
        /// Indicates a device is incomplete (e.g. missing a host router).
        /// </summary>
        IncompleteDevice = 0x4,
    }
}
