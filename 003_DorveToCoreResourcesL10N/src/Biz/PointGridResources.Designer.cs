namespace DorveTo.Core.Resources.L10N.Biz {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class PointGridResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal PointGridResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DorveTo.Core.Resources.L10N.Biz.PointGridResources", typeof(PointGridResources).Assembly);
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

        public static string LowPassDescriptor {
            get {
                return ResourceManager.GetString("LowPassDescriptor", resourceCulture);
            }
        }

        public static string LowPassGridProgressViewCaption {
            get {
                return ResourceManager.GetString("LowPassGridProgressViewCaption", resourceCulture);
            }
        }

        public static string PointGridCreationOperationDescription {
            get {
                return ResourceManager.GetString("PointGridCreationOperationDescription", resourceCulture);
            }
        }

        public static string PointGridProgressViewCancelCaption {
            get {
                return ResourceManager.GetString("PointGridProgressViewCancelCaption", resourceCulture);
            }
        }

        public static string QPointGridProgressViewCaption {
            get {
                return ResourceManager.GetString("QPointGridProgressViewCaption", resourceCulture);
            }
        }

        public static string RegularPointGridProgressViewCaption {
            get {
                return ResourceManager.GetString("RegularPointGridProgressViewCaption", resourceCulture);
            }
        }
    }
}
