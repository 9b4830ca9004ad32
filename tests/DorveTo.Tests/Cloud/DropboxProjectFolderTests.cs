using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Dropbox.Api;
using DorveTo.Core.Common.Domain.ProductVersion;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Facade;
using DorveTo.Tests.ModelB;
using Xunit;

namespace DorveTo.Tests.Cloud
{
    /// <summary>
    /// Dropbox save, list and open of a project (jobs 47-49) through DropboxStorageService on the
    /// Dropbox.Api stand-in, whose Dropbox is a temporary DROPBOX_STANDIN_FOLDER. The service's own
    /// sign-in listens on hidden addresses, and on connecting it finds the synced folder through the
    /// sync app's settings, named by hidden strings too (and it makes its client with an HTTP handler
    /// that .NET 10 lacks), so connecting can't run here: the test hands the service the connected
    /// session that connecting would keep, signed in with the stand-in's token, linked to the folder.
    /// </summary>
    public class DropboxProjectFolderTests
    {
        [Fact]
        public async Task ProjectSavedInThePersonalDropboxIsListedAndOpensAgain()
        {
            var root = Directory.CreateTempSubdirectory("dorveto-dropbox-").FullName;
            Environment.SetEnvironmentVariable("DROPBOX_STANDIN_FOLDER", root);
            try
            {
                var flow = new PKCEOAuthFlow();
                var token = (await flow.ProcessCodeFlowAsync(flow.GetAuthorizeUri(OAuthResponseType.Code, "app", "http://127.0.0.1/"), "app")).RefreshToken;
                var client = new DropboxClient(token, "app", new DropboxClientConfig("DorveTo"));
                var session = new DropboxSession { Account = await client.Users.GetCurrentAccountAsync() };
                session.SetClient(client);
                session.SetAccessToken(token);
                session.SetAccountId(root);
                session.SetUserName(root);
                session.SetLinked(true);
                var service = new DropboxStorageService();
                typeof(DropboxStorageService).GetField("_personalDropboxClient", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(service, session);
                IDropboxService dropbox = service;

                var account = new DropboxConnection(token, session.Account.Email, DropboxAccountType.Personal, "Personal", root, "", null, false);
                var connections = Stub<IDropboxConnectionService>.Create(("GetSecondaryConnection", _ => account));
                IProjectStorageQuery storage = new ProjectStorageResolver(connections);
                string kept = null;
                IDropboxService3 projects = new DropboxProjectService(dropbox, connections,
                    Stub<IProductCatalog>.Create(("SetCurrentPersonalProjectPath", a => { kept = (string)a[0]; return null; })), storage, null);

                // Save: the new project's folder in the personal Dropbox is accepted and kept as the project
                // path; the file goes in the synced folder (the program uploads nothing itself).
                var folder = Path.Combine(root, "Site");
                Assert.Null(projects.ValidatePath(folder, Product.DorveTo));
                Assert.EndsWith("Site", kept);
                Directory.CreateDirectory(folder);
                var file = Path.Combine(folder, "Site.vs");
                File.WriteAllText(file, "project");

                // List: the file belongs to the account, and its folder's members (the owner) are read.
                Assert.Equal(root, dropbox.GetRootPathForLocalPath(file));
                var members = await dropbox.GetAccountFolders(DropboxAccountType.Personal, kept);
                Assert.Equal(session.Account.Email, ((IUserAccount)Assert.Single(members)).GetStorageUser().EmailAddress);

                // Open: neither view-only nor locked by another, so it opens for editing.
                var info = storage.GetStorageInfo(file);
                Assert.Equal(ProjectStorageType.DropboxPersonal, info.ProjectStorageType);
                Assert.False(dropbox.IsAccountValid(DropboxAccountType.Personal, info.LocalFileFullName));
                Assert.False(dropbox.IsAccountActive(DropboxAccountType.Personal, info.StorageFileRelativeToRootName));
                Assert.Equal("project", File.ReadAllText(info.LocalFileFullName));
            }
            finally
            {
                Environment.SetEnvironmentVariable("DROPBOX_STANDIN_FOLDER", null);
                Directory.Delete(root, true);
            }
        }
    }
}
