/*
 * The controller's versions and security level (WMI TbtControllerDetails), read through Wmi.
 */
using Thunderbolt.Resources;

namespace Thunderbolt
{
    public class TbtControllerDetails
    {
        public string FWVersion { get; set; }
        public string DriverVersion { get; set; }
        /// <summary>
        /// Filled by Wmi.GetControllerDetails from the service's uint SecurityLevel field.
        /// </summary>
        public ThunderBoltSecurityLevel SecurityLevel { get; set; }

        public string SecurityLevelString
        {
            get
            {
                switch (SecurityLevel)
                {
                    case ThunderBoltSecurityLevel.NoSecurity:
                        return StringTable.SL0;
                    case ThunderBoltSecurityLevel.IDBased:
                        return StringTable.SL1;
                    case ThunderBoltSecurityLevel.KeyChallengeBased:
                        return StringTable.SL2;
                    case ThunderBoltSecurityLevel.DPOnly:
                        return StringTable.SL3;
                    default:
                        return string.Empty;
                }
            }
        }
    }
}
