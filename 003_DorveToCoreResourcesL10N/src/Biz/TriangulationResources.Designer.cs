namespace DorveTo.Core.Resources.L10N.Biz {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class TriangulationResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal TriangulationResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DorveTo.Core.Resources.L10N.Biz.TriangulationResources", typeof(TriangulationResources).Assembly);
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

        public static string InvalidTriangulationInputCaption {
            get {
                return ResourceManager.GetString("InvalidTriangulationInputCaption", resourceCulture);
            }
        }

        public static string InvalidTriangulationInputMessage20180129 {
            get {
                return ResourceManager.GetString("InvalidTriangulationInputMessage20180129", resourceCulture);
            }
        }

        public static string TriangulationProgressViewCaption {
            get {
                return ResourceManager.GetString("TriangulationProgressViewCaption", resourceCulture);
            }
        }

        public static string TriangulationWithinBoundaryOperationDescription {
            get {
                return ResourceManager.GetString("TriangulationWithinBoundaryOperationDescription", resourceCulture);
            }
        }
    }
}
