// Stand-in for WPFLocalizeExtension, which no registry serves: the .resx provider whose culture
// list DorveTo's culture service brings up to date.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using WPFLocalizeExtension.Engine;

namespace WPFLocalizeExtension.Providers
{
    /// <summary>Finds the cultures that a resource assembly has satellite assemblies for.</summary>
    public class ResxLocalizationProvider
    {
        public static ResxLocalizationProvider Instance { get; } = new();

        public ObservableCollection<CultureInfo> AvailableCultures { get; } = new() { CultureInfo.InvariantCulture };

        /// <summary>
        /// Looks for the satellite assemblies of the named assembly (culture folders beside it
        /// holding AssemblyName.resources.dll) and adds each culture that holds the dictionary's
        /// resources to the available cultures.
        /// </summary>
        public void UpdateCultureList(string resourceAssembly, string resourceDictionary)
        {
            var assembly = AppDomain.CurrentDomain.GetAssemblies()
                               .FirstOrDefault(a => a.FullName == resourceAssembly || a.GetName().Name == resourceAssembly)
                           ?? Assembly.Load(resourceAssembly);
            var folder = Path.GetDirectoryName(assembly.Location);
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return;
            var satelliteName = assembly.GetName().Name + ".resources.dll";
            foreach (var directory in Directory.GetDirectories(folder))
            {
                CultureInfo culture;
                try
                {
                    culture = CultureInfo.GetCultureInfo(Path.GetFileName(directory));
                }
                catch (CultureNotFoundException)
                {
                    continue;
                }
                if (!File.Exists(Path.Combine(directory, satelliteName)))
                    continue;
                var satellite = assembly.GetSatelliteAssembly(culture);
                var resourceName = resourceDictionary + "." + culture.Name + ".resources";
                if (!satellite.GetManifestResourceNames().Contains(resourceName))
                    continue;
                if (!AvailableCultures.Contains(culture))
                    AvailableCultures.Add(culture);
                LocalizeDictionary.Instance.AddAvailableCulture(culture);
            }
        }
    }
}
