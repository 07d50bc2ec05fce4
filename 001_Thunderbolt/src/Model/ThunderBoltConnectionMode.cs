using PESetup;

using Microsoft.Win32;
using PesPackages.Common;
using Thunderbolt.Resources;

namespace Thunderbolt.Model
{
    public enum ThunderBoltConnectionMode
    {
        None,
        DontConnect,
        ConnectOnce,
        AlwaysConnect
    }
}
