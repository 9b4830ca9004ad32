/*
 * Holds the proxy settings shown in a backstage view and writes them back through a proxy settings
 * service. The constructor routes changes of all five editable properties to
 * HandleProxySettingsUpdated and starts a load that assigns the stored values inside a closed
 * scope of a shared flag. Later changes set a dirty flag, and HandleProxySettingsClosed saves the
 * current values only if that flag is set.
 */
using System;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain.Proxy;
using DorveTo.Core.Engine.Feature.Contract.Feature.Proxy;

namespace DorveTo.Core.WPF.ViewModel.ViewModel.Backstage
{
    /// <summary>
    ///     Manages the state of the proxy settings
    /// </summary>
    [NotifyPropertyChanged]
    partial class ProxySettingsViewModel
    {
        readonly IProxySettingsService _proxySettingFeatureService;
        /// <summary>
        /// Gate checked by HandleProxySettingsUpdated; while it is closed, property changes leave
        /// the dirty flag untouched.
        /// </summary>
        readonly CriticalSectionFlag _mustPropagateChangesToService = new CriticalSectionFlag(false);

        /// <summary>
        /// Set by a property change made while the gate is open, and cleared once a save has been
        /// started on close.
        /// </summary>
        bool _proxySettingsAreDirty;

        bool _proxySettingsHaveBeenOpenedAtLeastOnce;

        ProxyServerOption _selectedProxyServerOption;
        string            _proxyHost;
        int               _proxyPort;
        string            _proxyUsername;
        string            _proxyPassword;

        public ProxyServerOption SelectedProxyServerOption { get { return _selectedProxyServerOption; } set { _selectedProxyServerOption = value; } }

        public string ProxyHost { get { return _proxyHost; } set { _proxyHost = value; } }

        public int ProxyPort { get { return _proxyPort; } set { _proxyPort = value; } }

        public string ProxyUsername { get { return _proxyUsername; } set { _proxyUsername = value; } }

        public string ProxyPassword { get { return _proxyPassword; } set { _proxyPassword = value; } }

        public ProxySettingsViewModel(IProxySettingsService userProxySettingService)
        {
            _proxySettingFeatureService = userProxySettingService;

            // All five listeners call the same handler, so editing any field marks the whole
            // settings set dirty.
            PropertyChangeBinder.Listen(this, x => SelectedProxyServerOption, signal => HandleProxySettingsUpdated(), false);
            PropertyChangeBinder.Listen(this, x => ProxyHost, signal => HandleProxySettingsUpdated(), false);
            PropertyChangeBinder.Listen(this, x => ProxyPort, signal => HandleProxySettingsUpdated(), false);
            PropertyChangeBinder.Listen(this, x => ProxyUsername, signal => HandleProxySettingsUpdated(), false);
            PropertyChangeBinder.Listen(this, x => ProxyPassword, signal => HandleProxySettingsUpdated(), false);

            // Not awaited: the constructor returns before the stored settings arrive, and the
            // properties keep default values until the load completes.
            InitializeViewModelAsync();
        }

        public void HandleProxySettingsClosed()
        {
            //if it was dirty, because they navigated away we will explicitly save
            if (_proxySettingsAreDirty)
            {
                // SaveProxySettings returns at its first await, so the flag below is cleared once
                // the save starts, not when it finishes.
                SaveProxySettings();

                _proxySettingsAreDirty = false;
            }
        }

        /// <summary>
        ///     An edit marks the settings dirty, to be saved when the settings close; values applied
        ///     while the flag is closed (before and during the load) are not the user's edits.
        /// </summary>
        void HandleProxySettingsUpdated()
        {
            if (_mustPropagateChangesToService.IsClosed()) return;
            _proxySettingsAreDirty = true;
        }

        /// <summary>
        ///     Populates the view from the stored proxy settings.
        /// </summary>
        async void InitializeViewModelAsync()
        {
            var proxySettingsDto = await _proxySettingFeatureService.GetProxySettingsAsync();

            // The change notifications raised by these assignments find the gate closed and so
            // leave the dirty flag unset.
            using (_mustPropagateChangesToService.CloseScope())
            {
                SelectedProxyServerOption = proxySettingsDto.ActiveProxyServerOption;
                ProxyHost                 = proxySettingsDto.ProxyHost;
                ProxyPort                 = proxySettingsDto.ProxyPort;
                ProxyUsername             = proxySettingsDto.ProxyUsername;
                ProxyPassword             = proxySettingsDto.ProxyPassword;
            }
        }


        async void SaveProxySettings()
        {
            //let's save now
            var request = new ProxySettingsDto
            {
                ActiveProxyServerOption = SelectedProxyServerOption,
                ProxyHost               = ProxyHost,
                ProxyPort               = ProxyPort,
                ProxyUsername           = ProxyUsername,
                ProxyPassword           = ProxyPassword
            };

            await _proxySettingFeatureService.SaveProxySettingsAsync(request);
        }
    }
}
