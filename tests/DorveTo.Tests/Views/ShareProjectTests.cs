using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Toolkit.Enum;
using DorveTo.Core.Common.Toolkit.Validation;
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Core.WPF.ViewModel.ViewModel.ShareProject;
using Xunit;

namespace DorveTo.Tests.Views
{
    /// <summary>
    /// Sharing a project (job 49): the share dialog's view model offers the permissions that the
    /// project's sharing state allows, from those that the sharing service describes, lists the
    /// members, and changes a member's permission.
    /// </summary>
    public class ShareProjectTests
    {
        private readonly SharingState _sharing = new SharingState();

        [Fact]
        public void ASharableProjectOffersItsPermissionsAndListsItsMembers()
        {
            _sharing.Project.SetIsHidden(true);
            _sharing.Project.SetIsLocked(true);
            var member = new MemberRecord { MemberName = "Ann" };
            member.SetOwnerName("ann@example.test");
            member.SetPermission(AccessPermission.View);
            member.SetEditable(true);
            member.SetLocked(true);
            _sharing.Members.SetItems(new[] { member });

            var viewModel = new ShareProjectViewModel(_sharing, _sharing);

            Assert.True(viewModel.CanShare);
            Assert.Equal(new[] { AccessPermission.Edit, AccessPermission.View }, viewModel.AvailableProjectSharePermissions.Select(p => p.Value));
            Assert.Equal(AccessPermission.Edit, viewModel.SelectedProjectSharePermission);
            var row = Assert.Single(viewModel.ShareMembers);
            Assert.Equal("ann@example.test", row.Email);
            Assert.Equal(new[] { AccessPermission.View, AccessPermission.Edit }, row.AvailablePermissions.Select(p => p.Value));
            Assert.True(row.IsPermissionsComboBoxVisible);
            Assert.False(row.IsSingleUser);
        }

        [Fact]
        public void TheSharingServiceOffersThePermissionsThatAProjectGrants()
        {
            _sharing.Project.SetIsHidden(true);
            _sharing.Project.SetIsLocked(true);

            var viewModel = new ShareProjectViewModel(_sharing, new ProjectSharingService(null, null, null, null, null));

            Assert.True(viewModel.CanShare);
            Assert.Equal(new[] { StringResources.CanEdit, StringResources.CanView }, viewModel.AvailableProjectSharePermissions.Select(p => p.Description));
        }

        [Fact]
        public void AProjectThatGrantsNothingCannotBeShared()
        {
            var viewModel = new ShareProjectViewModel(_sharing, _sharing);

            Assert.False(viewModel.CanShare);
            Assert.False(viewModel.IsShareButtonEnabled);
            Assert.Equal(MessageResources.CannotShareErrorMessage_NoPermission, viewModel.ShareWarningOrErrorText);
        }

        [Fact]
        public void AProjectThatFailsToLoadShowsTheErrorAndListsNoMembers()
        {
            _sharing.Project.SetIsHidden(true);
            _sharing.Project.SetTitle("Not found");

            var viewModel = new ShareProjectViewModel(_sharing, _sharing);

            Assert.False(viewModel.CanShare);
            Assert.Equal("Not found", viewModel.ShareWarningOrErrorText);
            Assert.Null(viewModel.ShareMembers);
        }

        [Fact]
        public void ChangingAMembersPermissionSendsItAndShowsARefusal()
        {
            _sharing.Project.SetIsHidden(true);
            var viewModel = new ShareProjectViewModel(_sharing, _sharing);
            var row = new ProjectShareMemberViewModel { Email = "bo@example.test", CurrentPermission = AccessPermission.Edit };
            _sharing.Refusal = new ValidationMessage("E1", "Refused", null, null);

            viewModel.EditShareMemberPermissionCommand.Execute(row);

            Assert.Equal(("bo@example.test", AccessPermission.Edit), _sharing.LastChange);
            Assert.Equal("Refused", viewModel.SharePermissionErrorText);
            Assert.False(viewModel.IsBusy);
        }

        private sealed class SharingState : DropboxProjectFeatureService, IAccessPermissionValidator
        {
            public readonly SurveyState Project = new SurveyState();
            public readonly ItemListHolder Members = new ItemListHolder();
            public ValidationMessage Refusal;
            public (string, AccessPermission) LastChange;

            public SharingState() => Members.SetItems(new MemberRecord[0]);

            public Task<SurveyState> LoadUploadAsync() => Task.FromResult(Project);
            public Task<ItemListHolder> LoadDownloadAsync() => Task.FromResult(Members);
            public Task SyncAsync() => Task.CompletedTask;
            public Task SaveAsync() => Task.CompletedTask;

            public Task<ValidationMessage> ValidateAccess(string name, AccessPermission permission, string target) => Task.FromResult(Refusal);

            public Task<ValidationMessage> ValidateAccess(string name, AccessPermission permission)
            {
                LastChange = (name, permission);
                return Task.FromResult(Refusal);
            }

            public Task<ValidationMessage> ValidateName(string name) => Task.FromResult(Refusal);

            public Task<IReadOnlyCollection<EnumValueDescription<AccessPermission>>> GetAccessPermissions()
                => Task.FromResult<IReadOnlyCollection<EnumValueDescription<AccessPermission>>>(new[]
                {
                    new EnumValueDescription<AccessPermission>(AccessPermission.View, "View"),
                    new EnumValueDescription<AccessPermission>(AccessPermission.Edit, "Edit"),
                });
        }
    }
}
