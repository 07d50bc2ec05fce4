/*
 * The four connection modes a device has or a user decision sets.
 */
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
