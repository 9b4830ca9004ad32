namespace DorveTo.Core.Resources.L10N.Biz {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class GroupLayerResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal GroupLayerResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DorveTo.Core.Resources.L10N.Biz.GroupLayerResources", typeof(GroupLayerResources).Assembly);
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

        public static string AddTerrainStateCaption {
            get {
                return ResourceManager.GetString("AddTerrainStateCaption", resourceCulture);
            }
        }

        public static string DeleteLayerAndItemsMessage2 {
            get {
                return ResourceManager.GetString("DeleteLayerAndItemsMessage2", resourceCulture);
            }
        }

        public static string DeleteRootMessage {
            get {
                return ResourceManager.GetString("DeleteRootMessage", resourceCulture);
            }
        }

        public static string DeleteTerrainStateCaption {
            get {
                return ResourceManager.GetString("DeleteTerrainStateCaption", resourceCulture);
            }
        }

        public static string DeleteTerrainStateMessage {
            get {
                return ResourceManager.GetString("DeleteTerrainStateMessage", resourceCulture);
            }
        }

        public static string PinnedStateName {
            get {
                return ResourceManager.GetString("PinnedStateName", resourceCulture);
            }
        }

        public static string RenameTerrainStateCaption {
            get {
                return ResourceManager.GetString("RenameTerrainStateCaption", resourceCulture);
            }
        }

        public static string TerrainStateDuplicateNameMessage {
            get {
                return ResourceManager.GetString("TerrainStateDuplicateNameMessage", resourceCulture);
            }
        }
    }
}
