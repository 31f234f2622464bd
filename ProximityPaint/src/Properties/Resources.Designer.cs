namespace ProximityPaint.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ProximityPaint.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.IO.UnmanagedMemoryStream pop {
            get { return ResourceManager.GetStream("pop"); }
        }
        
        internal static global::System.IO.UnmanagedMemoryStream tap {
            get { return ResourceManager.GetStream("tap"); }
        }
        
        internal static global::System.IO.UnmanagedMemoryStream click {
            get { return ResourceManager.GetStream("click"); }
        }
    }
}
