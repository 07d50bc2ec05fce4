namespace WifiCredentialPrompter.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WifiCredentialPrompter.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        internal static string ConnectComplete {
            get {
                return ResourceManager.GetString("ConnectComplete", resourceCulture);
            }
        }
        
        internal static string ConnectStatus {
            get {
                return ResourceManager.GetString("ConnectStatus", resourceCulture);
            }
        }
        
        internal static string ConnectTo {
            get {
                return ResourceManager.GetString("ConnectTo", resourceCulture);
            }
        }
        
        internal static string EnterpriseSecurityUnsupported {
            get {
                return ResourceManager.GetString("EnterpriseSecurityUnsupported", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap green_check {
            get {
                object obj = ResourceManager.GetObject("green_check", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Join {
            get {
                return ResourceManager.GetString("Join", resourceCulture);
            }
        }
        
        internal static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        internal static string Passcode {
            get {
                return ResourceManager.GetString("Passcode", resourceCulture);
            }
        }
        
        internal static string PasskeyIsIncorrect {
            get {
                return ResourceManager.GetString("PasskeyIsIncorrect", resourceCulture);
            }
        }
        
        internal static string PleaseWaitForConnection {
            get {
                return ResourceManager.GetString("PleaseWaitForConnection", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap red_x {
            get {
                object obj = ResourceManager.GetObject("red_x", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Remember {
            get {
                return ResourceManager.GetString("Remember", resourceCulture);
            }
        }
        
        internal static string ServiceCommError {
            get {
                return ResourceManager.GetString("ServiceCommError", resourceCulture);
            }
        }
        
        internal static string SSID {
            get {
                return ResourceManager.GetString("SSID", resourceCulture);
            }
        }
        
        internal static string UseAvailableNetworks {
            get {
                return ResourceManager.GetString("UseAvailableNetworks", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Warning1_triangle {
            get {
                object obj = ResourceManager.GetObject("Warning1_triangle", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string WEPUnsupported {
            get {
                return ResourceManager.GetString("WEPUnsupported", resourceCulture);
            }
        }
    }
}
