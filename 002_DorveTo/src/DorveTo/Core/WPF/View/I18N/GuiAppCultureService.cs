using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Resources.L10N.GUI;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Providers;

namespace DorveTo.Core.WPF.View.I18N
{
    public class GuiAppCultureService : ICultureProvider
    {
        public GuiAppCultureService()
        {
            var operatingSystemUICulture = Thread.CurrentThread.CurrentUICulture;
            // Cloned before SetAppCulture changes the thread defaults, so the OS cultures stay as
            // they were at startup.
            OperatingSystemUICulture = (CultureInfo)operatingSystemUICulture.Clone();

            var operatingSystemCulture = Thread.CurrentThread.CurrentCulture;
            OperatingSystemCulture = (CultureInfo)operatingSystemCulture.Clone();

            NumberFormatUiCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            // Group size 0 turns off digit grouping, e.g. 1234567.5 formats as "1234567.5" rather
            // than "1,234,567.5".
            NumberFormatUiCulture.NumberFormat.NumberGroupSizes = new[] { 0 };

            // Runs last because AvailableAppCultures and the OS culture properties must already be
            // set.
            SetAppCulture(operatingSystemUICulture);
        }


        private static readonly CultureInfo DefaultAppCulture = new CultureInfo("en-US");

        private static readonly string[] BlacklistedLanguages = new[] {
            "de-CH",
        };

        /// <summary>
        /// Built during construction; it calls into the LocalizeDictionary singleton and sets its
        /// IncludeInvariantCulture.
        /// </summary>
        public IReadOnlyList<CultureInfo> AvailableAppCultures { get; } = GetAvailableAppCultures();

        /// <summary>
        /// Culture that the operating system is currently running as (can be changed through settings).
        /// </summary>
        public CultureInfo OperatingSystemUICulture { get; }

        /// <summary>
        /// Culture that the operating system is currently running as (can be changed through settings).
        /// </summary>
        public CultureInfo OperatingSystemCulture { get; }

        /// <summary>
        /// Culture to use for number formatting.
        /// </summary>
        public CultureInfo NumberFormatUiCulture { get; }

        /// <summary>
        /// Culture that the UI is currently running as (can be changed by user's language settings)
        /// </summary>
        public CultureInfo ApplicationUICulture { get; private set; }

        /// <summary>
        /// Culture that is used for sorting, date formatting etc.
        /// </summary>
        public CultureInfo ApplicationCulture { get; private set; }




        /// <remarks>
        /// https://www.wpflocalizeextension.net/documentation/resource-providers/resx-default
        /// https://www.wpflocalizeextension.net/documentation/resource-providers/resx-default/updating-the-list-of-available-cultures
        /// </remarks>
        private static IReadOnlyList<CultureInfo> GetAvailableAppCultures()
        {
            // UpdateCultureList is needed or the GUI ribbon strings will not be loaded.
            ResxLocalizationProvider.Instance.UpdateCultureList(
                typeof(RibbonStrings).Assembly.FullName,
                "DorveTo.Core.Resources.L10N.GUI.RibbonStrings"
            );

            var localizationDictionary = LocalizeDictionary.Instance;
            // Includes invariant in the merged list so the fallback resources count as available.
            localizationDictionary.IncludeInvariantCulture = true;

            ObservableCollection<CultureInfo> availableCultures = localizationDictionary.MergedAvailableCultures;
            return availableCultures
                .Where(culture => !BlacklistedLanguages.Contains(culture.Name))
                .ToList();
        }

        private void SetCultureCore(CultureInfo culture)
        {
            // Sets defaults for threads created later; the thread already running keeps its
            // current culture.
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;

            // Switching the dictionary culture refreshes bound localized strings in the UI.
            LocalizeDictionary.Instance.Culture = culture;
            ApplicationUICulture = culture;
            ApplicationCulture = culture;
        }

        /// <remarks>
        /// ".." because neutral overrides Parent to return "invariant".
        /// So, since the invariant culture is also to be considered "not found", check object equality first.
        /// </remarks>
        private (CultureInfo systemUICulture, bool wasSearchUnsuccessful) FindAppCultureOrDefaultFor(CultureInfo culture)
        {
            var isDefault = false;

            // Walks up the parent chain (e.g. de-AT to de to invariant) until a shipped culture is
            // found; invariant ends the walk even if it is in the available list.
            while (!Equals(culture, CultureInfo.InvariantCulture) && !AvailableAppCultures.Contains(culture))
                culture = culture.Parent;

            // Reaching invariant counts as not found, so the result becomes en-US and the flag
            // reports failure.
            if (Equals(culture, CultureInfo.InvariantCulture))
            {
                culture = DefaultAppCulture;
                isDefault = true;
            }

            return (culture, isDefault);
        }

        private void SetAppCulture(CultureInfo systemUICulture)
        {
            CultureInfo languageOverride = null;
            var languageOverrideCultureString = LanguageOverrideHelper.GetLanguageOverrideFileContent();
            if (!string.IsNullOrEmpty(languageOverrideCultureString))
            {
                try
                {
                    var candidateLanguageOverride = new CultureInfo(languageOverrideCultureString);

                    // An override that only resolves to the default is discarded, so the OS
                    // language still gets a chance before en-US.
                    var (foundLanguageOverride, wasSearchUnsuccessful) = FindAppCultureOrDefaultFor(candidateLanguageOverride);
                    if (!wasSearchUnsuccessful)
                        languageOverride = foundLanguageOverride;
                }
                catch (CultureNotFoundException)
                {
                    // just ignore it - we fall back to the OS language if it does not exist.
                }
            }

            CultureInfo cultureToUse;
            if (languageOverride != null)
            {
                cultureToUse = languageOverride;
            }
            else
            {
                cultureToUse = FindAppCultureOrDefaultFor(systemUICulture).systemUICulture;
            }


            // Catch culture blacklist
            if (BlacklistedLanguages.Contains(cultureToUse.Name, StringComparer.CurrentCultureIgnoreCase))
                cultureToUse = DefaultAppCulture;

            SetCultureCore(cultureToUse);
        }
    }
}
