/*
 * Networking settings of the service (WMI TbtNetworkingSettings): approve computers without asking,
 * and add a desktop icon for networking connections.
 */
using System;

namespace Thunderbolt.Model
{
    public class Settings
    {
        public bool P2PAutoApprove { get; set; }
        public bool P2PAddsIcon { get; set; }

        public override string ToString()
        {
            return String.Format("P2PAutoApprove: {0}, P2PAddsIcon: {1}", P2PAutoApprove, P2PAddsIcon);
        }
    }
}
