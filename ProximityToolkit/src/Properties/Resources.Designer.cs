namespace ProximityToolkit.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ProximityToolkit.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Drawing.Bitmap presence {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("presence"))); }
        }
        
        internal static global::System.Drawing.Bitmap display {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("display"))); }
        }
        
        internal static global::System.Drawing.Bitmap _static {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("static"))); }
        }
        
        internal static global::System.Drawing.Bitmap capture {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("capture"))); }
        }
    }
}
