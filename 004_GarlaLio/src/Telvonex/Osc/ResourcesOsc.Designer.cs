namespace Telvonex.Osc
{
    using System;
    using System.Linq;

    /// <summary>
    ///     A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("T4", "1.0.0.0")]

    public class ResourcesOsc
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        ///     Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    var thisAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                    var resourceName = thisAssembly.GetManifestResourceNames()
                                    .Where(r => r.Contains("Osc.ResourcesOsc"))
                                    .First()
                                    .Replace(".resources", string.Empty);
                    
                    resourceMan = new global::System.Resources.ResourceManager(resourceName, thisAssembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///     Overrides the current thread's CurrentUICulture property for all
        ///     resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///     Looks up a localized string.
        /// </summary>
        public static string StateLoading
        {
            get
            {
                return ResourceManager.GetString("StateLoading", resourceCulture);
            }
        }

        /// <summary>
        ///     Looks up a localized string.
        /// </summary>
        public static string NoFeatures
        {
            get
            {
                return ResourceManager.GetString("NoFeatures", resourceCulture);
            }
        }

        /// <summary>
        ///     Looks up a localized string.
        /// </summary>
        public static string StateUnknownTooltip
        {
            get
            {
                return ResourceManager.GetString("StateUnknownTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///     Looks up a localized string.
        /// </summary>
        public static string Empty
        {
            get
            {
                return ResourceManager.GetString("Empty", resourceCulture);
            }
        }

        /// <summary>
        ///     Looks up a localized string.
        /// </summary>
        public static string StateUnknown
        {
            get
            {
                return ResourceManager.GetString("StateUnknown", resourceCulture);
            }
        }
    }
}
