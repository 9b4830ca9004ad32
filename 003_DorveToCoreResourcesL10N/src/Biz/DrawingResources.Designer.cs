namespace DorveTo.Core.Resources.L10N.Biz {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class DrawingResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal DrawingResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DorveTo.Core.Resources.L10N.Biz.DrawingResources", typeof(DrawingResources).Assembly);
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

        public static string CannotConvertToBoundary_Caption {
            get {
                return ResourceManager.GetString("CannotConvertToBoundary_Caption", resourceCulture);
            }
        }

        public static string CannotConvertToBoundary_Message {
            get {
                return ResourceManager.GetString("CannotConvertToBoundary_Message", resourceCulture);
            }
        }

        public static string CouldNotExtractBoundaryCaption {
            get {
                return ResourceManager.GetString("CouldNotExtractBoundaryCaption", resourceCulture);
            }
        }

        public static string CouldNotExtractBoundaryInsufficientVertices {
            get {
                return ResourceManager.GetString("CouldNotExtractBoundaryInsufficientVertices", resourceCulture);
            }
        }

        public static string CouldNotMergePolylinesCaption {
            get {
                return ResourceManager.GetString("CouldNotMergePolylinesCaption", resourceCulture);
            }
        }

        public static string CouldNotMergePolylinesEndPointIssueMessage {
            get {
                return ResourceManager.GetString("CouldNotMergePolylinesEndPointIssueMessage", resourceCulture);
            }
        }

        public static string CouldNotMergePolylinesNoItemsMessage {
            get {
                return ResourceManager.GetString("CouldNotMergePolylinesNoItemsMessage", resourceCulture);
            }
        }

        public static string CrossSectionItemName {
            get {
                return ResourceManager.GetString("CrossSectionItemName", resourceCulture);
            }
        }
    }
}
