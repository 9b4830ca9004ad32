/*
 * View model for an activation pane: it holds text and visibility flags that are all replaced
 * whenever activation info arrives through the service interface, plus commands that forward to
 * the injected connection, lifecycle and update services. A subject records whether the pane must
 * be shown, derived from each info's warning or error flag. In the constructor, a subscription to
 * the latest-version source keeps the version display current. A one-time update query, also
 * started there, decides whether the update command is enabled and whether the newer-version flag
 * is set.
 */
namespace DorveTo.Core.WPF.ViewModel.Activation
{
    using System;
    using DorveTo.Core.Common.Domain.Activation;
    using DorveTo.Core.Data.Base.Disposables.Disposable;
    using DorveTo.Core.Common.Domain.ProductVersion;
    using DorveTo.Core.Common.Facade;
    using DorveTo.Core.WPF.ViewModel.Contract;
    using PostSharp.Patterns.Model;
    using DorveTo.Core.Resources.L10N.Biz;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Windows.Input;
    
    [NotifyPropertyChanged]
    internal partial class ActivationViewModel : IActivationViewModelService
    {
        /// <summary>
        /// Holds the show-pane decisions pushed by SetActivationInfo; created with a buffer of one,
        /// so a late subscriber receives only the most recent decision.
        /// </summary>
        private readonly ISubject<bool> _mustShowActivationPaneEmitter;
        private readonly IConnectionControl _activationService;
        private readonly IAsyncLifecycle _authenticationFeatureService;
        private readonly IAsyncOperation _productUpdateService;

        public ActivationViewModel(
            IConnectionControl activationService,
            IAsyncLifecycle authenticationFeatureService,
            IAppVersionSource latestAvailableProductVersionObservable,
            IAsyncOperation productUpdateService)
        {
            _mustShowActivationPaneEmitter = new ReplaySubject<bool>(1);

            _activationService = activationService;
            _authenticationFeatureService = authenticationFeatureService;
            _productUpdateService = productUpdateService;

            // Replay(1).RefCount() shares one connection to the subject among all subscribers. It
            // connects on the first subscription and disconnects when the last one leaves, while
            // each new subscriber still gets the latest decision.
            MustShowActivationPaneObservable = _mustShowActivationPaneEmitter.Replay(1).RefCount();

            // Each version pushed by the source updates both the displayed latest version and the
            // running-latest flag, compared against the running product's version.
            latestAvailableProductVersionObservable.ObserveAppVersion().Subscribe((latestVersion) =>
            {
                UpdateViewForLatestVersion(ProductInfoHelper.ProductVersion, latestVersion);
            });

            // Started without awaiting, so the constructor returns before the update check
            // finishes; CanUpdate and MustShowNewerVersionAvailable keep their default false until
            // it does.
            SetCanUpdateAsync();
        }

        private void UpdateViewForLatestVersion(AppVersion currentProductVersion, AppVersion latestAvailableProductVersion)
        {
            LatestAvailableProductVersion = latestAvailableProductVersion.ToString();
            // True only when the running version equals the pushed one, so a later push can switch
            // the flag back to false.
            MustShowRunningLatestVersion = currentProductVersion == latestAvailableProductVersion;
        }

        public string IdentityFullName { get; private set; }

        public string IdentityEmail { get; private set; }

        public string SignInIdentityHyperLinkText { get; private set; }

        public string ActivationStatusMessage { get; private set; }

        public string ActivationStatusInvitation { get; private set; }

        public string ActivationTypeDescription { get; private set; }

        public string ActiveAppProfileDescription { get; private set; }

        public string CurrentProductVersion { get; private set; }

        public string LatestAvailableProductVersion { get; private set; }

        public string DeviceId { get; private set; }

        public IObservable<bool> MustShowActivationPaneObservable { get; }

        public bool MustShowSignIn { get; private set; }

        public bool MustShowIdentityInfo { get; private set; }

        public bool MustShowActivationStatusWarningIcon { get; private set; }

        public bool IsErrorActivationStatus { get; private set; }

        public bool MustShowActivationStatusInvitation { get; private set; }

        public bool MustShowStartHere { get; private set; }

        public bool MustShowContactSupportInvitation { get; private set; }

        public bool MustShowNewerVersionAvailable { get; private set; }

        public bool MustShowRunningLatestVersion { get; private set; }

        public bool IsSignInButtonEnabled { get; private set; }

        /// <summary>
        /// Starts as true, before any activation info has been applied.
        /// </summary>
        public bool IsActivationPending { get; private set; } = true;

        private Product CurrentProduct { get; set; }

        [SafeForDependencyAnalysis]
        public string IconPathForProductLogo => GetIconPathForProductLogo(CurrentProduct);

        private static string GetIconPathForProductLogo(Product currentProduct)
        {
            switch (currentProduct)
            {
                case Product.LicenseManager:
                    return "/Resources/Icons/VS16x16.ico";
                case Product.TerrainCreator:
                    return "/Resources/Icons/TC16x16.ico";
                default:
                    // Any product other than the two mapped ones throws, so reading
                    // IconPathForProductLogo fails for such a value.
                    throw new ArgumentOutOfRangeException("currentProduct", currentProduct, null);
            }
        }

        [IgnoreAutoChangeNotification]
        public ICommand UpdateProductCommand => PropertyBindingExtensions.BindProperty(new RelayCommand(CheckForUpdateAsync, () => CanUpdate), this, viewModel => viewModel.CanUpdate);

        /// <summary>
        /// Like the commands below, a new command holding only an action is created on each read.
        /// </summary>
        public ICommand SignInCommand => new RelayCommand(InitializeAuthenticationAsync);

        public ICommand GoToAccountPortalCommand => new RelayCommand(LoadAuthenticationAsync);

        public ICommand SignOutCommand => new RelayCommand(RefreshAuthenticationAsync);

        public ICommand SyncActivationInfoCommand => new RelayCommand(SyncActivationInfoAsync);

        public ICommand CheckActivationStatusCommand => new RelayCommand(CheckActivationStatusAsync);

        public ICommand ProcessActivationCommand => new RelayCommand(ProcessActivationAsync);

        public ICommand RefreshActivationCommand => new RelayCommand(RefreshActivationAsync);

        public ICommand DisconnectActivationCommand => new RelayCommand(DisconnectActivation);

        #region IActivationViewModelService members
        /// <summary>
        /// Replaces the whole displayed state in one call. For example, IsAuthenticated true gives
        /// MustShowSignIn false, MustShowIdentityInfo true and link text equal to the full name;
        /// false gives the localized sign-in text instead.
        /// </summary>
        void IActivationViewModelService.SetActivationInfo(ActivationViewInfo activationInfo)
        {
            MustShowSignIn = !activationInfo.IsAuthenticated;
            MustShowIdentityInfo = activationInfo.IsAuthenticated;
            IdentityFullName = activationInfo.IdentityFullName;
            IdentityEmail = activationInfo.IdentityEmail;
            SignInIdentityHyperLinkText = activationInfo.IsAuthenticated ? activationInfo.IdentityFullName : LicenseResources.SignInIdentityHyperLinkText;
            ActivationStatusMessage = activationInfo.ActivationStatusMessage;
            MustShowActivationStatusWarningIcon = activationInfo.IsWarningActivationStatus;
            IsErrorActivationStatus = activationInfo.IsErrorActivationStatus;
            ActivationStatusInvitation = activationInfo.ActivationStatusInvitation;
            // A null or empty invitation hides the invitation.
            MustShowActivationStatusInvitation = !string.IsNullOrEmpty(activationInfo.ActivationStatusInvitation);
            MustShowStartHere = activationInfo.MustShowGoToPortalInvitation;
            MustShowContactSupportInvitation = activationInfo.MustShowContactSupport;
            ActivationTypeDescription = activationInfo.LicenseTypeDescription;
            ActiveAppProfileDescription = activationInfo.AppProfileDescription;
            CurrentProductVersion = activationInfo.CurrentProductVersion;
            CurrentProduct = activationInfo.CurrentProduct;
            DeviceId = activationInfo.DeviceId;

            // Pushed after every property is set. A warning of false with an error of true emits
            // true; only when both are false does it emit false.
            _mustShowActivationPaneEmitter.OnNext(activationInfo.IsWarningActivationStatus || activationInfo.IsErrorActivationStatus);
        }
        #endregion

        private async void InitializeAuthenticationAsync()
        {
            // The scope is given one action that disables the sign-in button and one that
            // re-enables it, and the using block disposes it once Start completes or throws.
            using (ActionScope2.Create(() => IsSignInButtonEnabled = false, () => IsSignInButtonEnabled = true))
            {
                await _authenticationFeatureService.Start();
            }
        }

        private async void LoadAuthenticationAsync()
        {
            await _authenticationFeatureService.Stop();
        }

        private async void RefreshAuthenticationAsync()
        {
            await _authenticationFeatureService.Restart();
        }

        private void DisconnectActivation()
        {
            // The returned task is not awaited, so the command returns before the disconnect
            // finishes.
            _activationService.DisconnectAsync();
        }

        private async void RefreshActivationAsync()
        {
            await _activationService.DisconnectAsync();
        }

        private async void SyncActivationInfoAsync()
        {
            await _activationService.ConnectAsync();
        }

        private async void CheckActivationStatusAsync()
        {
            await _activationService.ReconnectAsync();
        }

        private async void ProcessActivationAsync()
        {
            await _activationService.ResetAsync();
        }

        private async void CheckForUpdateAsync() 
        {
            await _productUpdateService.StartAsync();
        }

        private bool CanUpdate { get; set; }

        private async void SetCanUpdateAsync()
        {
            // One result is assigned to both properties. True enables the update command and shows
            // the newer-version notice together; false leaves both off.
            CanUpdate = MustShowNewerVersionAvailable = await _productUpdateService.TryCompleteAsync();
        }
    }
}
