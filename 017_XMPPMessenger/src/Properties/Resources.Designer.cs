namespace XMPPMessenger.Properties {
    
    
    /// <summary>
    /// Strongly typed access to the strings in Resources.resx (tool tips of the links in a
    /// message).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("XMPPMessenger.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ComposeEmail {
            get {
                return ResourceManager.GetString("ComposeEmail", resourceCulture);
            }
        }
        
        internal static string DialNumber {
            get {
                return ResourceManager.GetString("DialNumber", resourceCulture);
            }
        }
        
        internal static string OpenUri {
            get {
                return ResourceManager.GetString("OpenUri", resourceCulture);
            }
        }
    }
}
