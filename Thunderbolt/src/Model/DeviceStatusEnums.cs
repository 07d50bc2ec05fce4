/*
 * Enumerations of device power modes and a one-bit flag recording whether the user was notified.
 */
using System;

namespace Thunderbolt.Model
{
    public enum ThunderBoltDevicePowerMode : uint
    {
        Self = 0,
        BusNormal = 1,
        BusHigh = 2,
        Unknown = 3
    }

    [Flags]
    public enum UserNotified : byte
    {
        NotNotified = 0,
        None = NotNotified,
        Notified = 1 << 0,
    }
}
