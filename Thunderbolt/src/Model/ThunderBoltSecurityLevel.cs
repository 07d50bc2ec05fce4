/*
 * Controller security levels, with -1 for unknown and 0 for none.
 */
namespace Thunderbolt.Model
{
    public enum ThunderBoltSecurityLevel
    {
        Unknown = -1,
        NoSecurity = 0,
        IDBased = 1,
        KeyChallengeBased = 2,
        DPOnly = 3,
        UsbFirstDepthOnly = 4
    }
}
