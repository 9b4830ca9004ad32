/*
 * Backs a backstage page whose tab menu and Dropbox connection panes are rebuilt from each
 * emission of the Dropbox service's connection stream. The constructor creates the three Dropbox
 * tab items once and has the subclass create its own items. FollowConnections then subscribes to
 * the service. Each emission first runs ComposeTabMenu: reset, subclass compose, connections
 * header, then selection restore. It then turns the team and personal connections into connected
 * view models, and the Dropbox session into an available one. Tab selection flows back through
 * PropertyChanged handlers linked in AddTabToMenu, which record the selected item so the next
 * compose can restore it.
 */
namespace DorveTo.Core.WPF.ViewModel.Backstage
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Reactive.Subjects;
    using PostSharp.Patterns.Contracts;
    using PostSharp.Patterns.Model;
    using DorveTo.Core.Common.Domain.Storage;
    using DorveTo.Core.Common.Facade;
    using DorveTo.Core.Common.Toolkit.Observable;
    using DorveTo.Core.Resources.L10N.Common;

    [NotifyPropertyChanged]
    internal abstract partial class CloudStorageConnectionViewModelBase : DorveTo.Core.WPF.ViewModel.ViewModel.Backstage.BackstageViewModelBase
    {
        /// <summary>
        /// Source of the connection and authorization streams, and the target of every connect,
        /// disconnect and report command built here.
        /// </summary>
        private readonly IDropboxService2 _cloudStorageConnectionFeatureService;
        /// <summary>
        /// Used as the group of all three cloud tab items and as the available entry's header. It
        /// is also the connections item's header when both accounts are connected.
        /// </summary>
        protected static readonly string DropboxHeader = "Dropbox";

        protected static readonly string ThisPcHeader = StringResources.ThisPC;
        protected static readonly string LocalHeader = StringResources.Local;
        protected static readonly string OtherLocationsHeader = StringResources.OtherLocations;

        /// <summary>
        /// Items created once for the page's lifetime. ResetTabMenuItems deselects every item in
        /// this list before each compose, whether or not it is currently shown in TabMenuItems.
        /// </summary>
        protected readonly List<TabMenuListItem> _allCreatedTabMenuListItems = new List<TabMenuListItem>();
        /// <summary>
        /// Maps each linked item to the handler from the latest AddTabToMenu call. An item's single
        /// PropertyChanged subscription looks its handler up here when the event fires, so
        /// replacing the value redirects that subscription instead of adding a second one.
        /// </summary>
        private readonly Dictionary<TabMenuListItem, Action<bool>> _tabMenuItemHandlers = new Dictionary<TabMenuListItem, Action<bool>>();

        protected TabMenuListItem? _teamDropboxTabMenuItem;
        protected TabMenuListItem? _personalDropboxTabMenuItem;
        protected TabMenuListItem? _connectionsTabMenuItem;

        /// <summary>
        /// Last item seen as selected, set by the PropertyChanged handler and by the restore branch
        /// of the selection step. Deselecting an item does not clear it.
        /// </summary>
        private TabMenuListItem? _selectedTabMenuListItem;
        /// <summary>
        /// Snapshot of the selection taken by ResetTabMenuItems just before all items are
        /// deselected. The selection step compares it against the rebuilt menu.
        /// </summary>
        private TabMenuListItem? _previousSelectedTabMenuListItem;

        /// <summary>
        /// Subscriptions that drive connect buttons from the authorization stream. They are
        /// disposed and cleared at each connection change, so view models from an earlier emission
        /// stop being updated.
        /// </summary>
        private IList<IObservableSubscription> _availableConnectionEnabledSubscriptions = new List<IObservableSubscription>();
        private IList<IObservableSubscription> _availablePairConnectionEnabledSubscriptions = new List<IObservableSubscription>();

        /// <summary>
        /// Bound list of visible tabs. It is cleared by the reset and refilled through AddTabToMenu
        /// on every compose.
        /// </summary>
        public ObservableCollection<TabMenuListItem> TabMenuItems { get; }

        /// <summary>
        /// Creates the menu items; the page composes its tab menu with FollowConnections.
        /// </summary>
        protected CloudStorageConnectionViewModelBase(Contract.IViewModelObservables viewModelObservables, IDropboxService2 cloudStorageConnectionFeatureService)
            : base(viewModelObservables)
        {
            _cloudStorageConnectionFeatureService = cloudStorageConnectionFeatureService;
            TabMenuItems = new ObservableCollection<TabMenuListItem>();
            CreateCloudMenuItems();
            // Abstract call from the base constructor. It runs before the derived constructor
            // body, so any derived state it relies on must already exist as field initializers.
            CreateNonCloudMenuItems();
        }

        /// <summary>
        /// The tab menu is composed now and again at each change of the Dropbox connections; the
        /// connect entry follows whether Dropbox can be signed in to. The page calls it last in its
        /// constructor, as composing selects a tab whose handler uses the page's services.
        /// </summary>
        protected void FollowConnections()
        {
            // Every emission rebuilds the whole tab menu and both connection lists. A fresh
            // authorization observable is fetched each time and handed on for the connect buttons
            // to follow.
            _cloudStorageConnectionFeatureService.ObserveConnections().Subscribe(connections =>
                SetupTabPageAtConnectionChange(connections, _cloudStorageConnectionFeatureService.ObserveAuthorized()));
        }
        /// <summary>
        /// Team entry, then personal entry, skipping accounts that are absent. It is reassigned on
        /// every connection change.
        /// </summary>
        public IEnumerable<ConnectedCloudStorageConnectionViewModel> ConnectedConnections { get; private set; }
        public bool IsConnectionsSubViewVisible { get; set; }
        public IEnumerable<AvailableCloudStorageConnectionViewModel> AvailableConnections { get; private set; }
        /// <summary>
        /// True only when at least one connected entry exists. It is false both while the property
        /// is still null before the first emission and when the sequence is empty.
        /// </summary>
        [SafeForDependencyAnalysis]
        public bool IsConnectedConnectionsVisible => this.ConnectedConnections?.Any() == true;

        /// <summary>
        /// Maps the session's error to an available entry's message. No error gives the
        /// ready-to-connect text with button and warning hidden. SyncAppNotInstalled offers
        /// Download, and the installing and no-account cases offer Check. Any other value,
        /// including AccountNotSignedInToDropboxApp, throws.
        /// </summary>
        private static ConnectionMessageDto GetAvailableConnectionMessageFor(DropboxConnectionError? connectionError)
        {
            string messageText;
            string buttonHeader;
            bool isButtonVisible;
            bool isWarningIconVisible;

            // The pattern matches only null, so in the else branch error holds the unwrapped enum
            // value.
            if (connectionError is not { } error)
            {
                messageText = MessageResources.DropboxConnection_ReadyToConnect;
                buttonHeader = string.Empty;
                isButtonVisible = false;
                isWarningIconVisible = false;
            }
            else
            {
                switch (error)
                {
                    case DropboxConnectionError.SyncAppNotInstalled:
                        messageText = MessageResources.DropboxConnection_SyncAppNotInstalled;
                        buttonHeader = StringResources.Download;
                        isButtonVisible = true;
                        isWarningIconVisible = true;
                        break;
                    case DropboxConnectionError.InstallingSyncApp:
                        messageText = MessageResources.DropboxConnection_InstallingSyncApp;
                        buttonHeader = StringResources.Check;
                        isButtonVisible = true;
                        isWarningIconVisible = true;
                        break;
                    case DropboxConnectionError.NoAccountSignedInToSyncApp:
                        messageText = MessageResources.DropboxConnection_NoAccountSignedInToSyncApp;
                        buttonHeader = StringResources.Check;
                        isButtonVisible = true;
                        isWarningIconVisible = true;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(connectionError), connectionError, null);
                }
            }

            return new ConnectionMessageDto
            {
                ButtonHeader = buttonHeader,
                IsButtonVisible = isButtonVisible,
                MessageText = messageText,
                IsWarningIconVisible = isWarningIconVisible
            };
        }

        /// <summary>
        /// Unlike available entries, a connected entry with no error gets a null message, so no
        /// message is shown. It also handles AccountNotSignedInToDropboxApp with a Check button,
        /// and any other value throws.
        /// </summary>
        private static ConnectionMessageDto? GetConnectedConnectionMessageFor(DropboxConnectionError? connectionError, DropboxAccountType dropboxAccountType)
        {
            if (connectionError == null)
            {
                return null;
            }

            string messageText;
            string buttonHeader;
            bool isButtonVisible;
            bool isWarningIconVisible;

            switch (connectionError)
            {
                case DropboxConnectionError.SyncAppNotInstalled:
                    messageText = MessageResources.DropboxConnection_SyncAppNotInstalled;
                    buttonHeader = StringResources.Download;
                    isButtonVisible = true;
                    isWarningIconVisible = true;
                    break;
                case DropboxConnectionError.InstallingSyncApp:
                    messageText = MessageResources.DropboxConnection_InstallingSyncApp;
                    buttonHeader = StringResources.Check;
                    isButtonVisible = true;
                    isWarningIconVisible = true;
                    break;
                case DropboxConnectionError.NoAccountSignedInToSyncApp:
                    messageText = MessageResources.DropboxConnection_NoAccountSignedInToSyncApp;
                    buttonHeader = StringResources.Check;
                    isButtonVisible = true;
                    isWarningIconVisible = true;
                    break;
                case DropboxConnectionError.AccountNotSignedInToDropboxApp:
                    messageText = MessageResources.DropboxConnection_NotConnectedToSyncAppAccount;
                    buttonHeader = StringResources.Check;
                    isButtonVisible = true;
                    isWarningIconVisible = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(connectionError), connectionError, null);
            }

            return new ConnectionMessageDto
            {
                ButtonHeader = buttonHeader,
                IsButtonVisible = isButtonVisible,
                MessageText = messageText,
                IsWarningIconVisible = isWarningIconVisible
            };
        }

        /// <summary>
        /// Only Dropbox has an icon here. Any other storage type throws, and since
        /// CreateCloudMenuItems calls this, it would throw during construction.
        /// </summary>
        private static string GetIconSourceUriForStorageType(StorageType storageType)
        {
            return storageType switch
            {
                StorageType.Dropbox => ResourceFacade.GetImageSourceUri("Dropbox/Dropbox.png"),
                _ => throw new ArgumentOutOfRangeException(nameof(storageType), storageType, null)
            };
        }

        /// <summary>
        /// The order matters. The reset snapshots the selection before clearing, the subclass
        /// refills TabMenuItems, and only then can the selection step tell whether the previous
        /// item is back in the menu.
        /// </summary>
        private void ComposeTabMenu(ConnectedDropboxConnectionsPair connectedDropboxConnectionsPair)
        {
            ResetTabMenuItems();
            DoComposeTabMenu(connectedDropboxConnectionsPair);
            SetHeaderOfConnectionsTabMenuItem(connectedDropboxConnectionsPair);
            SetSelectedMenuItemAtTabMenuCompose(connectedDropboxConnectionsPair);
        }

        /// <summary>
        /// Each call adds a new handler to the item's PropertyChanged, so linking the same item
        /// twice calls the handler twice per change.
        /// </summary>
        /// <summary>
        /// Lists the item in the menu and has the handler of the latest compose follow its
        /// selection; the item is linked once, as the menu is composed again at each change.
        /// </summary>
        protected void AddTabToMenu(TabMenuListItem tabMenuItem, Action<bool> onItemSelectionChanged)
        {
            TabMenuItems.Add(tabMenuItem);
            if (!_tabMenuItemHandlers.ContainsKey(tabMenuItem))
            {
                // The lambda reads the dictionary when the event fires instead of capturing
                // onItemSelectionChanged, so later composes can swap the handler that this one
                // subscription calls.
                LinkTabMenuItemSelectionToHandler(tabMenuItem, isSelected => _tabMenuItemHandlers[tabMenuItem](isSelected));
            }

            _tabMenuItemHandlers[tabMenuItem] = onItemSelectionChanged;
        }

        private void LinkTabMenuItemSelectionToHandler(TabMenuListItem tabMenuItem, Action<bool> onItemSelectionChanged)
        {
            // The handler runs before the item is recorded, so inside it _selectedTabMenuListItem
            // still holds the previously selected item. A deselection calls the handler with false
            // but leaves the recorded item as it is.
            tabMenuItem.PropertyChanged += (sender, args) =>
            {
                // The cast relies on the event being raised by the item itself.
                var sendingTabMenuListItem = (TabMenuListItem)sender;

                if (args.PropertyName == nameof(TabMenuListItem.IsSelected))
                {
                    onItemSelectionChanged(sendingTabMenuListItem.IsSelected);

                    if (sendingTabMenuListItem.IsSelected)
                    {
                        _selectedTabMenuListItem = sendingTabMenuListItem;
                    }
                }
            };
        }

        private void SetupTabPageAtConnectionChange(
            AvailableAndConnectedDropboxConnections availableAndConnectedDropboxConnections,
            IObservable<bool> hasOpenConnectionWizardObservable)
        {
            // Example: a team account with HasPairedAccount and no personal account gives
            // teamAccountHasPairedAccountConnected false. The team entry then gets a paired entry
            // offering to connect the personal account. Once the personal account connects, both
            // flags turn true and no paired entry is created.
            var connectedDropboxAccountsPair = availableAndConnectedDropboxConnections.GetConnectionsPair();

            // Composing comes first, so any tab handler fired by selection still sees the previous
            // emission's ConnectedConnections and AvailableConnections.
            ComposeTabMenu(connectedDropboxAccountsPair);

            bool teamAccountHasPairedAccountConnected = connectedDropboxAccountsPair.TeamAccount?.HasPairedAccount == true &&
                                                        connectedDropboxAccountsPair.PersonalAccount != null;
            bool personalAccountHasPairedAccountConnected = connectedDropboxAccountsPair.PersonalAccount?.HasPairedAccount == true &&
                                                            connectedDropboxAccountsPair.TeamAccount != null;

            var teamConnectedConnection = ConvertToConnectedConnection(connectedDropboxAccountsPair.TeamAccount, teamAccountHasPairedAccountConnected);
            var personalConnectedConnection = ConvertToConnectedConnection(connectedDropboxAccountsPair.PersonalAccount, personalAccountHasPairedAccountConnected);

            // Where is lazy over the captured two-element array, so it is filtered again on each
            // enumeration. It never holds more than these two entries.
            ConnectedConnections = new[] { teamConnectedConnection, personalConnectedConnection }
                                   .Where(conn => conn is not null)!;

            var availablePairedConnections = new List<AvailableCloudStorageConnectionViewModel>();
            // An entry for adding Dropbox appears only when the service reports a session. Its
            // error decides the message and whether Connect starts enabled.
            if (availableAndConnectedDropboxConnections.GetDropboxSession() != null)
            {
                availablePairedConnections.Add(ConvertToAvailableConnection(StorageType.Dropbox, availableAndConnectedDropboxConnections.GetDropboxSession().GetConnectionError()));
            }

            // Stops the button updates of the previous emission's entries before new ones are
            // bound.
            foreach (var availableConnectionEnabledSubscription in _availableConnectionEnabledSubscriptions)
            {
                availableConnectionEnabledSubscription.Dispose();
            }
            _availableConnectionEnabledSubscriptions.Clear();

            var availablePairConnections = new List<AvailableCloudStorageConnectionViewModel>();

            if (teamConnectedConnection?.AvailablePairedConnection != null)
            {
                availablePairConnections.Add(teamConnectedConnection.AvailablePairedConnection);
            }

            if (personalConnectedConnection?.AvailablePairedConnection != null)
            {
                availablePairConnections.Add(personalConnectedConnection.AvailablePairedConnection);
            }

            // The session entry and the paired entries all follow the authorization stream. Only
            // the session entry is exposed through AvailableConnections; paired entries are
            // reached through each connected entry's AvailablePairedConnection.
            foreach (var availableConnection in availablePairedConnections.Concat(availablePairConnections))
            {
                IObservableSubscription availableConnectionEnabledSubscription = new ObservableSubscription<bool>(
                    hasOpenConnectionWizardObservable,
                    isWizardOpen =>
                    {
                        // Each value from the stream sets both the header and the enabled state,
                        // replacing the values the converters gave.
                        availableConnection.ConnectButtonHeader = isWizardOpen
                            ? StringResources.Connecting
                            : StringResources.Connect;
                        availableConnection.IsConnectButtonEnabled = isWizardOpen == false;
                    });
                availableConnectionEnabledSubscription.Subscribe();
                // Kept so the next connection change can dispose it.
                _availableConnectionEnabledSubscriptions.Add(availableConnectionEnabledSubscription);
            }

            AvailableConnections = availablePairedConnections;

            // Tab headers change from the initial "Team" and "Personal" to account names. Only
            // present accounts are written, so an account that disconnects leaves its item with
            // the last name shown.
            if (connectedDropboxAccountsPair.TeamAccount != null)
            {
                _teamDropboxTabMenuItem!.Header = connectedDropboxAccountsPair.TeamAccount.AccountName;
            }

            if (connectedDropboxAccountsPair.PersonalAccount != null)
            {
                _personalDropboxTabMenuItem!.Header = connectedDropboxAccountsPair.PersonalAccount.AccountName;
            }
        }

        /// <summary>
        /// Returns null for an absent account. A paired entry is offered when the account has a
        /// paired account that is not connected, and its label names the other kind: a team account
        /// offers to connect the personal one, and the reverse.
        /// </summary>
        private ConnectedCloudStorageConnectionViewModel? ConvertToConnectedConnection(
            DropboxConnection? dropboxConnection,
            bool hasPairedAccountConnected)
        {
            if (dropboxConnection == null)
            {
                return null;
            }

            AvailableCloudStorageConnectionViewModel? availablePairedConnection = null;
            if (dropboxConnection.HasPairedAccount && hasPairedAccountConnected == false)
            {
                var typeName = dropboxConnection.AccountType == DropboxAccountType.Team
                    ? MessageResources.DropboxConnection_ConnectPersonalAccount
                    : MessageResources.DropboxConnection_ConnectTeamAccount;

                availablePairedConnection = new AvailableCloudStorageConnectionViewModel
                {
                    Header = typeName,
                    StorageType = StorageType.Dropbox,
                    ConnectButtonHeader = StringResources.Connect,
                    ConnectCommand = new RelayCommand(() => { _cloudStorageConnectionFeatureService.ConnectStorageToDorveTo(); }),
                    IsConnectButtonEnabled = true,
                    IconSourceUri = ResourceFacade.ImageRootUri + "Dropbox/Dropbox.png"
                };
            }

            // The error is read once and captured, so the message button reports the error present
            // at conversion, as does the message built from it.
            var connectionError = dropboxConnection.Error;
            var connectedConnectionMessage = GetConnectedConnectionMessageFor(connectionError, dropboxConnection.AccountType);

            var connectedConnection = new ConnectedCloudStorageConnectionViewModel
            {
                StorageType = StorageType.Dropbox,
                Account = dropboxConnection.ConnectedAccountEmail,
                IconSourceUri = ResourceFacade.ImageRootUri + "Dropbox/Dropbox.png",
                Header = dropboxConnection.AccountName,
                DisconnectCommand = new RelayCommand(() =>
                {
                    _cloudStorageConnectionFeatureService
                        .ConnectAsync(dropboxConnection);
                }),
                ConnectionMessage = connectedConnectionMessage,
                MessageButtonCommand = new RelayCommand(() =>
                {
                    _cloudStorageConnectionFeatureService.ReportErrorAsync(StorageType.Dropbox, connectionError);
                }),
                AvailablePairedConnection = availablePairedConnection
            };

            return connectedConnection;
        }

        /// <summary>
        /// The header falls back to the enum name for types other than Dropbox. Connect starts
        /// enabled only when there is no error, until the authorization stream sets it.
        /// </summary>
        private AvailableCloudStorageConnectionViewModel ConvertToAvailableConnection(
            StorageType cloudConnectionStorageType,
            DropboxConnectionError? availableConnectionError)
        {
            var message = GetAvailableConnectionMessageFor(availableConnectionError);

            return new AvailableCloudStorageConnectionViewModel
            {
                Header = cloudConnectionStorageType == StorageType.Dropbox
                    ? DropboxHeader
                    : cloudConnectionStorageType.ToString(),
                StorageType = cloudConnectionStorageType,
                ConnectButtonHeader = StringResources.Connect,
                ConnectCommand = new RelayCommand(() =>
                {
                    _cloudStorageConnectionFeatureService.ConnectStorageToDorveTo();
                }),
                IsConnectButtonEnabled = availableConnectionError == null,
                IconSourceUri = ResourceFacade.ImageRootUri + "Dropbox/Dropbox.png",
                ConnectionMessage = message,
                MessageButtonCommand = new RelayCommand(() =>
                {
                    _cloudStorageConnectionFeatureService.ReportErrorAsync(
                        StorageType.Dropbox,
                        availableConnectionError);
                })
            };
        }

        private void CreateCloudMenuItems()
        {
            // Created once and reused across composes. This keeps AddTabToMenu's one subscription
            // per item and lets the selection step compare items by reference.
            _teamDropboxTabMenuItem = new TabMenuListItem
            {
                Group = DropboxHeader,
                Header = "Team",
                IconSourceUri = GetIconSourceUriForStorageType(StorageType.Dropbox),
            };
            _allCreatedTabMenuListItems.Add(_teamDropboxTabMenuItem);

            _personalDropboxTabMenuItem = new TabMenuListItem
            {
                Group = DropboxHeader,
                Header = "Personal",
                IconSourceUri = GetIconSourceUriForStorageType(StorageType.Dropbox),
            };
            _allCreatedTabMenuListItems.Add(_personalDropboxTabMenuItem);

            _connectionsTabMenuItem = new TabMenuListItem
            {
                Group = DropboxHeader,
                Header = StringResources.AddDropbox,
                IconSourceUri = ResourceFacade.GetImageSourceUri("Dropbox/DropboxAdd.png"),
            };

            _allCreatedTabMenuListItems.Add(_connectionsTabMenuItem);
        }

        /// <summary>
        /// The connections item offers to add an account while one of the pair is not connected;
        /// with both connected it only shows the connections, under the Dropbox header.
        /// </summary>
        private void SetHeaderOfConnectionsTabMenuItem(ConnectedDropboxConnectionsPair connectedDropboxConnectionsPair)
        {
            // Example: only a team account gives the AddDropbox header; team and personal together
            // give DropboxHeader.
            bool areBothAccountsConnected = connectedDropboxConnectionsPair.TeamAccount != null &&
                                            connectedDropboxConnectionsPair.PersonalAccount != null;

            _connectionsTabMenuItem!.Header = areBothAccountsConnected ? DropboxHeader : StringResources.AddDropbox;
        }

        private void ResetTabMenuItems()
        {

            // Subviews are hidden first so that no pane stays visible for a tab that may not come
            // back.
            SetSubviewsInvisible();

            // Taken before the loop below. The deselection handlers do not clear
            // _selectedTabMenuListItem, so this still catches the last selected item.
            _previousSelectedTabMenuListItem = _selectedTabMenuListItem;

            foreach (var tabMenuItem in _allCreatedTabMenuListItems)
            {
                // Fires the current handler of each linked item that was selected, with false.
                tabMenuItem.IsSelected = false;
            }

            TabMenuItems.Clear();
        }

        private void SetSelectedMenuItemAtTabMenuCompose(ConnectedDropboxConnectionsPair connectedDropboxAccountsPair)
        {
            // This is a way to persist the selection at compose.

            bool isFirstComposeAfterOpen = _previousSelectedTabMenuListItem == null;
            // Reference check against the rebuilt menu. Contains(null) is false, and a tab left
            // out this time, such as that of a disconnected account, fails too. Either way the
            // fallback below runs.
            bool isPersistingMenuItemComposed = TabMenuItems.Contains(_previousSelectedTabMenuListItem);

            if (isFirstComposeAfterOpen || !isPersistingMenuItemComposed)
            {
                // Any connection error sends the user to the connections tab, where the messages
                // are shown, instead of the subclass default.
                bool hasTeamConnectionError = connectedDropboxAccountsPair.TeamAccount?.Error is not null;
                bool hasPersonalConnectionError = connectedDropboxAccountsPair.PersonalAccount?.Error is not null;

                if (hasTeamConnectionError || hasPersonalConnectionError)
                {
                    _connectionsTabMenuItem!.IsSelected = true;
                }
                else
                {
                    SetSelectedMenuItemAtTabMenuInitialComposeWhenNoConnectionError();
                }
            }
            else
            {
                // Restoring only sets the field. The IsSelected assignment below re-selects the
                // item, since the reset deselected every item.
                _selectedTabMenuListItem = _previousSelectedTabMenuListItem;
            }

            // In the fallback branches, setting IsSelected has already run the handler and
            // recorded the item, so this sets the same item again.
            if (_selectedTabMenuListItem != null)
            {
                _selectedTabMenuListItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Selects the connections item of the tab menu, as the backstage's connections pane asks.
        /// </summary>
        public void SelectConnectionsTab()
        {
            // Setting IsSelected runs the item's current handler and records it as the selected
            // item.
            _connectionsTabMenuItem!.IsSelected = true;
        }

        /// <summary>
        /// Called from the base constructor, before the derived constructor body runs.
        /// </summary>
        protected abstract void CreateNonCloudMenuItems();
        /// <summary>
        /// Runs after TabMenuItems is cleared and before the selection step. The selection step can
        /// only restore items this call has put back through AddTabToMenu.
        /// </summary>
        protected abstract void DoComposeTabMenu(ConnectedDropboxConnectionsPair connectedDropboxAccountsPair);
        /// <summary>
        /// Called at the start of every reset, before the selection snapshot.
        /// </summary>
        protected abstract void SetSubviewsInvisible();
        protected abstract void ComposeTabMenuWithoutConnections();
        /// <summary>
        /// Fallback used when no connection has an error and the previous tab cannot be restored.
        /// The item it selects is recorded through its PropertyChanged handler.
        /// </summary>
        protected abstract void SetSelectedMenuItemAtTabMenuInitialComposeWhenNoConnectionError();
    }
}
