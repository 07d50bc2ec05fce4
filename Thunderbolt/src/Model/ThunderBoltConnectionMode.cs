
using Microsoft.Win32;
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
