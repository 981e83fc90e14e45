namespace TeamSIP.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("TeamSIP.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string IDS_BEREIT {
            get {
                return ResourceManager.GetString("IDS_BEREIT", resourceCulture);
            }
        }
        
        internal static string IDS_NICHT_BEREIT {
            get {
                return ResourceManager.GetString("IDS_NICHT_BEREIT", resourceCulture);
            }
        }
        
        internal static string IDS_NUMBERTYPE_BUSINESS {
            get {
                return ResourceManager.GetString("IDS_NUMBERTYPE_BUSINESS", resourceCulture);
            }
        }
        
        internal static string IDS_NUMBERTYPE_BUSINESS2 {
            get {
                return ResourceManager.GetString("IDS_NUMBERTYPE_BUSINESS2", resourceCulture);
            }
        }
        
        internal static string IDS_NUMBERTYPE_MOBILE {
            get {
                return ResourceManager.GetString("IDS_NUMBERTYPE_MOBILE", resourceCulture);
            }
        }
        
        internal static string IDS_NUMBERTYPE_ASSISTENT {
            get {
                return ResourceManager.GetString("IDS_NUMBERTYPE_ASSISTENT", resourceCulture);
            }
        }
        
        internal static string IDS_NUMBERTYPE_CAR {
            get {
                return ResourceManager.GetString("IDS_NUMBERTYPE_CAR", resourceCulture);
            }
        }
        
        internal static string IDS_NUMBERTYPE_COMPANY {
            get {
                return ResourceManager.GetString("IDS_NUMBERTYPE_COMPANY", resourceCulture);
            }
        }
        
        internal static string IDS_NUMBERTYPE_PRIVATE {
            get {
                return ResourceManager.GetString("IDS_NUMBERTYPE_PRIVATE", resourceCulture);
            }
        }
        
        internal static string IDS_NUMBERTYPE_PRIVATE2 {
            get {
                return ResourceManager.GetString("IDS_NUMBERTYPE_PRIVATE2", resourceCulture);
            }
        }
        
        internal static string IDS_NUMBERTYPE_ISDN {
            get {
                return ResourceManager.GetString("IDS_NUMBERTYPE_ISDN", resourceCulture);
            }
        }
        
        internal static string IDS_NUMBERTYPE_OTHER {
            get {
                return ResourceManager.GetString("IDS_NUMBERTYPE_OTHER", resourceCulture);
            }
        }
        
        internal static string IDS_NUMBERTYPE_CALLBACK {
            get {
                return ResourceManager.GetString("IDS_NUMBERTYPE_CALLBACK", resourceCulture);
            }
        }
        
        internal static string IDS_NUMBERTYPE_PRIMARY {
            get {
                return ResourceManager.GetString("IDS_NUMBERTYPE_PRIMARY", resourceCulture);
            }
        }
        
        internal static string TfRibbon {
            get {
                return ResourceManager.GetString("TfRibbon", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon Dial {
            get {
                object obj = ResourceManager.GetObject("Dial", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon Answer {
            get {
                object obj = ResourceManager.GetObject("Answer", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon Hangup {
            get {
                object obj = ResourceManager.GetObject("Hangup", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon Hold {
            get {
                object obj = ResourceManager.GetObject("Hold", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon Options {
            get {
                object obj = ResourceManager.GetObject("Options", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon Info {
            get {
                object obj = ResourceManager.GetObject("Info", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon StateOnline {
            get {
                object obj = ResourceManager.GetObject("StateOnline", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon StateBusy {
            get {
                object obj = ResourceManager.GetObject("StateBusy", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon StateOffline {
            get {
                object obj = ResourceManager.GetObject("StateOffline", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
    }
}
