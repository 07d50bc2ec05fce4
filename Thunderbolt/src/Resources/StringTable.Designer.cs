namespace Thunderbolt.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class StringTable {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringTable() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Thunderbolt.Resources.StringTable", typeof(StringTable).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string ACL_ATTACHED {
            get {
                return ResourceManager.GetString("ACL_ATTACHED", resourceCulture);
            }
        }
        
        public static string ACL_COMPUTERS {
            get {
                return ResourceManager.GetString("ACL_COMPUTERS", resourceCulture);
            }
        }
        
        public static string ACL_DEVICES {
            get {
                return ResourceManager.GetString("ACL_DEVICES", resourceCulture);
            }
        }
        
        public static string ACL_FILTER_ONLY_CONNECTED_DEVICES {
            get {
                return ResourceManager.GetString("ACL_FILTER_ONLY_CONNECTED_DEVICES", resourceCulture);
            }
        }
        
        public static string ACL_HEADER {
            get {
                return ResourceManager.GetString("ACL_HEADER", resourceCulture);
            }
        }
        
        public static string ACL_NAME {
            get {
                return ResourceManager.GetString("ACL_NAME", resourceCulture);
            }
        }
        
        public static string ACL_REMOVE_ALL_DEVICES {
            get {
                return ResourceManager.GetString("ACL_REMOVE_ALL_DEVICES", resourceCulture);
            }
        }
        
        public static string ACL_REMOVE_SELECTED_DEVICES {
            get {
                return ResourceManager.GetString("ACL_REMOVE_SELECTED_DEVICES", resourceCulture);
            }
        }
        
        public static string ACL_SHOW {
            get {
                return ResourceManager.GetString("ACL_SHOW", resourceCulture);
            }
        }
        
        public static string ACL_VENDOR {
            get {
                return ResourceManager.GetString("ACL_VENDOR", resourceCulture);
            }
        }
        
        public static string APP_NOT_IN_USE {
            get {
                return ResourceManager.GetString("APP_NOT_IN_USE", resourceCulture);
            }
        }
        
        public static string ATTACHED_DEVICES_CHAINS {
            get {
                return ResourceManager.GetString("ATTACHED_DEVICES_CHAINS", resourceCulture);
            }
        }
        
        public static string ATTACHED_DEVICES_CHAINS_APPROVAL {
            get {
                return ResourceManager.GetString("ATTACHED_DEVICES_CHAINS_APPROVAL", resourceCulture);
            }
        }
        
        public static string ATTACHED_DEVICES_CHAINS_APPROVAL1 {
            get {
                return ResourceManager.GetString("ATTACHED_DEVICES_CHAINS_APPROVAL1", resourceCulture);
            }
        }
        
        public static string ATTACHED_DEVICES_CHAINS_APPROVAL2 {
            get {
                return ResourceManager.GetString("ATTACHED_DEVICES_CHAINS_APPROVAL2", resourceCulture);
            }
        }
        
        public static string ATTACHED_DEVICES_HEADER {
            get {
                return ResourceManager.GetString("ATTACHED_DEVICES_HEADER", resourceCulture);
            }
        }
        
        public static string ATTACHED_DEVICES_NOTE {
            get {
                return ResourceManager.GetString("ATTACHED_DEVICES_NOTE", resourceCulture);
            }
        }
        
        public static string ATTACHED_DEVICES_NOTE_TEXT {
            get {
                return ResourceManager.GetString("ATTACHED_DEVICES_NOTE_TEXT", resourceCulture);
            }
        }
        
        public static string ATTACHED_DEVICES_SELECT {
            get {
                return ResourceManager.GetString("ATTACHED_DEVICES_SELECT", resourceCulture);
            }
        }
        
        public static string BOOT_APPROVED_NOT_IN_ACL {
            get {
                return ResourceManager.GetString("BOOT_APPROVED_NOT_IN_ACL", resourceCulture);
            }
        }
        
        public static string CONTROLLER_AND_PORT_SUBTITLE {
            get {
                return ResourceManager.GetString("CONTROLLER_AND_PORT_SUBTITLE", resourceCulture);
            }
        }
        
        public static string CONTROLLER_NAME {
            get {
                return ResourceManager.GetString("CONTROLLER_NAME", resourceCulture);
            }
        }
        
        public static string DECISION_ALWAYS_CONNECT {
            get {
                return ResourceManager.GetString("DECISION_ALWAYS_CONNECT", resourceCulture);
            }
        }
        
        public static string DECISION_CONNECT_ONCE {
            get {
                return ResourceManager.GetString("DECISION_CONNECT_ONCE", resourceCulture);
            }
        }
        
        public static string DECISION_DO_NOT_CONNECT {
            get {
                return ResourceManager.GetString("DECISION_DO_NOT_CONNECT", resourceCulture);
            }
        }
        
        public static string DEFAULT_DEVICE_NAME {
            get {
                return ResourceManager.GetString("DEFAULT_DEVICE_NAME", resourceCulture);
            }
        }
        
        public static string DEFAULT_DEVICE_VENDOR {
            get {
                return ResourceManager.GetString("DEFAULT_DEVICE_VENDOR", resourceCulture);
            }
        }
        
        public static string DEVICE_INFORMATION {
            get {
                return ResourceManager.GetString("DEVICE_INFORMATION", resourceCulture);
            }
        }
        
        public static string DEVICE_OF_MULTI_ERROR {
            get {
                return ResourceManager.GetString("DEVICE_OF_MULTI_ERROR", resourceCulture);
            }
        }
        
        public static string DEVICE_WARNING_TOAST {
            get {
                return ResourceManager.GetString("DEVICE_WARNING_TOAST", resourceCulture);
            }
        }
        
        public static string DO_NOT_SHOW_AGAIN_TEXT {
            get {
                return ResourceManager.GetString("DO_NOT_SHOW_AGAIN_TEXT", resourceCulture);
            }
        }
        
        public static string ELLIPSIS {
            get {
                return ResourceManager.GetString("ELLIPSIS", resourceCulture);
            }
        }
        
        public static string ERROR_ADMIN_PRIVILEGE_REQUIRED {
            get {
                return ResourceManager.GetString("ERROR_ADMIN_PRIVILEGE_REQUIRED", resourceCulture);
            }
        }
        
        public static string ERROR_APP_RUNNING_OTHER_USER {
            get {
                return ResourceManager.GetString("ERROR_APP_RUNNING_OTHER_USER", resourceCulture);
            }
        }
        
        public static string ERROR_CANNOT_RUN_APP_TITLE {
            get {
                return ResourceManager.GetString("ERROR_CANNOT_RUN_APP_TITLE", resourceCulture);
            }
        }
        
        public static string ERROR_CANT_START_SERVICE {
            get {
                return ResourceManager.GetString("ERROR_CANT_START_SERVICE", resourceCulture);
            }
        }
        
        public static string ERROR_CHAIN_DEVICE_ERROR {
            get {
                return ResourceManager.GetString("ERROR_CHAIN_DEVICE_ERROR", resourceCulture);
            }
        }
        
        public static string ERROR_CHAIN_DEVICE_ERROR_NO_CERT {
            get {
                return ResourceManager.GetString("ERROR_CHAIN_DEVICE_ERROR_NO_CERT", resourceCulture);
            }
        }
        
        public static string ERROR_CHAIN_DEVICE_ERROR_NO_CERT_SOLUTION {
            get {
                return ResourceManager.GetString("ERROR_CHAIN_DEVICE_ERROR_NO_CERT_SOLUTION", resourceCulture);
            }
        }
        
        public static string ERROR_CHAIN_DEVICE_ERROR_OR_REJECTED {
            get {
                return ResourceManager.GetString("ERROR_CHAIN_DEVICE_ERROR_OR_REJECTED", resourceCulture);
            }
        }
        
        public static string ERROR_CHAIN_DEVICE_ERROR_SECURITY_LEVEL {
            get {
                return ResourceManager.GetString("ERROR_CHAIN_DEVICE_ERROR_SECURITY_LEVEL", resourceCulture);
            }
        }
        
        public static string ERROR_CHAIN_DEVICE_REJECTED {
            get {
                return ResourceManager.GetString("ERROR_CHAIN_DEVICE_REJECTED", resourceCulture);
            }
        }
        
        public static string ERROR_CHAIN_DEVICE_SW_REJECTED {
            get {
                return ResourceManager.GetString("ERROR_CHAIN_DEVICE_SW_REJECTED", resourceCulture);
            }
        }
        
        public static string ERROR_CRITICAL_OPERATION_FAILURE_TITLE {
            get {
                return ResourceManager.GetString("ERROR_CRITICAL_OPERATION_FAILURE_TITLE", resourceCulture);
            }
        }
        
        public static string ERROR_DOCK_DEVICE_ICON_STRING {
            get {
                return ResourceManager.GetString("ERROR_DOCK_DEVICE_ICON_STRING", resourceCulture);
            }
        }
        
        public static string ERROR_DOCK_DEVICE_NOT_AT_FIRST_POS_ICON_STRING {
            get {
                return ResourceManager.GetString("ERROR_DOCK_DEVICE_NOT_AT_FIRST_POS_ICON_STRING", resourceCulture);
            }
        }
        
        public static string ERROR_DRIVER_NOT_LOADED {
            get {
                return ResourceManager.GetString("ERROR_DRIVER_NOT_LOADED", resourceCulture);
            }
        }
        
        public static string ERROR_FIRMWARE_DOESNT_ALLOW_NON_CERT_DEVICES {
            get {
                return ResourceManager.GetString("ERROR_FIRMWARE_DOESNT_ALLOW_NON_CERT_DEVICES", resourceCulture);
            }
        }
        
        public static string ERROR_GENERIC_OPERATION_FAILURE_TITLE {
            get {
                return ResourceManager.GetString("ERROR_GENERIC_OPERATION_FAILURE_TITLE", resourceCulture);
            }
        }
        
        public static string ERROR_GPU_DEVICE_ICON_STRING {
            get {
                return ResourceManager.GetString("ERROR_GPU_DEVICE_ICON_STRING", resourceCulture);
            }
        }
        
        public static string ERROR_GPU_DEVICE_NOT_AT_FIRST_POS_ICON_STRING {
            get {
                return ResourceManager.GetString("ERROR_GPU_DEVICE_NOT_AT_FIRST_POS_ICON_STRING", resourceCulture);
            }
        }
        
        public static string ERROR_MSG_TITLE {
            get {
                return ResourceManager.GetString("ERROR_MSG_TITLE", resourceCulture);
            }
        }
        
        public static string ERROR_MULTI_DEVICE {
            get {
                return ResourceManager.GetString("ERROR_MULTI_DEVICE", resourceCulture);
            }
        }
        
        public static string ERROR_NO_APP_IN_BOOT_CAMP {
            get {
                return ResourceManager.GetString("ERROR_NO_APP_IN_BOOT_CAMP", resourceCulture);
            }
        }
        
        public static string ERROR_NO_SERVICE {
            get {
                return ResourceManager.GetString("ERROR_NO_SERVICE", resourceCulture);
            }
        }
        
        public static string ERROR_NON_CERTIFIED_DEVICE_ICON_STRING {
            get {
                return ResourceManager.GetString("ERROR_NON_CERTIFIED_DEVICE_ICON_STRING", resourceCulture);
            }
        }
        
        public static string ERROR_NON_PCI_DEVICE_ICON_STRING {
            get {
                return ResourceManager.GetString("ERROR_NON_PCI_DEVICE_ICON_STRING", resourceCulture);
            }
        }
        
        public static string ERROR_NOT_SUPPORTED_NETWORK_PROTOCOL {
            get {
                return ResourceManager.GetString("ERROR_NOT_SUPPORTED_NETWORK_PROTOCOL", resourceCulture);
            }
        }
        
        public static string ERROR_ONE_DEVICE {
            get {
                return ResourceManager.GetString("ERROR_ONE_DEVICE", resourceCulture);
            }
        }
        
        public static string ERROR_P2P_MEMORY {
            get {
                return ResourceManager.GetString("ERROR_P2P_MEMORY", resourceCulture);
            }
        }
        
        public static string ERROR_SL4_REJECTED {
            get {
                return ResourceManager.GetString("ERROR_SL4_REJECTED", resourceCulture);
            }
        }
        
        public static string ERROR_UAC_DISABLED {
            get {
                return ResourceManager.GetString("ERROR_UAC_DISABLED", resourceCulture);
            }
        }
        
        public static string ERROR_WMI {
            get {
                return ResourceManager.GetString("ERROR_WMI", resourceCulture);
            }
        }
        
        public static string EXTERNAL_GPU_SUPPORTED {
            get {
                return ResourceManager.GetString("EXTERNAL_GPU_SUPPORTED", resourceCulture);
            }
        }
        
        public static string GUEST_NEEDS_ADMIN {
            get {
                return ResourceManager.GetString("GUEST_NEEDS_ADMIN", resourceCulture);
            }
        }
        
        public static string INFO_NEW_DEVICES_ATTACHED_ADMIN {
            get {
                return ResourceManager.GetString("INFO_NEW_DEVICES_ATTACHED_ADMIN", resourceCulture);
            }
        }
        
        public static string INFO_NEW_DEVICES_ATTACHED_BALLOON_TEXT {
            get {
                return ResourceManager.GetString("INFO_NEW_DEVICES_ATTACHED_BALLOON_TEXT", resourceCulture);
            }
        }
        
        public static string INFO_NEW_DEVICES_ATTACHED_BALLOON_TITLE {
            get {
                return ResourceManager.GetString("INFO_NEW_DEVICES_ATTACHED_BALLOON_TITLE", resourceCulture);
            }
        }
        
        public static string INFO_NEW_DEVICES_ATTACHED_TITLE {
            get {
                return ResourceManager.GetString("INFO_NEW_DEVICES_ATTACHED_TITLE", resourceCulture);
            }
        }
        
        public static string INFO_SAFE_MODE {
            get {
                return ResourceManager.GetString("INFO_SAFE_MODE", resourceCulture);
            }
        }
        
        public static string LOADING {
            get {
                return ResourceManager.GetString("LOADING", resourceCulture);
            }
        }
        
        public static string MENU_ABOUT {
            get {
                return ResourceManager.GetString("MENU_ABOUT", resourceCulture);
            }
        }
        
        public static string MENU_APPROVE_ATTACHED_DEVICES {
            get {
                return ResourceManager.GetString("MENU_APPROVE_ATTACHED_DEVICES", resourceCulture);
            }
        }
        
        public static string MENU_CONTROLLER_PORT {
            get {
                return ResourceManager.GetString("MENU_CONTROLLER_PORT", resourceCulture);
            }
        }
        
        public static string MENU_EXIT {
            get {
                return ResourceManager.GetString("MENU_EXIT", resourceCulture);
            }
        }
        
        public static string MENU_MANAGE_APPROVED_DEVICES {
            get {
                return ResourceManager.GetString("MENU_MANAGE_APPROVED_DEVICES", resourceCulture);
            }
        }
        
        public static string MENU_NETWORKING {
            get {
                return ResourceManager.GetString("MENU_NETWORKING", resourceCulture);
            }
        }
        
        public static string MENU_PORT {
            get {
                return ResourceManager.GetString("MENU_PORT", resourceCulture);
            }
        }
        
        public static string MENU_SETTINGS {
            get {
                return ResourceManager.GetString("MENU_SETTINGS", resourceCulture);
            }
        }
        
        public static string MENU_VIEW_ATTACHED_DEVICES {
            get {
                return ResourceManager.GetString("MENU_VIEW_ATTACHED_DEVICES", resourceCulture);
            }
        }
        
        public static string NETWORK_AUTO_APPROVED {
            get {
                return ResourceManager.GetString("NETWORK_AUTO_APPROVED", resourceCulture);
            }
        }
        
        public static string NETWORK_REQUIRES_APPROVAL {
            get {
                return ResourceManager.GetString("NETWORK_REQUIRES_APPROVAL", resourceCulture);
            }
        }
        
        public static string NETWORK_TEXT {
            get {
                return ResourceManager.GetString("NETWORK_TEXT", resourceCulture);
            }
        }
        
        public static string NETWORKING_HEADER {
            get {
                return ResourceManager.GetString("NETWORKING_HEADER", resourceCulture);
            }
        }
        
        public static string NETWORKING_NOTIFICATION_TITLE {
            get {
                return ResourceManager.GetString("NETWORKING_NOTIFICATION_TITLE", resourceCulture);
            }
        }
        
        public static string NEW_LINE_PRE {
            get {
                return ResourceManager.GetString("NEW_LINE_PRE", resourceCulture);
            }
        }
        
        public static string NOT_APPLICABLE {
            get {
                return ResourceManager.GetString("NOT_APPLICABLE", resourceCulture);
            }
        }
        
        public static string NOTIFICATION_GROUP_HEADER {
            get {
                return ResourceManager.GetString("NOTIFICATION_GROUP_HEADER", resourceCulture);
            }
        }
        
        public static string P2P_GROUP_HEADER {
            get {
                return ResourceManager.GetString("P2P_GROUP_HEADER", resourceCulture);
            }
        }
        
        public static string P2P_ICON_CHECKBOX {
            get {
                return ResourceManager.GetString("P2P_ICON_CHECKBOX", resourceCulture);
            }
        }
        
        public static string P2P_NO_APPROVAL_CHECKBOX {
            get {
                return ResourceManager.GetString("P2P_NO_APPROVAL_CHECKBOX", resourceCulture);
            }
        }
        
        public static string POPUP_HEADER {
            get {
                return ResourceManager.GetString("POPUP_HEADER", resourceCulture);
            }
        }
        
        public static string POWER_MODE_BUS_HIGH {
            get {
                return ResourceManager.GetString("POWER_MODE_BUS_HIGH", resourceCulture);
            }
        }
        
        public static string POWER_MODE_BUS_NORMAL {
            get {
                return ResourceManager.GetString("POWER_MODE_BUS_NORMAL", resourceCulture);
            }
        }
        
        public static string POWER_MODE_SELF {
            get {
                return ResourceManager.GetString("POWER_MODE_SELF", resourceCulture);
            }
        }
        
        public static string POWER_MODE_UNKNOWN {
            get {
                return ResourceManager.GetString("POWER_MODE_UNKNOWN", resourceCulture);
            }
        }
        
        public static string PRE_BOOT_DEVICES_EXCEEDS_CAPACITY {
            get {
                return ResourceManager.GetString("PRE_BOOT_DEVICES_EXCEEDS_CAPACITY", resourceCulture);
            }
        }
        
        public static string PRE_BOOT_ENABLED {
            get {
                return ResourceManager.GetString("PRE_BOOT_ENABLED", resourceCulture);
            }
        }
        
        public static string RESET_ALL_WARNINGS_BUTTON {
            get {
                return ResourceManager.GetString("RESET_ALL_WARNINGS_BUTTON", resourceCulture);
            }
        }
        
        public static string RESET_ALL_WARNINGS_TEXT {
            get {
                return ResourceManager.GetString("RESET_ALL_WARNINGS_TEXT", resourceCulture);
            }
        }
        
        public static string SETTINGS_APPLICATION_VERSION {
            get {
                return ResourceManager.GetString("SETTINGS_APPLICATION_VERSION", resourceCulture);
            }
        }
        
        public static string SETTINGS_CONTROLLER {
            get {
                return ResourceManager.GetString("SETTINGS_CONTROLLER", resourceCulture);
            }
        }
        
        public static string SETTINGS_CONTROLLER_DRIVER_VERSION {
            get {
                return ResourceManager.GetString("SETTINGS_CONTROLLER_DRIVER_VERSION", resourceCulture);
            }
        }
        
        public static string SETTINGS_CONTROLLERS {
            get {
                return ResourceManager.GetString("SETTINGS_CONTROLLERS", resourceCulture);
            }
        }
        
        public static string SETTINGS_FIRMWARE_VERSION {
            get {
                return ResourceManager.GetString("SETTINGS_FIRMWARE_VERSION", resourceCulture);
            }
        }
        
        public static string SETTINGS_GENERATION {
            get {
                return ResourceManager.GetString("SETTINGS_GENERATION", resourceCulture);
            }
        }
        
        public static string SETTINGS_GROUP_HEADER {
            get {
                return ResourceManager.GetString("SETTINGS_GROUP_HEADER", resourceCulture);
            }
        }
        
        public static string SETTINGS_INFO_CONTROLLER {
            get {
                return ResourceManager.GetString("SETTINGS_INFO_CONTROLLER", resourceCulture);
            }
        }
        
        public static string SETTINGS_INFO_SW {
            get {
                return ResourceManager.GetString("SETTINGS_INFO_SW", resourceCulture);
            }
        }
        
        public static string SETTINGS_INFORMATION_TITLE {
            get {
                return ResourceManager.GetString("SETTINGS_INFORMATION_TITLE", resourceCulture);
            }
        }
        
        public static string SETTINGS_MORE_INFO {
            get {
                return ResourceManager.GetString("SETTINGS_MORE_INFO", resourceCulture);
            }
        }
        
        public static string SETTINGS_MORE_INFO_GPU {
            get {
                return ResourceManager.GetString("SETTINGS_MORE_INFO_GPU", resourceCulture);
            }
        }
        
        public static string SETTINGS_NETWORKING_DRIVER_VERSION {
            get {
                return ResourceManager.GetString("SETTINGS_NETWORKING_DRIVER_VERSION", resourceCulture);
            }
        }
        
        public static string SETTINGS_NOT_CERTIFIED {
            get {
                return ResourceManager.GetString("SETTINGS_NOT_CERTIFIED", resourceCulture);
            }
        }
        
        public static string SETTINGS_NVM_VERSION {
            get {
                return ResourceManager.GetString("SETTINGS_NVM_VERSION", resourceCulture);
            }
        }
        
        public static string SETTINGS_ONLY_THUDERBOLT {
            get {
                return ResourceManager.GetString("SETTINGS_ONLY_THUDERBOLT", resourceCulture);
            }
        }
        
        public static string SETTINGS_OVERRIDE {
            get {
                return ResourceManager.GetString("SETTINGS_OVERRIDE", resourceCulture);
            }
        }
        
        public static string SETTINGS_PORTS {
            get {
                return ResourceManager.GetString("SETTINGS_PORTS", resourceCulture);
            }
        }
        
        public static string SETTINGS_SECURITY_LEVEL {
            get {
                return ResourceManager.GetString("SETTINGS_SECURITY_LEVEL", resourceCulture);
            }
        }
        
        public static string SETTINGS_SERVICE_VERSION {
            get {
                return ResourceManager.GetString("SETTINGS_SERVICE_VERSION", resourceCulture);
            }
        }
        
        public static string SETTINGS_SW_PACKAGE_VERSION {
            get {
                return ResourceManager.GetString("SETTINGS_SW_PACKAGE_VERSION", resourceCulture);
            }
        }
        
        public static string SETTINGS_TITLE {
            get {
                return ResourceManager.GetString("SETTINGS_TITLE", resourceCulture);
            }
        }
        
        public static string SL0 {
            get {
                return ResourceManager.GetString("SL0", resourceCulture);
            }
        }
        
        public static string SL1 {
            get {
                return ResourceManager.GetString("SL1", resourceCulture);
            }
        }
        
        public static string SL2 {
            get {
                return ResourceManager.GetString("SL2", resourceCulture);
            }
        }
        
        public static string SL3 {
            get {
                return ResourceManager.GetString("SL3", resourceCulture);
            }
        }
        
        public static string SL3v2 {
            get {
                return ResourceManager.GetString("SL3v2", resourceCulture);
            }
        }
        
        public static string SL4 {
            get {
                return ResourceManager.GetString("SL4", resourceCulture);
            }
        }
        
        public static string STARTING_WITHOUT_DEVICES {
            get {
                return ResourceManager.GetString("STARTING_WITHOUT_DEVICES", resourceCulture);
            }
        }
        
        public static string STATUS_AUTHORIZED_NOT_CONNECTED {
            get {
                return ResourceManager.GetString("STATUS_AUTHORIZED_NOT_CONNECTED", resourceCulture);
            }
        }
        
        public static string STATUS_CONNECTED {
            get {
                return ResourceManager.GetString("STATUS_CONNECTED", resourceCulture);
            }
        }
        
        public static string STATUS_REJECTED {
            get {
                return ResourceManager.GetString("STATUS_REJECTED", resourceCulture);
            }
        }
        
        public static string STRING_CANCEL {
            get {
                return ResourceManager.GetString("STRING_CANCEL", resourceCulture);
            }
        }
        
        public static string STRING_COMMA_STRING {
            get {
                return ResourceManager.GetString("STRING_COMMA_STRING", resourceCulture);
            }
        }
        
        public static string STRING_NO {
            get {
                return ResourceManager.GetString("STRING_NO", resourceCulture);
            }
        }
        
        public static string STRING_OK {
            get {
                return ResourceManager.GetString("STRING_OK", resourceCulture);
            }
        }
        
        public static string STRING_YES {
            get {
                return ResourceManager.GetString("STRING_YES", resourceCulture);
            }
        }
        
        public static string TRAY_ICON_TEXT {
            get {
                return ResourceManager.GetString("TRAY_ICON_TEXT", resourceCulture);
            }
        }
        
        public static string TREE_DEVICE_INFO_MODEL {
            get {
                return ResourceManager.GetString("TREE_DEVICE_INFO_MODEL", resourceCulture);
            }
        }
        
        public static string TREE_DEVICE_INFO_NAME {
            get {
                return ResourceManager.GetString("TREE_DEVICE_INFO_NAME", resourceCulture);
            }
        }
        
        public static string TREE_DEVICE_INFO_POWER_MODE {
            get {
                return ResourceManager.GetString("TREE_DEVICE_INFO_POWER_MODE", resourceCulture);
            }
        }
        
        public static string TREE_DEVICE_INFO_STATUS {
            get {
                return ResourceManager.GetString("TREE_DEVICE_INFO_STATUS", resourceCulture);
            }
        }
        
        public static string TREE_DEVICE_INFO_VENDOR {
            get {
                return ResourceManager.GetString("TREE_DEVICE_INFO_VENDOR", resourceCulture);
            }
        }
        
        public static string TREE_TBT_PORT_NAME {
            get {
                return ResourceManager.GetString("TREE_TBT_PORT_NAME", resourceCulture);
            }
        }
        
        public static string UNKNOWN {
            get {
                return ResourceManager.GetString("UNKNOWN", resourceCulture);
            }
        }
        
        public static string WARNING_CONTROLLER_IS_IN_SAFE_MODE {
            get {
                return ResourceManager.GetString("WARNING_CONTROLLER_IS_IN_SAFE_MODE", resourceCulture);
            }
        }
        
        public static string WARNING_DEVICE_BW {
            get {
                return ResourceManager.GetString("WARNING_DEVICE_BW", resourceCulture);
            }
        }
        
        public static string WARNING_DEVICE_INCOMPLETE {
            get {
                return ResourceManager.GetString("WARNING_DEVICE_INCOMPLETE", resourceCulture);
            }
        }
        
        public static string WARNING_DEVICE_INCOMPLETE_ICON_STRING {
            get {
                return ResourceManager.GetString("WARNING_DEVICE_INCOMPLETE_ICON_STRING", resourceCulture);
            }
        }
        
        public static string WARNING_GPU_DEVICE_NOT_AT_FIRST_POS {
            get {
                return ResourceManager.GetString("WARNING_GPU_DEVICE_NOT_AT_FIRST_POS", resourceCulture);
            }
        }
        
        public static string WARNING_GPU_NOT_AT_FIRST_POS_ICON_STRING {
            get {
                return ResourceManager.GetString("WARNING_GPU_NOT_AT_FIRST_POS_ICON_STRING", resourceCulture);
            }
        }
        
        public static string WARNING_GPU_NOT_SUPPORTED {
            get {
                return ResourceManager.GetString("WARNING_GPU_NOT_SUPPORTED", resourceCulture);
            }
        }
        
        public static string WARNING_NO_ANY_DEVICE_APPROVED {
            get {
                return ResourceManager.GetString("WARNING_NO_ANY_DEVICE_APPROVED", resourceCulture);
            }
        }
        
        public static string WARNING_NON_CERT_DEVICE_CONNECTION {
            get {
                return ResourceManager.GetString("WARNING_NON_CERT_DEVICE_CONNECTION", resourceCulture);
            }
        }
        
        public static string WARNING_NON_CERTIFIED_DEVICE_ICON_STRING {
            get {
                return ResourceManager.GetString("WARNING_NON_CERTIFIED_DEVICE_ICON_STRING", resourceCulture);
            }
        }
        
        public static string WARNING_NOT_ALL_DEVICES_APPROVED {
            get {
                return ResourceManager.GetString("WARNING_NOT_ALL_DEVICES_APPROVED", resourceCulture);
            }
        }
        
        public static string WARNING_NOT_FIRST_DEPTH_DEVICE_CONNECTION {
            get {
                return ResourceManager.GetString("WARNING_NOT_FIRST_DEPTH_DEVICE_CONNECTION", resourceCulture);
            }
        }
        
        public static string WARNING_NOT_FIRST_DEPTH_ICON_STRING {
            get {
                return ResourceManager.GetString("WARNING_NOT_FIRST_DEPTH_ICON_STRING", resourceCulture);
            }
        }
        
        public static string WARNING_NVM_UPDATE {
            get {
                return ResourceManager.GetString("WARNING_NVM_UPDATE", resourceCulture);
            }
        }
        
        public static string WARNING_NVM_UPDATE_LINK {
            get {
                return ResourceManager.GetString("WARNING_NVM_UPDATE_LINK", resourceCulture);
            }
        }
        
        public static string WARNING_ONLY_USB_DEVICE {
            get {
                return ResourceManager.GetString("WARNING_ONLY_USB_DEVICE", resourceCulture);
            }
        }
        
        public static string WARNING_PORT_BW {
            get {
                return ResourceManager.GetString("WARNING_PORT_BW", resourceCulture);
            }
        }
        
        public static string WARNING_REMOVE_ALL_DEVICES_FROM_ACL {
            get {
                return ResourceManager.GetString("WARNING_REMOVE_ALL_DEVICES_FROM_ACL", resourceCulture);
            }
        }
        
        public static string WARNING_REMOVE_DEVICE_FROM_ACL {
            get {
                return ResourceManager.GetString("WARNING_REMOVE_DEVICE_FROM_ACL", resourceCulture);
            }
        }
        
        public static string WARNING_TOAST_PORT_BW {
            get {
                return ResourceManager.GetString("WARNING_TOAST_PORT_BW", resourceCulture);
            }
        }
    }
}
