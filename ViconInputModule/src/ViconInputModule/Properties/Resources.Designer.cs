namespace ViconInputModule.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ViconInputModule.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Drawing.Bitmap marker_16x16 {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("marker_16x16"))); }
        }
        
        internal static global::System.Drawing.Bitmap strut_16x16 {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("strut_16x16"))); }
        }
        
        internal static global::System.Drawing.Bitmap pointer_16x16 {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("pointer_16x16"))); }
        }
        
        internal static global::System.Drawing.Bitmap joint_16x16 {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("joint_16x16"))); }
        }
        
        internal static global::System.Drawing.Bitmap marker {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("marker"))); }
        }
        
        internal static global::System.Drawing.Bitmap strut {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("strut"))); }
        }
        
        internal static global::System.Drawing.Bitmap pointer {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("pointer"))); }
        }
        
        internal static global::System.Drawing.Bitmap joint {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("joint"))); }
        }
        
        internal static global::System.Drawing.Bitmap sym_refresh {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("sym_refresh"))); }
        }
        
        internal static global::System.Drawing.Bitmap sym_open {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("sym_open"))); }
        }
        
        internal static global::System.Drawing.Bitmap sym_edit {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("sym_edit"))); }
        }
    }
}
