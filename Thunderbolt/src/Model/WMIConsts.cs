/*
 * Collects the WMI namespace, class names, property names, method names and event queries used to
 * talk to the Thunderbolt provider. Each nested class mirrors one WMI class. Its Path is the class
 * name, Fields holds property names, and Funcs holds method names along with their parameter
 * names. Most members are static strings rather than constants, while a few are const and can
 * appear in attributes or switch labels.
 */
namespace Thunderbolt.Model {
    public static class WMIConsts {
        /// <summary>
        /// WMIUtils uses this namespace for every searcher and class lookup it builds.
        /// </summary>
        public static string TBTPath = @"root\Intel\Thunderbolt";
        public static string NetworkingDriverName = "Thunderbolt(TM) Networking";
        public static string NetworkingDriverUniqueIdentifier = "TbtMpDrv";

        public static class WmiClasses {
            /// <summary>
            /// Win32_SystemDriver is a standard class of the root\cimv2 namespace, not of TBTPath.
            /// </summary>
            public static string SystemDrivers = "Win32_SystemDriver";
        }

        public static class ControllerDetails {
            public static string Path = "TbtControllerDetails";

            public static class Fields {
                public static string InstanceName = "InstanceName";
                public static string SecurityLevel = "SecurityLevel";
                public static string IsPoweredOn = "IsPoweredOn";
                public static string NumOfPorts = "NumOfPorts";
                /// <summary>
                /// ControllerId points to the same InstanceName property, so a controller's id is
                /// read from its instance name.
                /// </summary>
                public static string ControllerId = "InstanceName";
                public static string IsInSafeMode = "IsInSafeMode";
                public static string NvmVersion = "NVMVersion";
                public const string SupportsExternalGpu = "SupportsExternalGpu";
                public static string Generation = "Generation";
            }
        }

        public static class SwDetails {
            public static string Path = "TbtSWDetails";

            public static class Fields {
                public static string DriverVersion = "DriverVersion";
                public static string ServiceVersion = "ServiceVersion";
            }
        }
        
        public static class Events {
            /// <summary>
            /// The members take the default values SX = 0 and POWER_CYCLE = 1.
            /// </summary>
            public enum InstabilityReasons {
                SX,
                POWER_CYCLE
            }

            /// <summary>
            /// Equal to the six queries in QueryString, one watcher for each event class.
            /// </summary>
            public const int MAX_EVENT_WATCHERS = 6;
            public static string RefreshEvent = "TbtTopologyChange";
            public static string ServiceDownEvent = "TbtServiceDown";
            public static string InstabilityEvent = "TbtInstableTopology";
            public static string NotifyShellEvent = "TbtNotifyShell";
            public static string TbtNotSupportedProtocol = "TbtNotSupportedProtocol";
            public static string TbtPreBootAclOverQuota = "TbtPreBootAclOverQuota";

            /// <summary>
            /// Static initializers run in textual order, so the event names above are already set
            /// when this array is built. Reassigning a name later does not change the array. The
            /// array order matches the order of the name fields.
            /// </summary>
            public static readonly string[] QueryString = new string[] {
                "SELECT * FROM " + RefreshEvent,
                "SELECT * FROM " + ServiceDownEvent,
                "SELECT * FROM " + InstabilityEvent,
                "SELECT * FROM " + NotifyShellEvent,
                "SELECT * FROM " + TbtNotSupportedProtocol,
                "SELECT * FROM " + TbtPreBootAclOverQuota
            };
        }

        public static class NotSupportedNetworkProtocol_wmi {
            public static string Path = "NotSupportedNetworkProtocol";

            public static class Fields {
                public static string ContollderId = "ContollderId";
                public static string PortsBitmap = "PortsBitmap";
            }
        }
        

        public static class NetworkingSettings {
            public static string Path = "TbtNetworkingSettings";

            public static class Fields {
                public static string AutoApprove = "AutoApprove";
                public static string CreateDesktopIcon = "CreateDesktopIcon";
                public static string InstanceName = "InstanceName";
            }
        }

        /// <summary>
        /// The fields mirror Thunderbolt.ACLEntry's properties, plus SecurityLevel, which that
        /// class does not have.
        /// </summary>
        public static class ACLEntry {
            public static string Path = "AclEntry";

            public static class Fields {
                public static string UUID = "UUID";
                public static string Vendor = "Vendor";
                public static string Model = "Model";
                public static string ComputerName = "ComputerName";
                public static string SecurityLevel = "SecurityLevel";
            }
        }

        /// <summary>
        /// Keeps property and method names directly on the class without a Fields level. Path is
        /// const here, unlike the other classes.
        /// </summary>
        public static class Port {
            public const string Path = "TbtPort";
            public static string InstanceName = "InstanceName";
            public static string Index = "Index";
            public static string ControllerId = "ControllerId";
            public static string UserNotified = "UserNotified";
            public static string Warnings = "Warnings";
            /// <summary>
            /// SetUserNotified names a method of the port class, and UserNotifiedBitmap names its
            /// input parameter.
            /// </summary>
            public static string SetUserNotified = "SetUserNotified";
            public static string UserNotifiedBitmap = "UserNotifiedBitmap";
        }

        public static class Device {
            public static string Path = "Device";

            public static class Fields {
                public static string UUID = "UUID";
                public static string ControllerId = "ControllerId";
                public static string PortNum = "PortNum";
                public static string PositionInChain = "PositionInChain";
                public static string Warnings = "Warnings";
                public static string Errors = "Errors";
                public static string DeviceState = "DeviceState";
                public static string DevicePower = "DevicePower";
                public static string IsTunneled = "IsTunneled";
                public static string Vendor = "Vendor";
                public static string Model = "Model";
                public static string ComputerName = "ComputerName";
                public static string DeviceType = "DeviceType";
                public static string UserNotified = "UserNotified";
                public const string IsExternalGpu = "IsExternalGpu";
                public const string BootApproved = "BootApproved";
            }

            /// <summary>
            /// Each nested Fields class names the input parameter of the method with the same name.
            /// UserDecision is both the method name and its parameter name.
            /// </summary>
            public static class Funcs {
                public static string UserDecision = "UserDecision";
                public static string SetUserNotified = "SetUserNotified";

                public static class UserDecisionFields {
                    public static string UserDecision = "UserDecision";
                }

                public static class SetUserNotifiedFields {
                    public static string UserNotifiedBitmap = "UserNotifiedBitmap";
                }
            }
        }
    }
}
