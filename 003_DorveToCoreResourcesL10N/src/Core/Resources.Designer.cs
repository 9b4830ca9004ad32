namespace DorveTo.Core.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DorveTo.Core.Resources.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string like "Korean" (the label of a user interface language).
        /// </summary>
        public static string UILanguageKorean {
            get {
                return ResourceManager.GetString("UILanguageKorean", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string like "English US" (the label of a user interface language).
        /// </summary>
        public static string UILanguageEnglishUs {
            get {
                return ResourceManager.GetString("UILanguageEnglishUs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string like "Japanese" (the label of a user interface language).
        /// </summary>
        public static string UILanguageJapanese {
            get {
                return ResourceManager.GetString("UILanguageJapanese", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string like "Chinese Simple" (the label of a user interface language).
        /// </summary>
        public static string UILanguageChineseSimple {
            get {
                return ResourceManager.GetString("UILanguageChineseSimple", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string like "French" (the label of a user interface language).
        /// </summary>
        public static string UILanguageFrench {
            get {
                return ResourceManager.GetString("UILanguageFrench", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string like "Germany" (the label of a user interface language).
        /// </summary>
        public static string UILanguageGermany {
            get {
                return ResourceManager.GetString("UILanguageGermany", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string like "Russian" (the label of a user interface language).
        /// </summary>
        public static string UILanguageRussian {
            get {
                return ResourceManager.GetString("UILanguageRussian", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string like "Spanish" (the label of a user interface language).
        /// </summary>
        public static string UILanguageSpanish {
            get {
                return ResourceManager.GetString("UILanguageSpanish", resourceCulture);
            }
        }
    }
}
