/*
 * Locates program resources. It builds WPF pack URIs for images and opens embedded resources by
 * joining a root namespace, the segment ".Resources" and a relative name, then returns them as
 * streams or UTF-8 text. The three embedded readers share ReadResourceAsStreamCore, which throws
 * when the name is not found. ReadResourceAsStream instead goes through a ResourceManager and
 * returns null on a miss.
 */
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;

namespace DorveTo.Core.Common.Facade
{
    internal static class ResourceFacade
    {
        private static readonly string ResourceAssemblyRootNamespace = "DorveTo.Core.Resources";
        public static string ImageRootUri { get; } = "pack://application:,,,/DorveTo;component/Images/";


        public static string GetImageSourceUri(string imageFileShortName)
        {
            return ImageRootUri + imageFileShortName;
        }


        public static string ReadEmbeddedResourceAsString(string resourceNameRelativeToRoot)
        {
            // The program carries the embedded resources itself, under the root namespace's names.
            var assembly = typeof(ResourceFacade).Assembly;
            using (var stream = ReadResourceAsStreamCore(resourceNameRelativeToRoot, ResourceAssemblyRootNamespace, assembly))
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }


        /// <summary>
        /// Reads from the assembly of the method that called this one. The resource must therefore
        /// be embedded in that calling assembly under the namespace passed in.
        /// </summary>
        public static string ReadLocalEmbeddedResourceAsString(string resourceNameRelativeToRoot, string resourceAssemblyRootNamespace)
        {
            var assembly = Assembly.GetCallingAssembly();
            using (var stream = ReadResourceAsStreamCore(resourceNameRelativeToRoot, resourceAssemblyRootNamespace, assembly))
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }


        /// <summary>
        /// The returned stream is open, and the caller owns it and must dispose it.
        /// </summary>
        public static Stream ReadEmbeddedResourceAsStream(string resourceNameRelativeToRoot)
        {
            var assembly = typeof(ResourceFacade).Assembly;
            return ReadResourceAsStreamCore(resourceNameRelativeToRoot, ResourceAssemblyRootNamespace, assembly);
        }


        public static Stream ReadResourceAsStream(string resourceName)
        {
            // Loads an assembly whose name equals the root namespace string and reads its
            // ".Resources" table for the current UI culture. It falls back to parent cultures and
            // matches the name case-insensitively. A missing entry, or one that is not a Stream,
            // yields null.
            var assembly = Assembly.Load(ResourceAssemblyRootNamespace);

            var resourceManager = new ResourceManager(ResourceAssemblyRootNamespace + ".Resources", assembly);

            var stream = resourceManager.GetResourceSet(CultureInfo.CurrentUICulture, true, true).GetObject(resourceName, true) as Stream;
            if (stream != null)
            {
                return stream;
            }

            return null;
        }


        private static Stream ReadResourceAsStreamCore(string resourceNameRelativeToRoot, string resourceAssemblyRootNamespace, Assembly resourceAssembly)
        {
            // For example, "a.txt" becomes "DorveTo.Core.Resources.Resources.a.txt".
            var resourceNameFull = resourceAssemblyRootNamespace + ".Resources" + "." + resourceNameRelativeToRoot;
            var stream = resourceAssembly.GetManifestResourceStream(resourceNameFull);
            if (stream == null)
            {
                var resourceAssemblyName = resourceAssembly.GetName().Name;
                throw new MissingManifestResourceException("Unable to read embedded resource '" + resourceNameFull + "' as '" + resourceAssemblyName + "'");
            }
            return stream;
        }
    }
}
