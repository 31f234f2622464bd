namespace ProximityServer.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ProximityServer.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap capture_16x16 {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("capture_16x16"))); }
        }

        internal static global::System.Drawing.Bitmap connected {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("connected"))); }
        }

        internal static global::System.Drawing.Bitmap connecting {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("connecting"))); }
        }

        internal static global::System.Drawing.Bitmap critical {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("critical"))); }
        }

        internal static global::System.Drawing.Bitmap disconnected {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("disconnected"))); }
        }

        internal static global::System.Drawing.Bitmap disconnecting {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("disconnecting"))); }
        }

        internal static global::System.Drawing.Bitmap loop {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("loop"))); }
        }

        internal static global::System.Drawing.Bitmap play {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("play"))); }
        }

        internal static global::System.Drawing.Bitmap presence_16x16 {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("presence_16x16"))); }
        }

        internal static global::System.Drawing.Bitmap record_small {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("record_small"))); }
        }

        internal static global::System.Drawing.Bitmap reposition_16x16 {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("reposition_16x16"))); }
        }

        internal static global::System.Drawing.Bitmap stop {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("stop"))); }
        }

        internal static global::System.Drawing.Bitmap sym_add {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("sym_add"))); }
        }

        internal static global::System.Drawing.Bitmap sym_cancel {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("sym_cancel"))); }
        }

        internal static global::System.Drawing.Bitmap sym_edit {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("sym_edit"))); }
        }

        internal static global::System.Drawing.Bitmap sym_loading {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("sym_loading"))); }
        }

        internal static global::System.Drawing.Bitmap sym_new {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("sym_new"))); }
        }

        internal static global::System.Drawing.Bitmap sym_open {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("sym_open"))); }
        }

        internal static global::System.Drawing.Bitmap sym_refresh {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("sym_refresh"))); }
        }

        internal static global::System.Drawing.Bitmap sym_save {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("sym_save"))); }
        }

        internal static global::System.Drawing.Bitmap sym_saveall {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("sym_saveall"))); }
        }

        internal static global::System.Drawing.Bitmap sym_wrench {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("sym_wrench"))); }
        }

        internal static global::System.Drawing.Bitmap task {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("task"))); }
        }

        internal static global::System.Drawing.Bitmap view_16x16 {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("view_16x16"))); }
        }

        internal static global::System.Drawing.Bitmap warning {
            get { return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("warning"))); }
        }
    }
}
