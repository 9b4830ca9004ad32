namespace DorveTo.Core.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Strings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DorveTo.Core.Resources.Strings", typeof(Strings).Assembly);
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
        ///   Looks up a localized string like "The operation was cancelled by the user."
        /// </summary>
        public static string User_terminated {
            get {
                return ResourceManager.GetString("User_terminated", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string like "Normal" (the report's main paragraph style).
        /// </summary>
        public static string DocumentMainStyleName {
            get {
                return ResourceManager.GetString("DocumentMainStyleName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string like "Heading1" (the report's heading style).
        /// </summary>
        public static string DocumentHeadingStyleName {
            get {
                return ResourceManager.GetString("DocumentHeadingStyleName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string like "Heading2" (the report's chapter style).
        /// </summary>
        public static string DocumentChapterStyleName {
            get {
                return ResourceManager.GetString("DocumentChapterStyleName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string like "Heading3" (the report's small heading style).
        /// </summary>
        public static string DocumentSmallHeadingStyleName {
            get {
                return ResourceManager.GetString("DocumentSmallHeadingStyleName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string like "Header" (the report's result style).
        /// </summary>
        public static string DocumentResultStyleName {
            get {
                return ResourceManager.GetString("DocumentResultStyleName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string like "Footer" (the report's missing-result style).
        /// </summary>
        public static string DocumentResultMissingStyleName {
            get {
                return ResourceManager.GetString("DocumentResultMissingStyleName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string like "CertificationGlossReference" (the report's gloss reference style).
        /// </summary>
        public static string CertificationGlossReferenceStyleName {
            get {
                return ResourceManager.GetString("CertificationGlossReferenceStyleName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string like "CertificationGlossTOC" (the report's gloss contents style).
        /// </summary>
        public static string CertificationGlossTOCStyleName {
            get {
                return ResourceManager.GetString("CertificationGlossTOCStyleName", resourceCulture);
            }
        }
    }
}
