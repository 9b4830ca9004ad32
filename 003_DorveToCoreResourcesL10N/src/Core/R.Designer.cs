namespace DorveTo.Core.Resources {
    /// <summary>
    ///   A strongly-typed resource class for the names under which the contour digitization reports its
    ///   analytics event and that event's properties.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class R {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal R() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DorveTo.Core.Resources.R", typeof(R).Assembly);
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

        /// <summary>
        ///   Looks up the analytics name "MaxError".
        /// </summary>
        public static string AnalyticsProperty_MaxError {
            get {
                return ResourceManager.GetString("AnalyticsProperty_MaxError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up the analytics name "ElementCount".
        /// </summary>
        public static string AnalyticsProperty_ElementCount {
            get {
                return ResourceManager.GetString("AnalyticsProperty_ElementCount", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up the analytics name "TotalArea".
        /// </summary>
        public static string AnalyticsProperty_TotalArea {
            get {
                return ResourceManager.GetString("AnalyticsProperty_TotalArea", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up the analytics name "OperationTime".
        /// </summary>
        public static string AnalyticsProperty_OperationTime {
            get {
                return ResourceManager.GetString("AnalyticsProperty_OperationTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up the analytics name "Automatic3DBathymetryDigitization".
        /// </summary>
        public static string Event_Automatic3DBathymetryDigitization_Name {
            get {
                return ResourceManager.GetString("Event_Automatic3DBathymetryDigitization_Name", resourceCulture);
            }
        }
    }
}
