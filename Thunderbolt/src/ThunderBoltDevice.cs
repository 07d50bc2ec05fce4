/*
 * Combinable device attribute flags, such as WinCert | DockDevice being 9, plus a three-value ACL
 * device kind.
 */
using System;


namespace Thunderbolt
{
    [Flags]
    public enum ThunderBoltDeviceType
    {
        WinCert = 1,
        NonPci = 2,
        NotifyTunneled = 4,
        DockDevice = 8,
        GpuDevice = 16,
        RejectedFw = 32,
        RejectedUser = 64
    }

    public enum ACLDeviceType
    {
        None,
        EP,
        P2P
    }
}
