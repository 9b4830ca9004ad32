namespace DorveTo.Core.Resources.L10N.Biz {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ProjectTreeResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ProjectTreeResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DorveTo.Core.Resources.L10N.Biz.ProjectTreeResources", typeof(ProjectTreeResources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string NoBoundaryOrSurfaceSelectedCaption {
            get {
                return ResourceManager.GetString("NoBoundaryOrSurfaceSelectedCaption", resourceCulture);
            }
        }

        public static string NoBoundaryOrSurfaceSelectedMessage {
            get {
                return ResourceManager.GetString("NoBoundaryOrSurfaceSelectedMessage", resourceCulture);
            }
        }

        public static string NoBoundarySelectedCaption {
            get {
                return ResourceManager.GetString("NoBoundarySelectedCaption", resourceCulture);
            }
        }

        public static string NoBoundarySelectedMessage {
            get {
                return ResourceManager.GetString("NoBoundarySelectedMessage", resourceCulture);
            }
        }

        public static string NoSurfaceSelectedCaption {
            get {
                return ResourceManager.GetString("NoSurfaceSelectedCaption", resourceCulture);
            }
        }

        public static string NoSurfaceSelectedMessage {
            get {
                return ResourceManager.GetString("NoSurfaceSelectedMessage", resourceCulture);
            }
        }
    }
}
