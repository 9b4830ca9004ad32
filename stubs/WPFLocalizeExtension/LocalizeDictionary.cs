// Stand-in for WPFLocalizeExtension, which no registry serves: the dictionary of cultures that
// DorveTo's culture service reads and sets.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Threading;

namespace WPFLocalizeExtension.Engine
{
    /// <summary>
    /// The application's localisation state: the cultures the resource providers found, and the
    /// culture in use (setting it sets the current thread's culture too and notifies listeners).
    /// </summary>
    public class LocalizeDictionary : INotifyPropertyChanged
    {
        private CultureInfo _culture = CultureInfo.CurrentUICulture;
        private bool _includeInvariantCulture = true;

        public static LocalizeDictionary Instance { get; } = new();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The cultures that the providers found resources for.</summary>
        public ObservableCollection<CultureInfo> MergedAvailableCultures { get; } = new() { CultureInfo.InvariantCulture };

        /// <summary>Whether the invariant culture (the fallback resources) counts as available.</summary>
        public bool IncludeInvariantCulture
        {
            get => _includeInvariantCulture;
            set
            {
                _includeInvariantCulture = value;
                if (value && !MergedAvailableCultures.Contains(CultureInfo.InvariantCulture))
                    MergedAvailableCultures.Insert(0, CultureInfo.InvariantCulture);
                else if (!value)
                    MergedAvailableCultures.Remove(CultureInfo.InvariantCulture);
            }
        }

        public CultureInfo Culture
        {
            get => _culture;
            set
            {
                _culture = value ?? throw new ArgumentNullException(nameof(value));
                Thread.CurrentThread.CurrentCulture = value;
                Thread.CurrentThread.CurrentUICulture = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Culture)));
            }
        }

        internal void AddAvailableCulture(CultureInfo culture)
        {
            if (culture.Equals(CultureInfo.InvariantCulture) && !IncludeInvariantCulture)
                return;
            if (!MergedAvailableCultures.Contains(culture))
                MergedAvailableCultures.Add(culture);
        }
    }
}
