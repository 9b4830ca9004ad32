namespace DorveTo.Core.Resources.L10N.Biz {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class VolumeOperationsResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal VolumeOperationsResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DorveTo.Core.Resources.L10N.Biz.VolumeOperationsResources", typeof(VolumeOperationsResources).Assembly);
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

        public static string CenterOfCutDescriptor {
            get {
                return ResourceManager.GetString("CenterOfCutDescriptor", resourceCulture);
            }
        }

        public static string CenterOfFillDescriptor {
            get {
                return ResourceManager.GetString("CenterOfFillDescriptor", resourceCulture);
            }
        }

        public static string TerrainModificationOperationDescription {
            get {
                return ResourceManager.GetString("TerrainModificationOperationDescription", resourceCulture);
            }
        }

        public static string UnknownVolumeReferenceName {
            get {
                return ResourceManager.GetString("UnknownVolumeReferenceName", resourceCulture);
            }
        }

        public static string VolumeCalculationProgressViewCancelCaption {
            get {
                return ResourceManager.GetString("VolumeCalculationProgressViewCancelCaption", resourceCulture);
            }
        }

        public static string VolumeCalculationProgressViewCaption {
            get {
                return ResourceManager.GetString("VolumeCalculationProgressViewCaption", resourceCulture);
            }
        }
    }
}
