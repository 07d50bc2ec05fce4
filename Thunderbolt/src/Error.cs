/*
 * Combinable bit flags for error reasons; for example, NonCert | NotFirst is 3.
 */
using System;

namespace Thunderbolt
{
    [Flags]
    public enum Error
    {
        NoError = 0,
        NonCert = 1,
        NotFirst = 2,
        BehindSWReject = 4,
        DockNotFirst = 8,
        NonSL2Device = 16,
        BehindUserRejected = 32
    };//If modifying here, make sure the controller side is aligned
}
