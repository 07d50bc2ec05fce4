/*
 * Locks shared by the main window and the approval windows: a refresh re-reads the ports under
 * InAnUpdateLock and InARefreshLock, and decisions are sent to the service under InARefreshLock.
 */
namespace Thunderbolt
{
    public static class TBTLocks
    {
        public static readonly object PendingRefreshLock = new object();
        public static readonly object InAnUpdateLock = new object();
        public static readonly object InARefreshLock = new object();
        public static readonly object PendingUpdateLock = new object();
    }
}
