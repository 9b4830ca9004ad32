using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Validation;
using Xunit;

namespace DorveTo.Tests.Cloud
{
    /// <summary>
    /// Dropbox save, list and open of a project file in the synced folder, through the connection
    /// store and the Dropbox path classes. DropboxStorageService itself can't be built here (its
    /// listening addresses are hidden strings), so the account it would report comes from a test
    /// double rooted at the local-folder stand-in (DROPBOX_STANDIN_FOLDER).
    /// </summary>
    public class DropboxProjectFolderTests
    {
        private sealed class LocalFolderAccounts : IDropboxService
        {
            public Task<ConnectedDropboxConnectionsPair> GetConnectedPairAsync(IEnumerable<string> accountIds)
            {
                var root = Environment.GetEnvironmentVariable("DROPBOX_STANDIN_FOLDER");
                var pair = new ConnectedDropboxConnectionsPair();
                var token = accountIds.FirstOrDefault();
                if (token != null)
                {
                    pair.PersonalAccount = new DropboxConnection(token, "surveyor@example.test", DropboxAccountType.Personal,
                        "Personal", root, "\\Surveys", null, false);
                }
                return Task.FromResult(pair);
            }

            public Task<(string, bool)> GetAccountStatusAsync(CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<ValidationMessage> ValidateAccountAsync(DropboxAccountType accountType, string accountId, string folder, AccessPermission permission, string label, IEnumerable<Func<Task<bool>>> checks) => throw new NotSupportedException();
            public Task<bool> CheckAccessAsync(DropboxAccountType accountType, string accountId, string folder, AccessPermission permission) => throw new NotSupportedException();
            public Task<bool> UnshareFolderAsync(DropboxAccountType accountType, string accountId, string folder) => throw new NotSupportedException();
            public Task<(StorageAccessRequest, string)> GetAccountTokenAsync(DropboxAccountType accountType, string accountId) => throw new NotSupportedException();
            public AccessPermission? GetAccessPermission(DropboxAccountType accountType, string accountId) => throw new NotSupportedException();
            public string GetRootPathForLocalPath(string path) => throw new NotSupportedException();
            public bool IsAccountValid(DropboxAccountType accountType, string accountId) => throw new NotSupportedException();
            public bool IsAccountActive(DropboxAccountType accountType, string accountId) => throw new NotSupportedException();
            public string GetAccountLabel(DropboxAccountType accountType, string accountId) => throw new NotSupportedException();
            public Task<IReadOnlyCollection<AccessRule>> GetAccountFolders(DropboxAccountType accountType, string accountId) => throw new NotSupportedException();
            public Task ResetAccountAsync(DropboxAccountType accountType) => throw new NotSupportedException();
            public bool HasLinkedAccount() => throw new NotSupportedException();
            public bool IsSyncEnabled() => throw new NotSupportedException();
        }

        [Fact]
        public async Task ProjectSavedInTheDropboxFolderIsListedAndOpensAgain()
        {
            var root = Path.Combine(Path.GetTempPath(), "dorveto-dropbox-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            Environment.SetEnvironmentVariable("DROPBOX_STANDIN_FOLDER", root);
            try
            {
                var store = new DropboxConnectionStore(new LocalFolderAccounts());
                store.AddToken("token-1");
                await store.RefreshAsync();
                var connection = store.GetSecondaryConnection();
                Assert.NotNull(connection);
                Assert.Null(store.GetPrimaryConnection());

                // Save: into the account's home folder, since the folder asked for doesn't exist.
                var directory = LocalDropboxPathHelper.CreateDropboxDirectoryInfo(connection, "\\Missing");
                Assert.Equal("\\Surveys", directory.DropboxDirectoryRelativeToRootName);
                var folder = directory.DropboxDirectoryFullName;
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "site.tcpx"), "project");

                // List: the saved file under its Dropbox path.
                var listed = Directory.GetFiles(folder)
                    .Select(file => LocalDropboxPathHelper.GetDropboxRelativeToRootPathForLocalPath(connection.DropboxRootDirectoryFullName, file))
                    .ToList();
                Assert.Equal(new[] { "/Surveys/site.tcpx" }, listed);
                Assert.Null(LocalDropboxPathHelper.GetDropboxRelativeToRootPathForLocalPath(root, Path.GetTempPath()));

                // Open: the Dropbox path back to the local file.
                var opened = LocalDropboxPathHelper.GetLocalPathForRelativeToRootPath_RAW(connection.DropboxRootDirectoryFullName, listed[0]);
                Assert.Equal("project", File.ReadAllText(opened));

                store.RemoveToken("token-1");
                await store.RefreshAsync();
                Assert.Null(store.GetSecondaryConnection());
            }
            finally
            {
                Environment.SetEnvironmentVariable("DROPBOX_STANDIN_FOLDER", null);
                Directory.Delete(root, true);
            }
        }
    }
}
