/*
 * The service's policy settings (WMI TbtSettings), read and written through Wmi.
 */
namespace Thunderbolt
{
    public class TbtSettings
    {
        public bool CertifiedOnly { get; set; }
        public bool OverrideFirstDepth { get; set; }
    }
}
