/*
 * Device access levels for approval, from unknown through approved with ACL.
 */
namespace Thunderbolt.Model {
    public enum ThunderBoltDeviceAccessLevel {
        Unknown = 0,
        ApproveNotRequired = 1,
        ApproveRequired = 2,
        Rejected = 3,
        ApprovedNonAcl = 4,
        ApprovedAcl = 5,
    }
}
