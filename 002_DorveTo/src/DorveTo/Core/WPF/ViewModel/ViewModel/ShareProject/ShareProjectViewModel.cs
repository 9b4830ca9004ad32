/*
 * Backs a dialog for sharing the active project by e-mail and for managing who already shares it.
 * The constructor starts an unawaited initialisation that loads every permission description, then
 * the project's state, which decides whether sharing is allowed and which permissions are offered,
 * and finally the member list. Sharing, removing a member and changing a member's permission
 * follow one pattern: open a busy scope that clears old messages, ask the validator, show its
 * message and stop if it returned one, otherwise reload the members. AllAccessPermissions must be
 * loaded before any permission is looked up by value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Enum;
using DorveTo.Core.Resources.L10N.Common;

namespace DorveTo.Core.WPF.ViewModel.ViewModel.ShareProject
{
    [NotifyPropertyChanged]
    internal partial class ShareProjectViewModel
    {
        /// <summary>
        /// Set once in the static constructor; shown when the project state offers no permission to
        /// share with.
        /// </summary>
        private static readonly string CannotShareErrorMessage;
        private readonly DropboxProjectFeatureService _dropboxProjectFeatureService;
        /// <summary>
        /// Supplies the permission descriptions and runs the share, remove and permission checks;
        /// each check returns null on success or an object whose DisplayMessage is shown.
        /// </summary>
        private readonly IAccessPermissionValidator _storageFeatureService;

        /// <summary>
        /// Every permission with its description; filled by the first await of initialisation and
        /// used as the lookup table for all permission lists, so it stays null until then.
        /// </summary>
        public IReadOnlyCollection<EnumValueDescription<AccessPermission>> AllAccessPermissions
        {
            get; private set;
        }

        public string EmailToShareWith
        {
            get;set;
        }

        /// <summary>
        /// Holds only the permissions the project state allows, in the order they were added: Edit
        /// before View when both apply.
        /// </summary>
        public IEnumerable<EnumValueDescription<AccessPermission>> AvailableProjectSharePermissions
        {
            get; private set;
        }

        public string ShareWarningText
        {
            get; set;
        }

        public string ShareMessage
        {
            get; set;
        }

        public AccessPermission SelectedProjectSharePermission
        {
            get; set;
        }

        public bool IsShareWithEmailTextBoxFocused
        {
            get; set;
        }

        /// <summary>
        /// False until initialisation finishes and decides otherwise, so the share button starts
        /// disabled.
        /// </summary>
        public bool CanShare
        {
            get; private set;
        }

        public bool IsBusy
        {
            get; private set;
        }

        /// <summary>
        /// Being expression-bodied, each read of this property builds a new command; the attribute
        /// keeps it out of change notification.
        /// </summary>
        [IgnoreAutoChangeNotification]
        public ICommand EditShareMemberPermissionCommand
            => new RelayCommand2<ProjectShareMemberViewModel>(UpdateMemberPermission);

        /// <summary>
        /// Removal can only run for a member whose CanBeRemoved was set true in ConvertFromDto.
        /// </summary>
        [IgnoreAutoChangeNotification]
        public ICommand RemoveShareMemberCommand
            => new RelayCommand2<ProjectShareMemberViewModel>(RemoveMember, shareMember => shareMember != null && shareMember.CanBeRemoved);

        /// <summary>
        /// Combines both flags so the button is disabled while any busy scope is open, even when
        /// sharing is otherwise allowed.
        /// </summary>
        [SafeForDependencyAnalysis]
        public bool IsShareButtonEnabled => CanShare && !IsBusy;

        public string ShareWarningOrErrorText
        {
            get; set;
        }

        public string SharePermissionErrorText
        {
            get; set;
        }

        public IReadOnlyCollection<ProjectShareMemberViewModel> ShareMembers
        {
            get; set;
        }

        [IgnoreAutoChangeNotification]
        public ICommand ShareActiveProjectCommand
            => new RelayCommand(
                async () =>
                {
                    // The scope clears earlier messages and sets IsBusy before the checks; the
                    // object it returns is disposed on every exit from this block, including the
                    // early returns.
                    using (CreateBusyScope())
                    {
                        // Rejects input before any call to the validator; null, blank or malformed
                        // text, or a list of several addresses, all end here.
                        if (!IsValidEmail(EmailToShareWith))
                        {
                            ShareWarningOrErrorText = MessageResources.ShareWarning_OnlyOneAddress;
                            return;
                        }

                        var addToSharesValidationMessage
                            = await _storageFeatureService.ValidateAccess(EmailToShareWith, SelectedProjectSharePermission, ShareMessage);

                        // A non-null result means the share was refused; its text is shown and the
                        // member list is left as it was.
                        if (addToSharesValidationMessage != null)
                        {
                            ShareWarningOrErrorText = addToSharesValidationMessage.DisplayMessage;
                            return;
                        }

                        await RefreshShareMembers();
                    }
                },
                () => IsShareButtonEnabled)
                .BindProperty(this, viewModel => viewModel.IsShareButtonEnabled);

        public ShareProjectViewModel(
            DropboxProjectFeatureService dropboxProjectFeatureService, 
            IAccessPermissionValidator storageFeatureService)
        {
            _dropboxProjectFeatureService = dropboxProjectFeatureService;
            _storageFeatureService = storageFeatureService;

            // The message starts with an empty line, followed by the preset text formatted with
            // the product's web address.
            ShareMessage
                = Environment.NewLine
                  + string.Format(
                        MessageResources.ShareMessage_NewToDorveTo,
                        Constants.WwwRootUrl);

            // Not awaited, as the method is async void: the constructor returns before
            // permissions, project state and members arrive, and those properties fill in later.
            InitializeViewModelAsync();
        }

        static ShareProjectViewModel()
        {
            CannotShareErrorMessage = MessageResources.CannotShareErrorMessage_NoPermission;
        }

        private static bool IsValidEmail(string emailAddress)
        {
            if (string.IsNullOrWhiteSpace(emailAddress))
            {
                return false;
            }

            try
            {
                var regex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
                return regex.Match(emailAddress).Success;
            }
            catch
            {
                // Any exception from building or running the pattern counts as an invalid address
                // rather than escaping.
                return false;
            }
        }

        private async void InitializeViewModelAsync()
        {
            // Must come first: every later permission lookup searches this collection, and Single
            // there would throw while it is still null.
            AllAccessPermissions = await _storageFeatureService.GetAccessPermissions();

            var activeProjectRetrievalResult
                = await _dropboxProjectFeatureService.LoadUploadAsync();

            // A non-empty title is treated as an error text: it is shown, sharing stays disabled
            // and no members are loaded.
            if (!string.IsNullOrEmpty(activeProjectRetrievalResult.GetTitle()))
            {
                ShareWarningOrErrorText = activeProjectRetrievalResult.GetTitle();
                CanShare = false;
            }
            else
            {
                var availableSharePermissionValueDescriptions = new List<EnumValueDescription<AccessPermission>>();
                var availableSharePermissions = new HashSet<AccessPermission>();
                
                // Each flag adds one permission; the set keeps a permission from being listed
                // twice.
                if (activeProjectRetrievalResult.GetIsHidden())
                {
                    AddToAvailablePermissions(
                        AccessPermission.Edit,
                        availableSharePermissions,
                        availableSharePermissionValueDescriptions);
                }

                if (activeProjectRetrievalResult.GetIsLocked())
                {
                    AddToAvailablePermissions(
                        AccessPermission.View,
                        availableSharePermissions,
                        availableSharePermissionValueDescriptions);
                }

                AvailableProjectSharePermissions = availableSharePermissionValueDescriptions;
                // With no permission available this is the enum's default value; the share button
                // stays disabled in that case because CanShare is false.
                SelectedProjectSharePermission = availableSharePermissions.FirstOrDefault();

                var hasAnyPermissionsForSharing = availableSharePermissions.Any();
                CanShare = hasAnyPermissionsForSharing;

                if (hasAnyPermissionsForSharing)
                {
                    IsShareWithEmailTextBoxFocused = true;

                    // Only a warning: sharing remains possible.
                    if (!activeProjectRetrievalResult.GetIsActive())
                    {
                        ShareWarningText = MessageResources.ShareWarning_OnlyTeamMembers;
                    }
                }
                else
                {
                    // Clearing ShareWarningText leaves only the error visible.
                    ShareWarningOrErrorText = CannotShareErrorMessage;
                    ShareWarningText = string.Empty;
                }

                // Members are loaded even when no permission is available, so the existing list is
                // still shown.
                await RefreshShareMembers();
            }
        }

        /// <summary>
        /// Reloads the members after every successful change; a non-empty name from the result is
        /// shown as an error and the previous ShareMembers is kept, otherwise the list is replaced
        /// wholesale.
        /// </summary>
        private async Task RefreshShareMembers()
        {
            var getMembersRetrievalResult = await _dropboxProjectFeatureService.LoadDownloadAsync();
            if (!string.IsNullOrEmpty(getMembersRetrievalResult.GetName()))
            {
                ShareWarningOrErrorText = getMembersRetrievalResult.GetName();
            }
            else
            {
                var shareMemberDtos = getMembersRetrievalResult.GetItems();
                ShareMembers = shareMemberDtos.Select(ConvertFromDto).ToList();
            }
        }

        /// <summary>
        /// Builds the row for one member: its choices start with its current permission, then View
        /// if recursive and Edit if editable, each added at most once. For example current View,
        /// recursive and not editable gives just View, so a label shows View and the combo box is
        /// hidden; with editable also set the list is View then Edit, the combo box shows and the
        /// display text stays empty.
        /// </summary>
        private ProjectShareMemberViewModel ConvertFromDto(MemberRecord projectShareMemberDto)
        {
            var availablePermissionValueDescriptions = new List<EnumValueDescription<AccessPermission>>();
            var availablePermissions = new HashSet<AccessPermission>();

            AddToAvailablePermissions(projectShareMemberDto.GetPermission(), availablePermissions, availablePermissionValueDescriptions);
           
            if (projectShareMemberDto.GetRecursive())
            {
                AddToAvailablePermissions(AccessPermission.View, availablePermissions, availablePermissionValueDescriptions);
            }

            if (projectShareMemberDto.GetEditable())
            {
                AddToAvailablePermissions(AccessPermission.Edit, availablePermissions, availablePermissionValueDescriptions);
            }

            var onlyOneAvailablePermissionValueDescription = availablePermissionValueDescriptions.Count == 1;
            var currentPermissionValueDescription = string.Empty;

            if (onlyOneAvailablePermissionValueDescription)
            {
                currentPermissionValueDescription = availablePermissionValueDescriptions.Single().Description;
            }

            // A member that is not locked is shown as a single user with the user icon; otherwise
            // the team icon is used.
            var isSingleUser = !projectShareMemberDto.GetLocked();

            var shareMemberIconName
                = isSingleUser
                    ? FileIconResourceKeys.User16
                    : FileIconResourceKeys.Team16;

            var projectShareMemberViewModel = new ProjectShareMemberViewModel
            {
                MemberName = projectShareMemberDto.MemberName,
                Email = projectShareMemberDto.GetOwnerName(),
                CurrentPermission = projectShareMemberDto.GetPermission(),
                CurrentPermissionForDisplay = currentPermissionValueDescription,
                AvailablePermissions = availablePermissionValueDescriptions,
                IsPermissionsComboBoxVisible = !onlyOneAvailablePermissionValueDescription,
                IsPermissionLabelVisible = onlyOneAvailablePermissionValueDescription,
                CanBeRemoved = projectShareMemberDto.GetVisible(),
                IsSingleUser = isSingleUser,
                SharedMemberIconUri = ResourceFacade.GetImageSourceUri(shareMemberIconName)
            };

            return projectShareMemberViewModel;
        }

        /// <summary>
        /// Single throws if the permission has no description or more than one in
        /// AllAccessPermissions, so a member permission missing from that table fails the whole
        /// conversion.
        /// </summary>
        private EnumValueDescription<AccessPermission> GetAccessPermissionValueDescription(AccessPermission accessPermission)
            => AllAccessPermissions.Single(enumValueDescription => enumValueDescription.Value == accessPermission);

        /// <summary>
        /// Adds the permission's description to the list, once: a permission already in the set is
        /// skipped, so the list keeps the order of first addition.
        /// </summary>
        private void AddToAvailablePermissions(
            AccessPermission accessPermission,
            ISet<AccessPermission> availablePermissions,
            ICollection<EnumValueDescription<AccessPermission>> availablePermissionValueDescriptions)
        {
            if (availablePermissions.Add(accessPermission))
            {
                availablePermissionValueDescriptions.Add(GetAccessPermissionValueDescription(accessPermission));
            }
        }

        /// <summary>
        /// async void because it is the command's handler; the validator gets only the member's
        /// e-mail, and a refusal is shown in SharePermissionErrorText, not in the share error text.
        /// </summary>
        private async void RemoveMember(ProjectShareMemberViewModel shareMember)
        {
            using (CreateBusyScope())
            {
                var removeMemberValidationMessage = await _storageFeatureService.ValidateName(shareMember.Email);

                if (removeMemberValidationMessage != null)
                {
                    SharePermissionErrorText = removeMemberValidationMessage.DisplayMessage;
                    return;
                }

                await RefreshShareMembers();
            }
        }

        /// <summary>
        /// Sends the member's CurrentPermission as it stands when the command runs; no share
        /// message is passed here, unlike when sharing with a new address.
        /// </summary>
        private async void UpdateMemberPermission(ProjectShareMemberViewModel shareMember)
        {
            using (CreateBusyScope())
            {
                var updatePermissionValidationMessage
                    = await _storageFeatureService.ValidateAccess(shareMember.Email, shareMember.CurrentPermission);

                if (updatePermissionValidationMessage != null)
                {
                    SharePermissionErrorText = updatePermissionValidationMessage.DisplayMessage;
                    return;
                }

                await RefreshShareMembers();
            }
        }

        /// <summary>
        /// Clears both message texts so a result from an earlier action is not left beside a new
        /// one.
        /// </summary>
        private void ResetMesssagesForBusyState()
        {
            ShareWarningOrErrorText = string.Empty;
            SharePermissionErrorText = string.Empty;
            IsBusy = true;
        }

        private void RestoreFromBusyState()
        {
            IsBusy = false;
        }

        /// <summary>
        /// Each action wraps its work in a using block over this; the returned object is built
        /// around RestoreFromBusyState, which clears IsBusy.
        /// </summary>
        private IDisposable CreateBusyScope()
        {
            ResetMesssagesForBusyState();
            return ActionDisposable.Create(RestoreFromBusyState);
        }
    }
}
