/*
 * Connects this program to Dropbox accounts through Dropbox.Api, keeping at most one team session
 * and one personal session, and answers sharing, permission and file-lock questions about folders
 * for them. GetConnectedPairAsync reconciles the held sessions with a list of access tokens.
 * GetConnectionFromClient then compares each session with the local sync app's settings files and
 * stores the root path, user folder and linked flag on the session. Later calls pick a session
 * with GetDropboxClient and usually pass it through IsDropboxClientMatchSyncSetting, which depends
 * on that stored state. Sign-in runs a PKCE OAuth flow: it opens the browser, and a local
 * HttpListener waits for two requests in a fixed order. ResetAccountAsync fills the per-session
 * permission dictionaries that the label and permission queries read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;
using Dropbox.Api;
using Dropbox.Api.Common;
using Dropbox.Api.Files;
using Dropbox.Api.Sharing;
using Dropbox.Api.Users;
using Newtonsoft.Json;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Collection;
using DorveTo.Core.Common.Toolkit.Validation;
using DorveTo.Core.Resources.L10N.Common;

/// <summary>
/// Every IDropboxService member is implemented explicitly, so the public operations are reachable
/// only through an IDropboxService reference; the private helpers below do the work.
/// </summary>
internal sealed class DropboxStorageService : IDropboxService
{
    /// <summary>
    /// Filled once by the static constructor through LoadCredentials. Its GetText() value is passed
    /// as the app key to each DropboxClient and to both PKCE OAuth calls, so sign-in and session
    /// creation depend on this load having worked.
    /// </summary>
    private static readonly AppCredentials DropboxAppName;
    // Built when the sign-in listens, so that the service can be made before then.
    private Uri _localListeningUriAuth => new Uri(StringResolver.ResolveString(-1973043064));
    /// <summary>
    /// The callback path that ListenOAuth2Result waits for. Like the auth URI, it is resolved again
    /// on every access; only its AbsolutePath is compared with incoming requests.
    /// </summary>
    private Uri _localListeningUriAuthCallback => new Uri(StringResolver.ResolveString(-1973043021));

    /// <summary>
    /// Session whose account has a team. GetConnectedPairAsync replaces or clears it;
    /// GetDropboxClient returns it for DropboxAccountType.Team.
    /// </summary>
    private DropboxSession _teamDropboxClient;
    /// <summary>
    /// Session for an account without a team, handled the same way as the team session but chosen
    /// for DropboxAccountType.Personal.
    /// </summary>
    private DropboxSession _personalDropboxClient;
    /// <summary>
    /// Listener of the sign-in in progress. It is kept in a field so that a later sign-in whose
    /// Start fails can stop it and take over the prefix; the finally block of that sign-in clears
    /// it.
    /// </summary>
    private HttpListener _httpListener;

    public DropboxStorageService()
    {
        // Each construction sets the process-wide ServicePointManager callback again, so it also
        // covers every other HttpWebRequest-based connection in the process, including the
        // WebRequestHandler used for Dropbox clients.
        SetCertificateValidation();
    }

    static DropboxStorageService()
    {
        // Runs once, before the first instance is made or a static member is used, so every
        // instance shares the same credentials.
        LoadCredentials(ref DropboxAppName);
    }

    /// <summary>
    /// Each entry in accounts is treated as an access token. A token equal (ignoring case) to a
    /// held session's token keeps that session; any other token builds a new session. Example: a
    /// team session holds token "T1" and accounts is ["t1", "P2"]. Then the team session is kept
    /// with IsTeamAccountUpdated false, "P2" becomes a new session, and that session's HasTeam
    /// decides which slot it fills.
    /// </summary>
    async Task<ConnectedDropboxConnectionsPair> IDropboxService.GetConnectedPairAsync(IEnumerable<string> accounts)
    {
        var pair = new ConnectedDropboxConnectionsPair();
        var dropboxClients = new List<DropboxSession>(2);
        var needTeam = false;
        var needPersonal = false;
        // Null entries are dropped here. Empty tokens still reach NewDropboxClientAsync, which
        // returns null for them.
        var supported = accounts.Where(a => a != null);

        // collect
        foreach (var account in supported)
        {
            // The team session is checked before the personal one, so a token matching both marks
            // only the team session as kept.
            if (_teamDropboxClient?.GetAccessToken() != null && _teamDropboxClient.GetAccessToken().ToLower() == account.ToLower())
            {
                needTeam = true;
                continue;
            }

            if (_personalDropboxClient?.GetAccessToken() != null && _personalDropboxClient.GetAccessToken().ToLower() == account.ToLower())
            {
                needPersonal = true;
                continue;
            }

            // A token that fails is logged and skipped, so the remaining tokens are still tried
            // and the pair is still returned.
            try
            {
                var client = await NewDropboxClientAsync(account);
                if (client != null)
                {
                    dropboxClients.Add(client);
                }
            }
            catch (Exception e)
            {
                ExceptionReporter.LogException(e, false);
            }
        }

        // update instance tree
        if (needTeam)
        {
            // A kept session still has its connection rebuilt, which reloads the sync-app paths
            // and linked flag stored on the session.
            pair.TeamAccount = GetConnectionFromClient(_teamDropboxClient);
            pair.IsTeamAccountUpdated = false;
        }
        else
        {
            // A held session that no listed token matched is dropped. The pair reports an update
            // only if a session existed before, so an empty slot that stays empty reads as
            // unchanged.
            if (_teamDropboxClient != null)
            {
                pair.IsTeamAccountUpdated = true;
            }

            _teamDropboxClient = null;
            pair.TeamAccount = null;
        }

        if (needPersonal)
        {
            pair.PersonalAccount = GetConnectionFromClient(_personalDropboxClient);
            pair.IsPersonalAccountUpdated = false;
        }
        else
        {
            if (_personalDropboxClient != null)
            {
                pair.IsPersonalAccountUpdated = true;
            }

            _personalDropboxClient = null;
            pair.PersonalAccount = null;
        }

        // update instance tree with new clients
        foreach (var client in dropboxClients)
        {
            // New sessions are sorted by HasTeam. If a new session lands in a slot that is still
            // occupied (a kept session or an earlier new one), the old session is disposed and
            // replaced, and the pair shows the newer connection.
            if (client.HasTeam())
            {
                _teamDropboxClient?.Dispose();
                _teamDropboxClient = client;
                pair.TeamAccount = GetConnectionFromClient(client);
                pair.IsTeamAccountUpdated = true;
            }
            else
            {
                _personalDropboxClient?.Dispose();
                _personalDropboxClient = client;
                pair.PersonalAccount = GetConnectionFromClient(client);
                pair.IsPersonalAccountUpdated = true;
            }
        }

        return pair;
    }

    /// <summary>
    /// Result is (refresh token or null, success flag) from the browser sign-in.
    /// </summary>
    Task<(string, bool)> IDropboxService.GetAccountStatusAsync(CancellationToken ct)
    {
        return GetDropboxSessionTokenFromOAuth(ct);
    }

    Task<ValidationMessage> IDropboxService.ValidateAccountAsync(DropboxAccountType type, string path, string email,
        AccessPermission permissions, string message, IEnumerable<Func<Task<bool>>> fillMissingData)
    {
        // The caller's path is converted to the Dropbox API form before any metadata or sharing
        // call.
        var relativePath = LocalDropboxPathHelper.GetRelativeToRootPathForRelativePathForDropboxApi(path);
        return ShareDropboxFolder(type, relativePath, email, permissions, message, fillMissingData);
    }

    /// <summary>
    /// Returns false when the session is unusable or the folder is not itself a shared folder.
    /// Otherwise it changes the given member's access level and returns true. It throws for an
    /// empty path or a non-folder, and errors from the API calls propagate.
    /// </summary>
    async Task<bool> IDropboxService.CheckAccessAsync(DropboxAccountType type, string dropboxPath, string email,
        AccessPermission permission)
    {
        var client = GetDropboxClient(type);
        if (!IsDropboxClientMatchSyncSetting(client))
        {
            return false;
        }
        if (string.IsNullOrEmpty(dropboxPath))
        {
            throw new Exception(StringResolver.ResolveString(-1973041474));
        }

        var dropboxApiPath = LocalDropboxPathHelper.GetRelativeToRootPathForRelativePathForDropboxApi(dropboxPath);
        var unInitMetadata = await client.GetClient().Files.GetMetadataAsync(dropboxApiPath);
        if (!unInitMetadata.IsFolder)
        {
            throw new Exception(StringResolver.ResolveString(-1973041639));
        }

        var metadata = unInitMetadata.AsFolder;
        // A folder that lies inside a shared parent but is not shared itself has no
        // SharedFolderId, so it returns false here instead of updating the parent's members.
        if (metadata.SharingInfo?.SharedFolderId == null)
        {
            return false;
        }

        await client.GetClient().Sharing.UpdateFolderMemberAsync(
            metadata.SharingInfo.SharedFolderId,
            new MemberSelector.Email(email),
            AccessMapping.ToAccessLevel(permission));

        return true;
    }

    Task<bool> IDropboxService.UnshareFolderAsync(DropboxAccountType type, string path, string email)
    {
        var relativePath = LocalDropboxPathHelper.GetRelativeToRootPathForRelativePathForDropboxApi(path);
        return UnshareDropboxFolderForUser(type, relativePath, email);
    }

    async Task<(StorageAccessRequest, string)> IDropboxService.GetAccountTokenAsync(DropboxAccountType type, string path)
    {
        var client = GetDropboxClient(type);
        // The user folder is read before the usability check, so the early return still carries
        // it, or null when no session exists for the type.
        var personalPath = client?.GetUserName();
        if (!IsDropboxClientMatchSyncSetting(client))
        {
            return (null, personalPath);
        }
        if (string.IsNullOrEmpty(path))
        {
            throw new Exception(StringResolver.ResolveString(-1973042068));
        }

        var relativePath = LocalDropboxPathHelper.GetRelativeToRootPathForRelativePathForDropboxApi(path);
        var metadata = await client.GetClient().Files.GetMetadataAsync(relativePath);
        if (!metadata.IsFolder)
        {
            throw new Exception(StringResolver.ResolveString(-1973041725) + relativePath + StringResolver.ResolveString(-1973041670));
        }

        // Combines the folder's member list, own access level and invite rights into one request
        // object for the caller.
        return (await GetDropboxSharingInfo(client, metadata.AsFolder), personalPath);
    }

    async Task<IReadOnlyCollection<AccessRule>> IDropboxService.GetAccountFolders(DropboxAccountType type, string path)
    {
        var client = GetDropboxClient(type);
        if (!IsDropboxClientMatchSyncSetting(client))
        {
            return null;
        }
        if (string.IsNullOrEmpty(path))
        {
            throw new Exception(StringResolver.ResolveString(-1973041748));
        }

        var relativePath = LocalDropboxPathHelper.GetRelativeToRootPathForRelativePathForDropboxApi(path);
        var metadata = await client.GetClient().Files.GetMetadataAsync(relativePath);
        if (!metadata.IsFolder)
        {
            throw new Exception(StringResolver.ResolveString(-1973041916) + relativePath + StringResolver.ResolveString(-1973041670));
        }

        // This overload falls back to the parent shared folder, or to the account owner alone when
        // the folder is not shared at all.
        return await GetFolderMembersAsync(client, metadata.AsFolder.SharingInfo);
    }

    AccessPermission? IDropboxService.GetAccessPermission(DropboxAccountType type, string path)
    {
        // The dictionary belongs to the session and is rebuilt by ResetAccountAsync with
        // lowercased full paths; a path missing from it counts as Owner.
        var permissions = GetDropboxClient(type).GetAccessPermissions();
        var lowerPath = path.ToLower();
        if (!permissions.ContainsKey(lowerPath))
        {
            return AccessPermission.Owner;
        }

        return permissions[lowerPath];
    }

    string IDropboxService.GetRootPathForLocalPath(string path)
    {
        // The team session is checked first, so a path inside both roots reports the team root.
        // The result is the stored root path, or null when neither root contains the path.
        if (LocalDropboxPathHelper.PathIsInRootDirectory(_teamDropboxClient?.GetAccountId(), path))
        {
            return _teamDropboxClient.GetAccountId();
        }

        if (LocalDropboxPathHelper.PathIsInRootDirectory(_personalDropboxClient?.GetAccountId(), path))
        {
            return _personalDropboxClient.GetAccountId();
        }

        return null;
    }

    /// <summary>
    /// Returns true only when the recorded permission for the lowercased path is View; unknown
    /// paths give false.
    /// </summary>
    bool IDropboxService.IsAccountValid(DropboxAccountType type, string path)
    {
        var permissions = GetDropboxClient(type).GetAccessPermissions();
        var lowerPath = path.ToLower();
        var isViewOnly = false;
        if (permissions.ContainsKey(lowerPath))
        {
            isViewOnly = permissions[lowerPath] == AccessPermission.View;
        }

        return isViewOnly;
    }

    /// <summary>
    /// Asks Dropbox for the lock on one file. The result is true only when another account holds a
    /// single-user lock on it. A missing entry, a failed entry, no lock, or a lock held by this
    /// account all give false.
    /// </summary>
    bool IDropboxService.IsAccountActive(DropboxAccountType type, string path)
    {
        var client = GetDropboxClient(type);
        if (path == null)
        {
            return false;
        }

        var relativePath = LocalDropboxPathHelper.GetRelativeToRootPathForRelativePathForDropboxApi(path);
        var trackers = new List<LockFileArg>()
        {
            new LockFileArg(relativePath)
        };
        var lockResult = client.GetClient().Files.GetFileLockBatchAsync(trackers).Result;
        if (lockResult.Entries.Count == 0)
        {
            return false;
        }

        // Each link in this chain is null-conditional, so a failed entry or a lock of another kind
        // yields null instead of throwing.
        var lockHolder = lockResult.Entries[0].AsSuccess?.Value?.Lock?.Content?.AsSingleUser?.Value?.LockHolderAccountId;
        if (string.IsNullOrEmpty(lockHolder) || lockHolder == client.Account.AccountId)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns an empty string when the path can host a project for this account, otherwise the
    /// first message that applies. The order is: session not linked, then path outside the sync
    /// root, then folder recorded as view-only.
    /// </summary>
    string IDropboxService.GetAccountLabel(DropboxAccountType type, string path)
    {
        string rootPath;
        string personalPath;
        bool matchesSync;
        IDictionary<string, AccessPermission> permittedSubfiles;
        switch (type)
        {
            case DropboxAccountType.Team:
                rootPath = _teamDropboxClient?.GetAccountId();
                personalPath = _teamDropboxClient?.GetUserName();
                // A missing session gives false here, and that returns before the dictionary is
                // read below, so permittedSubfiles is only used when a session exists.
                matchesSync = _teamDropboxClient?.IsLinked() ?? false;
                permittedSubfiles = _teamDropboxClient?.GetSharedPermissions();
                break;
            case DropboxAccountType.Personal:
                rootPath = _personalDropboxClient?.GetAccountId();
                personalPath = _personalDropboxClient?.GetUserName();
                matchesSync = _personalDropboxClient?.IsLinked() ?? false;
                permittedSubfiles = _personalDropboxClient?.GetSharedPermissions();
                break;
            default:
                throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973041271), type, null);
        }

        var error = string.Empty;
        if (!matchesSync)
        {
            error = StringResolver.ResolveString(-1973041252);
            return error;
        }

        // When the root and the user folder are the same path (the personal case, or a business
        // account with no separate root), the sub-path check is called with true. Otherwise it is
        // called with false, and a path equal to the root gets the top-level warning instead of
        // the general one.
        if (PathHelper.PathEquals(rootPath, personalPath))
        {
            if (!PathHelper.IsSubPathOf(path, rootPath, true))
            {
                error = StringResolver.ResolveString(-1973041332);
                return error;
            }
        }
        else if (!PathHelper.IsSubPathOf(path, rootPath, false))
        {
            error = PathHelper.PathEquals(path, rootPath)
                ? MessageResources.NewProject_DropboxProjectLocationTopLevelWarning
                : StringResolver.ResolveString(-1973041332);
            return error;
        }

        var lowerPath = path.ToLower();
        // Uses the folder-level statuses dictionary, filled by ResetAccountAsync for shared
        // folders this account does not own.
        if (permittedSubfiles.ContainsKey(lowerPath) && permittedSubfiles[lowerPath] == AccessPermission.View)
        {
            error = MessageResources.NewProject_NoPermissionInFolderWarning;
        }

        return error;
    }

    /// <summary>
    /// Rebuilds the session's two permission dictionaries in place from every shared folder the
    /// account can see. Folders are recorded in the statuses dictionary and the files directly
    /// inside them in the permissions dictionary. Because the dictionaries are cleared first, paths
    /// that are no longer shared lose their entries.
    /// </summary>
    async Task IDropboxService.ResetAccountAsync(DropboxAccountType type)
    {
        DropboxClient client = null;
        string teamId;
        string rootPath = null;
        IDictionary<string, AccessPermission> permissions;
        IDictionary<string, AccessPermission> statuses;
        switch (type)
        {
            case DropboxAccountType.Team:
                client = _teamDropboxClient?.GetClient();
                teamId = _teamDropboxClient?.Account?.Team?.Id;
                rootPath = _teamDropboxClient?.GetAccountId();
                permissions = _teamDropboxClient?.GetAccessPermissions();
                statuses = _teamDropboxClient?.GetSharedPermissions();
                break;
            case DropboxAccountType.Personal:
                client = _personalDropboxClient?.GetClient();
                teamId = _personalDropboxClient?.Account?.Team?.Id;
                rootPath = _personalDropboxClient?.GetAccountId();
                permissions = _personalDropboxClient?.GetAccessPermissions();
                statuses = _personalDropboxClient?.GetSharedPermissions();
                break;
            default:
                throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973041872), type, null);
        }

        // Only the client is checked; the other values come from the same session, so they are
        // null only when the client is too.
        if (client == null)
        {
            throw new Exception(string.Format(StringResolver.ResolveString(-1973041463), type));
        }

        // Reads pages of up to 1000 folders and follows the cursor until Dropbox returns none, so
        // entries holds the full list before anything is changed.
        var cursor = await client.Sharing.ListFoldersAsync(1000);
        var entries = new List<SharedFolderMetadata>();
        entries.AddRange(cursor.Entries);
        while (cursor.Cursor != null)
        {
            cursor = await client.Sharing.ListFoldersContinueAsync(cursor.Cursor);
            entries.AddRange(cursor.Entries);
        }

        // The dictionaries are cleared only after listing has finished, so a failed listing call
        // leaves the old values in place.
        permissions.Clear();
        statuses.Clear();
        foreach (var entry in entries)
        {
            var path = entry.PathLower;
            if (path == null)
            {
                continue;
            }

            var replacedPath = LocalDropboxPathHelper.GetDropboxRelativeToRootPathForRelativePathForDisplay(path);
            // Maps the Dropbox path onto the local sync root. Shared folders that are not present
            // on disk are skipped.
            var namespacePath = LocalDropboxPathHelper.GetLocalPathForRelativeToRootPath_RAW(rootPath, replacedPath);
            if (!Directory.Exists(namespacePath))
            {
                continue;
            }

            var convertedTeamAccessLevel = AccessMapping.ToPermission(entry.AccessType);
            // Owned folders are never recorded, so lookups for them fall back to Owner. Non-owned
            // folders inside or of a team folder are recorded only when the owning team is known
            // and differs from this account's team. All other non-owned folders are always
            // recorded. Example: a viewer share of a personal folder "/a" gives
            // statuses["<root>\a"] = View.
            if (convertedTeamAccessLevel != AccessPermission.Owner)
            {
                var hasUpdate = false;
                if (entry.IsInsideTeamFolder || entry.IsTeamFolder)
                {
                    if (entry.OwnerTeam != null && entry.OwnerTeam.Id != teamId)
                    {
                        hasUpdate = true;
                    }
                }
                else
                {
                    hasUpdate = true;
                }

                if (hasUpdate)
                {
                    var lowerNamespacePath = namespacePath.ToLower();
                    if (statuses.ContainsKey(lowerNamespacePath))
                    {
                        statuses[lowerNamespacePath] = convertedTeamAccessLevel;
                    }
                    else
                    {
                        statuses.Add(lowerNamespacePath, convertedTeamAccessLevel);
                    }

                    // Without a SearchOption, EnumerateFiles lists only the folder's top level, so
                    // files in subfolders get no entry here.
                    var subfiles = Directory.EnumerateFiles(namespacePath, StringResolver.ResolveString(-1973041491)).ToList();
                    if (subfiles.Any())
                    {
                        foreach (var subfile in subfiles)
                        {
                            var lowerSubfile = subfile.ToLower();
                            // A file path already present as a folder status is updated there; any
                            // other file goes into permissions. A file seen twice across entries
                            // would make Add throw.
                            if (statuses.ContainsKey(lowerSubfile))
                            {
                                statuses[lowerSubfile] = convertedTeamAccessLevel;
                            }
                            else
                            {
                                permissions.Add(lowerSubfile, convertedTeamAccessLevel);
                            }
                        }
                    }
                }
            }
        }
    }

    bool IDropboxService.HasLinkedAccount()
    {
        // Reports whether the sync app's folder exists, not whether an API session exists.
        return IsSyncAppInstalled();
    }

    bool IDropboxService.IsSyncEnabled()
    {
        // True when the sync app's settings file is found under either environment-variable
        // folder.
        return IsSyncAppLoggedIn();
    }

    /// <summary>
    /// Serves a page from the application's base directory. Only the file name of webResourcePath
    /// is used, so any directory part is ignored. Closing the output stream ends the response for
    /// the browser; OpenRead throws if the file is missing.
    /// </summary>
    private static async Task ReturnResponseWithContent(HttpListenerResponse httpListenerResponse, string webResourcePath)
    {
        httpListenerResponse.ContentType = StringResolver.ResolveString(-1973042469);
        var resourcePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(webResourcePath));
        using (var fs = File.OpenRead(resourcePath))
        {
            await fs.CopyToAsync(httpListenerResponse.OutputStream);
        }
        httpListenerResponse.OutputStream.Close();

        await Task.Yield();
    }

    private static void SetCertificateValidation()
    {
        ServicePointManager.ServerCertificateValidationCallback =
            (sender, certificate, chain, errors) =>
            {
                // Certificates whose subject does not contain the resolved text get the normal
                // rule: accept only when there are no policy errors.
                if (!StringExtensions2.ContainsText(certificate.Subject, StringResolver.ResolveString(-1973043096), StringComparison.OrdinalIgnoreCase))
                {
                    return errors == SslPolicyErrors.None;
                }

                if (errors != SslPolicyErrors.None)
                {
                    return false;
                }

                // The last chain element is the root. For matching subjects, the chain must have
                // no policy errors and its root public key must also be one that DropboxCertHelper
                // recognises.
                return DropboxCertHelper.IsKnownRootCertPublicKey(chain.ChainElements[chain.ChainElements.Count - 1].Certificate.GetPublicKeyString());
            };
    }

    private static bool IsSyncAppInstalled()
    {
        // The same subfolder is looked for under two environment-variable folders in turn; an
        // unset or empty variable is skipped.
        var path = Environment.GetEnvironmentVariable(StringResolver.ResolveString(-1973041408));
        if (!string.IsNullOrEmpty(path))
        {
            if (Directory.Exists(Path.Combine(path, StringResolver.ResolveString(-1973041377))))
            {
                return true;
            }
        }

        path = Environment.GetEnvironmentVariable(StringResolver.ResolveString(-1973041375));
        if (!string.IsNullOrEmpty(path))
        {
            if (Directory.Exists(Path.Combine(path, StringResolver.ResolveString(-1973041377))))
            {
                return true;
            }
        }

        return false;
    }

    private static bool IsSyncAppLoggedIn()
    {
        return GetHostDbPath() != null;
    }

    private static string GetHostDbPath()
    {
        // The same two environment variables as IsSyncAppInstalled are tried in the same order,
        // and the first existing file wins.
        var dbFile = StringResolver.ResolveString(-1973041357);
        var dbPath = Path.Combine(Environment.GetEnvironmentVariable(StringResolver.ResolveString(-1973041408)), dbFile);
        if (File.Exists(dbPath))
        {
            return dbPath;
        }

        dbPath = Path.Combine(Environment.GetEnvironmentVariable(StringResolver.ResolveString(-1973041375)), dbFile);
        if (File.Exists(dbPath))
        {
            return dbPath;
        }

        return null;
    }

    /// <summary>
    /// Returns the sync root and the user folder from the sync app's settings JSON, or (null, null)
    /// when the settings file is missing. The API account type selects a subscription text. The
    /// Business section is used if its Subscription_Type matches, else the Personal section; each
    /// value is lowered and trimmed before comparing, while the resolved text is used as is.
    /// </summary>
    private static (string, string) GetDropboxPathFromAccountType(Dropbox.Api.UsersCommon.AccountType accountType)
    {
        var settingsPath = GetHostDbPath();
        if (settingsPath == null)
        {
            return (null, null);
        }

        var subscriptionType = string.Empty;
        if (accountType.IsBasic)
        {
            subscriptionType = StringResolver.ResolveString(-1973045045);
        }
        else if (accountType.IsBusiness)
        {
            subscriptionType = StringResolver.ResolveString(-1973045025);
        }
        else if (accountType.IsPro)
        {
            subscriptionType = StringResolver.ResolveString(-1973045010);
        }

        string root = null;
        string path = null;
        var info = JsonConvert.DeserializeObject<AccountSettings>(File.ReadAllText(settingsPath));
        if (info != null)
        {
            if ((info.Business?.Subscription_Type ?? string.Empty).ToLower().Trim() == subscriptionType)
            {
                root = info.Business?.Root_Path;
                path = info.Business?.Path;

                // A business section without Root_Path uses its Path as the root, so root and user
                // folder coincide, which GetAccountLabel treats like a personal account.
                if (string.IsNullOrEmpty(root))
                {
                    root = path;
                }
            }
            else if ((info.Personal?.Subscription_Type ?? string.Empty).ToLower().Trim() == subscriptionType)
            {
                // For a personal section both values are the same path.
                root = info.Personal?.Path;
                path = info.Personal?.Path;
            }
        }

        return (root, path);
    }

    private static bool IsDropboxClientMatchSyncSetting(DropboxSession client)
    {
        // Account id, user name and linked flag are set only by GetConnectionFromClient, so a
        // session that has not been through it fails this check.
        return client != null
            && client.IsLinked()
            && client.GetAccountId() != null
            && client.GetUserName() != null
            && client.GetClient() != null;
    }

    private DropboxSession GetDropboxClient(DropboxAccountType type)
    {
        switch (type)
        {
            case DropboxAccountType.Team:
                return _teamDropboxClient;
            case DropboxAccountType.Personal:
                return _personalDropboxClient;
            default:
                throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973045004), type, null);
        }
    }

    /// <summary>
    /// Shares the folder and waits for the result. The legacy mode passes an Owner ACL update
    /// policy. An asynchronous job is polled once a second until it completes, and a failed job
    /// throws. If the launch is neither complete nor a job, the result is null.
    /// </summary>
    private async Task<SharedFolderMetadata> ShareDropboxFolderWithPermissionsAsync(
        DropboxSession client, string path, bool useLegacyShare)
    {
        ShareFolderLaunch launch;
        if (useLegacyShare)
        {
            launch = await client.GetClient().Sharing.ShareFolderAsync(path, AclUpdatePolicy.Owner.Instance);
        }
        else
        {
            launch = await client.GetClient().Sharing.ShareFolderAsync(path);
        }

        SharedFolderMetadata metadata = null;
        if (launch.IsComplete)
        {
            metadata = launch.AsComplete.Value;
        }

        if (launch.IsAsyncJobId)
        {
            var jobStatus = await client.GetClient().Sharing.CheckShareJobStatusAsync(launch.AsAsyncJobId.Value);
            while (!jobStatus.IsComplete)
            {
                if (jobStatus.IsFailed)
                {
                    throw new Exception(string.Format(StringResolver.ResolveString(-1973042106), jobStatus.AsFailed.Value));
                }

                await Task.Delay(1000);
                jobStatus = await client.GetClient().Sharing.CheckShareJobStatusAsync(launch.AsAsyncJobId.Value);
            }

            metadata = jobStatus.AsComplete.Value;
        }

        return metadata;
    }

    /// <returns>null if the token is not obtained correctly</returns>
    private static async Task<DropboxSession> NewDropboxClientAsync(string accessToken)
    {
        if (string.IsNullOrEmpty(accessToken))
        {
            return null;
        }

        // Reads or writes stall out after 10 seconds, while a whole request may take up to 20
        // minutes.
        var httpClient = new HttpClient(new WebRequestHandler()
        {
            ReadWriteTimeout = 10000,
        });
        httpClient.Timeout = TimeSpan.FromMinutes(20.0);

        DropboxClient client = null;
        try
        {
            var dropboxClientConfig = new DropboxClientConfig(StringResolver.ResolveString(-1973042715))
            {
                HttpClient = httpClient
            };
            client = new DropboxClient(
                accessToken,
                DropboxAppName.GetText(),
                dropboxClientConfig);
        }
        catch (HttpException e)
        {
            client?.Dispose();
            ExceptionReporter.LogError(new Exception(
                StringResolver.ResolveString(-1973042810) + StringResolver.ResolveString(-1973042757),
                e), false);

            return null;
        }

        FullAccount account;
        try
        {
            // Fetching the current account is what validates the token; any failure disposes the
            // client and returns null.
            account = await client.Users.GetCurrentAccountAsync();
        }
        catch (Exception e)
        {
            client.Dispose();
            ExceptionReporter.LogError(new Exception(
                StringResolver.ResolveString(-1973042810) + StringResolver.ResolveString(-1973042836),
                e), false);

            return null;
        }

        // For team accounts, calls are rebound to the team's root namespace. If that throws, the
        // error is logged and the client without the path root is kept.
        if (account.RootInfo.IsTeam)
        {
            // Select team folder as root
            try
            {
                client = client.WithPathRoot(new PathRoot.Root(account.RootInfo.RootNamespaceId));
            }
            catch (PathRootException e)
            {
                ExceptionReporter.LogError(new Exception(
                    string.Format(StringResolver.ResolveString(-1973042919), e.ErrorResponse.AsInvalidRoot.Value),
                    e), false);
            }
        }

        // The session gets its account, client and token here; the root path, user name and linked
        // flag stay unset until GetConnectionFromClient runs.
        var dropboxClient = new DropboxSession();
        dropboxClient.Account = account;
        dropboxClient.SetClient(client);
        dropboxClient.SetAccessToken(accessToken);
        return dropboxClient;
    }

    /// <summary>
    /// Runs the browser sign-in and returns (refresh token, success). The listener must first
    /// receive a request on the auth path, which gets a page, and then one on the callback path,
    /// which carries the redirect URI. Cancellation or any error gives (null, false); a failed code
    /// exchange gives (null, true).
    /// </summary>
    private async Task<(string, bool)> GetDropboxSessionTokenFromOAuth(CancellationToken ct)
    {
        string token = null;
        var success = true;
        HttpListenerResponse httpListenerResponse = null;
        var httpListener = new HttpListener();
        try
        {
            try
            {
                httpListener.Prefixes.Add(StringResolver.ResolveString(-1973043079));
                var alreadyListening = false;
                try
                {
                    // A failed Start is taken to mean an earlier sign-in of this instance still
                    // holds the prefix. That listener is stopped and closed, and after a 1.5
                    // second pause one retry is made; a second failure goes to the catch below.
                    httpListener.Start();
                }
                catch
                {
                    alreadyListening = true;
                }

                if (alreadyListening)
                {
                    // Already listening, close it
                    _httpListener?.Stop();
                    _httpListener?.Close();
                    _httpListener = null;
                    await Task.Delay(1500);
                    httpListener = new HttpListener();
                    httpListener.Prefixes.Add(StringResolver.ResolveString(-1973043079));
                    httpListener.Start();
                }

                _httpListener = httpListener;

                // send Oauth request through default browser
                var state = Guid.NewGuid().ToString(StringResolver.ResolveString(-1973308289));
                // The same PKCEOAuthFlow instance is used for the authorize URI and the code
                // exchange, because it keeps the code verifier between the two calls.
                PKCEOAuthFlow pkceOauth = new PKCEOAuthFlow();
                Process.Start(pkceOauth.GetAuthorizeUri(
                    OAuthResponseType.Code,
                    DropboxAppName.GetText(),
                    _localListeningUriAuth.ToString(),
                    state,
                    tokenAccessType: TokenAccessType.Offline).ToString());

                await ListenCallback(httpListener, ct);

                var requestPayload = await ListenOAuth2Result(httpListener, ct);
                var redirectUri = requestPayload.Item1;
                var httpListenerContext = requestPayload.Item2;
                httpListenerResponse = httpListenerContext.Response;

                OAuth2Response oauth2response = null;
                try
                {
                    // Exchange errors are swallowed so the browser still gets the final page; the
                    // token then stays null while success stays true.
                    oauth2response = await pkceOauth.ProcessCodeFlowAsync(redirectUri, DropboxAppName.GetText(),
                        _localListeningUriAuth.ToString(), state);
                }
                catch (Exception)
                {
                }

                await ReturnResponseWithContent(httpListenerResponse, StringResolver.ResolveString(-1973043173));

                token = oauth2response?.RefreshToken;
            }
            catch (Exception e)
            {
                // Cancellation, which GetContextAsync reports as TaskCanceledException, is not
                // logged. Any response already taken from the callback request is still answered.
                if (!(e is TaskCanceledException))
                {
                    ExceptionReporter.LogError(e, false);
                }

                if (httpListenerResponse != null)
                {
                    await ReturnResponseWithContent(httpListenerResponse, StringResolver.ResolveString(-1973043173));
                }

                token = null;
                success = false;
            }
        }
        finally
        {
            // Runs on every path, so the prefix is released after each attempt and no listener is
            // left in the field.
            _httpListener?.Stop();
            _httpListener = null;
            httpListener.Close();
        }

        return (token, success);
    }

    /// <summary>
    /// Builds the connection shown to the caller and, as a side effect, stores the sync root, user
    /// folder and linked flag on the session. The usability checks used by the sharing methods
    /// depend on these values. The connection error is the first that applies: sync app missing,
    /// then no account in the sync app, then mismatch between the API account and the sync
    /// settings.
    /// </summary>
    private static DropboxConnection GetConnectionFromClient(DropboxSession client)
    {
        if (client == null)
        {
            return null;
        }

        var (rootPath, personalPath) = GetDropboxPathFromAccountType(client.Account.AccountType);
        var clientMatchesSyncConfig = DropboxAppClientMatchesSyncSettings(client.GetClient(), client.Account, rootPath, personalPath);

        // Check errors
        DropboxConnectionError? connectionError = null;
        if (!IsSyncAppInstalled())
        {
            connectionError = DropboxConnectionError.SyncAppNotInstalled;
        }
        else if (!IsSyncAppLoggedIn())
        {
            connectionError = DropboxConnectionError.NoAccountSignedInToSyncApp;
        }
        else if (!clientMatchesSyncConfig)
        {
            connectionError = DropboxConnectionError.AccountNotSignedInToDropboxApp;
        }

        var dropboxAccountType = client.HasTeam() ? DropboxAccountType.Team : DropboxAccountType.Personal;
        // Team sessions are labelled with the team name plus a suffix. Personal sessions get the
        // localized Personal word wrapped in two resolved texts.
        var clientName = client.HasTeam()
            ? client.Account.Team.Name + StringResolver.ResolveString(-1973045109)
            : StringResolver.ResolveString(-1973044997) + StringResources.Personal + StringResolver.ResolveString(-1973322067);
        var relativePath = LocalDropboxPathHelper.GetRelativeToRootPathForLocalPath_RAW(rootPath, personalPath);

        client.SetAccountId(rootPath);
        client.SetUserName(personalPath);
        client.SetLinked(clientMatchesSyncConfig);

        return new DropboxConnection(
            client.GetAccessToken(),
            client.Account.Email,
            dropboxAccountType,
            clientName,
            rootPath,
            relativePath,
            connectionError,
            client.Account.IsPaired);
    }

    private async Task ListenCallback(HttpListener httpListener, CancellationToken ct)
    {
        var context = await GetContextAsync(httpListener, ct);
        // Requests on other paths are skipped, and the loop keeps waiting until the auth path is
        // hit or the token is cancelled.
        while (context.Request.Url.AbsolutePath != _localListeningUriAuth.AbsolutePath)
        {
            context = await GetContextAsync(httpListener, ct);
        }

        await ReturnResponseWithContent(context.Response, StringResolver.ResolveString(-1973042732));
    }

    /// <summary>
    /// Waits for the callback path and parses the full redirect URI from one query parameter. The
    /// context is returned with its response still open, so the caller must answer it.
    /// </summary>
    private async Task<(Uri, HttpListenerContext)> ListenOAuth2Result(HttpListener httpListener, CancellationToken ct)
    {
        var context = await GetContextAsync(httpListener, ct);
        while (context.Request.Url.AbsolutePath != _localListeningUriAuthCallback.AbsolutePath)
        {
            context = await GetContextAsync(httpListener, ct);
        }

        return (new Uri(context.Request.QueryString[StringResolver.ResolveString(-1973043140)]), context);
    }

    private static async Task<HttpListenerContext> GetContextAsync(HttpListener httpListener, CancellationToken ct)
    {
        var contextTask = httpListener.GetContextAsync();
        // Races the listener against cancellation; on cancellation the pending GetContextAsync is
        // left running and TaskCanceledException is thrown.
        if (await Task.WhenAny(contextTask, TaskHelper.WhenCancelled(ct)) != contextTask)
        {
            throw new TaskCanceledException();
        }

        // The task has already completed at this point, so Result does not wait.
        return contextTask.Result;
    }

    /// <summary>
    /// True only when the sync root's namespace id equals the API account's root namespace id. When
    /// the user folder differs from the root, its folder name, lowercased, must also equal the
    /// given name, a resolved separator and the surname, lowercased. Any missing input or exception
    /// gives false.
    /// </summary>
    private static bool DropboxAppClientMatchesSyncSettings(
        DropboxClient client, FullAccount account, string syncRoot, string syncPersonal)
    {
        if (client == null || account == null || string.IsNullOrEmpty(syncRoot))
        {
            return false;
        }

        try
        {
            if (GetDropboxNamespaceId(syncRoot) != account.RootInfo.RootNamespaceId)
            {
                return false;
            }

            if (syncPersonal != syncRoot)
            {
                var prefixFolderName = Path.GetFileName(syncPersonal)?.ToLower();
                var personalNameFolder = (account.Name.GivenName + StringResolver.ResolveString(-1973307195) + account.Name.Surname).ToLower();
                if (prefixFolderName != personalNameFolder)
                {
                    return false;
                }
            }
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Reads a flat key/value file in the sync root. The outer braces are trimmed, a resolved
    /// substring is removed, and the text is split on commas and then on colons. The trimmed value
    /// of the first pair whose key matches is returned, for example "12" from the piece "k: 12". A
    /// missing file, no match or any error gives null.
    /// </summary>
    private static string GetDropboxNamespaceId(string rootPath)
    {
        try
        {
            var namespacesHostDbTextPath = Path.Combine(rootPath, StringResolver.ResolveString(-1973028718));
            if (!File.Exists(namespacesHostDbTextPath))
            {
                return null;
            }

            var words = File.ReadAllText(namespacesHostDbTextPath).Trim(new char[]{'{', '}'}).Replace(StringResolver.ResolveString(-1973410240), string.Empty).Split(',');

            for (var i = 0; i < words.Length; ++i)
            {
                var pair = words[i].Split(':');
                if (pair[0].Trim() != StringResolver.ResolveString(-1973028677))
                {
                    continue;
                }

                return pair[1].Trim();
            }
        }
        catch (Exception)
        { }

        return null;
    }

    /// <summary>
    /// Recursively checks that every file and folder under filePath, apart from the skipped names,
    /// is in projectFolderContents. The set must hold lowercased full paths. The first missing
    /// entry returns false, and both files and subfolders must be listed before descending into a
    /// folder.
    /// </summary>
    private bool CheckFolderAndFiles(HashSet<string> projectFolderContents, string filePath)
    {
        var subFilesAndFoldersInRoot = Directory.GetDirectories(filePath);
        var filesInRoot = Directory.GetFiles(filePath);

        foreach (var file in filesInRoot)
        {
            if (file.EndsWith(StringResolver.ResolveString(-1973045094)) || file.EndsWith(StringResolver.ResolveString(-1973028718)))
            {
                continue;
            }

            var lower = file.ToLower();
            if (!projectFolderContents.Contains(lower))
            {
                return false;
            }
        }

        foreach (var folder in subFilesAndFoldersInRoot)
        {
            if (folder.EndsWith(StringResolver.ResolveString(-1973045080)))
            {
                continue;
            }

            var lower = folder.ToLower();

            if (!projectFolderContents.Contains(lower))
            {
                return false;
            }

            if (!CheckFolderAndFiles(projectFolderContents, folder))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns null when the share succeeds or a fillMissingData callback returns false; otherwise
    /// it returns a warning. Checks run in order: usable session, path, folder metadata, sharing
    /// with oneself, then the callbacks one at a time. After that the folder is shared if needed
    /// and the member is added.
    /// </summary>
    private async Task<ValidationMessage> ShareDropboxFolder(DropboxAccountType type, string dropboxPath, string email,
        AccessPermission permissions, string message, IEnumerable<Func<Task<bool>>> fillMissingData)
    {
        var client = GetDropboxClient(type);
        if (!IsDropboxClientMatchSyncSetting(client))
        {
            return ValidationMessage.CreateWarningMessage(StringResolver.ResolveString(-1973042187));
        }
        if (string.IsNullOrEmpty(dropboxPath))
        {
            throw new Exception(StringResolver.ResolveString(-1973042275));
        }

        Metadata unInitMetadata;
        try
        {
            unInitMetadata = await client.GetClient().Files.GetMetadataAsync(dropboxPath);
            if (!unInitMetadata.IsFolder)
            {
                throw new Exception(StringResolver.ResolveString(-1973042325));
            }
        }
        catch (Exception)
        {
            return ValidationMessage.CreateWarningMessage(StringResolver.ResolveString(-1973041970), MessageResources.ShareProject_ShareError, StringResources.Error);
        }

        // The comparison ignores case, so the account's own email in any casing is refused.
        if (string.Equals(email, client.Account.Email, StringComparison.OrdinalIgnoreCase))
        {
            return ValidationMessage.CreateWarningMessage(MessageResources.ShareFolder_CannotShareWithYourself);
        }

        // The callbacks run one after another and stop at the first false, so later callbacks and
        // the share itself are skipped.
        foreach (var func in fillMissingData)
        {
            if (!await func())
            {
                return null;
            }
        }

        try
        {
            var metadata = unInitMetadata.AsFolder;
            var sharingInfo = metadata.SharingInfo;
            string sharedFolderId;
            if (sharingInfo?.SharedFolderId != null)
            {
                // Only users and invitees are compared; group entries are not IUserAccount and are
                // ignored.
                var listFolderMemberResult = await GetFolderMembersAsync(client, metadata.SharingInfo.SharedFolderId);
                var memberEmails = listFolderMemberResult.OfType<IUserAccount>().Select(member => member.GetStorageUser().EmailAddress);
                if (EnumerableExtensions.Contains(memberEmails, email, StringComparison.OrdinalIgnoreCase))
                {
                    return ValidationMessage.CreateWarningMessage(string.Format(MessageResources.ShareFolder_HasAccessAlready, email));
                }

                sharedFolderId = sharingInfo.SharedFolderId;
            }
            else
            {
                // A folder not already inside a shared parent uses the legacy share with the Owner
                // ACL policy; a nested folder uses the default share.
                var useLegacyShare = sharingInfo?.ParentSharedFolderId == null;
                var sharedFolder = await ShareDropboxFolderWithPermissionsAsync(client, dropboxPath, useLegacyShare);
                sharedFolderId = sharedFolder.SharedFolderId;
            }

            await client.GetClient().Sharing.AddFolderMemberAsync(
                sharedFolderId,
                new List<AddMember>{ new AddMember(new MemberSelector.Email(email), AccessMapping.ToAccessLevel(permissions)) },
                false,
                message);
        }
        catch (ApiException<AddFolderMemberError> ee)
        {
            var error = ee.ErrorResponse;
            // Only the no-permission and outside-team errors get their own messages; every other
            // add-member error gets the general share error.
            if (error.IsNoPermission)
            {
                return ValidationMessage.CreateWarningMessage(StringResolver.ResolveString(-1973041956),
                    MessageResources.ShareFolder_NoPermission, StringResources.NoPermission);
            }

            if (error.IsCantShareOutsideTeam)
            {
                return ValidationMessage.CreateWarningMessage(StringResolver.ResolveString(-1973041943),
                    MessageResources.ShareFolder_CannotShareOutsideTeam, StringResolver.ResolveString(-1973042038));
            }

            return ValidationMessage.CreateWarningMessage(StringResolver.ResolveString(-1973042006),
                MessageResources.ShareProject_ShareError, StringResources.Error);
        }
        catch (Exception)
        {
            return ValidationMessage.CreateWarningMessage(StringResolver.ResolveString(-1973042006), MessageResources.ShareProject_ShareError, StringResources.Error);
        }

        return null;
    }

    /// <summary>
    /// Removes every user or invitee entry whose email matches, ignoring case, and returns whether
    /// any matched. An unusable session or a failed removal job returns false. An empty path, a
    /// non-folder, or a folder that is not itself shared throws.
    /// </summary>
    private async Task<bool> UnshareDropboxFolderForUser(DropboxAccountType type, string path, string email)
    {
        var client = GetDropboxClient(type);
        if (!IsDropboxClientMatchSyncSetting(client))
        {
            return false;
        }
        if (string.IsNullOrEmpty(path))
        {
            throw new Exception(StringResolver.ResolveString(-1973042453));
        }

        var metadata = await client.GetClient().Files.GetMetadataAsync(path);
        if (!metadata.IsFolder)
        {
            throw new Exception(StringResolver.ResolveString(-1973042612));
        }

        var sharingInfo = metadata.AsFolder.SharingInfo;
        if (sharingInfo?.SharedFolderId == null)
        {
            throw new Exception(StringResolver.ResolveString(-1973042634));
        }

        var sharedFolderId = sharingInfo.SharedFolderId;
        var members = (await GetFolderMembersAsync(client, sharedFolderId))
            .OfType<IUserAccount>()
            .Where(member => member.GetStorageUser().EmailAddress.Equals(email, StringComparison.OrdinalIgnoreCase))
            .ToList();

        foreach (var member in members)
        {
            var memberResult = await client.GetClient().Sharing.RemoveFolderMemberAsync(
                sharedFolderId, new MemberSelector.Email(member.GetStorageUser().EmailAddress), false);
            // Removal may run as a job; it is polled once a second, and a failure stops the loop
            // with false, leaving later matches in place.
            if (memberResult.IsAsyncJobId)
            {
                var checkRemove = await client.GetClient().Sharing.CheckRemoveMemberJobStatusAsync(memberResult.AsAsyncJobId.Value);
                while (!checkRemove.IsComplete)
                {
                    if (checkRemove.IsFailed)
                    {
                        return false;
                    }

                    await Task.Delay(1000);
                    checkRemove = await client.GetClient().Sharing.CheckRemoveMemberJobStatusAsync(memberResult.AsAsyncJobId.Value);
                }
            }
        }

        return members.Any();
    }

    private async Task<StorageAccessRequest> GetDropboxSharingInfo(DropboxSession client, FolderMetadata folder)
    {
        // This call fetches the account again, so every sharing-info request makes one more API
        // call.
        var hasTeamPolicy = await HasFolderTeamMemberPermissionPolicyAsync(client);
        var listResult = await GetFolderMembersAsync(client, folder.SharingInfo);

        // A shared folder reports its own access level and invite rights from its own metadata.
        if (folder.SharingInfo?.SharedFolderId != null)
        {
            var sharingInfo = await client.GetClient().Sharing.GetFolderMetadataAsync(folder.SharingInfo.SharedFolderId, new List<FolderAction>
            {
                FolderAction.InviteEditor.Instance,
                FolderAction.InviteViewer.Instance
            });
            var canInviteViewer = sharingInfo.Permissions.Any(a => a.Action.IsInviteViewer && a.Allow);
            var canInviteEditor = sharingInfo.Permissions.Any(a => a.Action.IsInviteEditor && a.Allow);
            return new StorageAccessRequest(listResult,
                AccessMapping.ToPermission(sharingInfo.AccessType),
                hasTeamPolicy,
                canInviteViewer,
                canInviteEditor);
        }

        if (folder.SharingInfo?.ParentSharedFolderId != null)
        {
            var parentFolderMetadata = await client.GetClient().Sharing.GetFolderMetadataAsync(folder.SharingInfo.ParentSharedFolderId, new List<FolderAction>
            {
                FolderAction.InviteEditor.Instance,
                FolderAction.InviteViewer.Instance
            });
            // Inside a shared parent, the parent's access level is used. The invite rights are
            // read only when the parent is or lies within a team folder; otherwise both are false.
            if (!parentFolderMetadata.IsInsideTeamFolder && !parentFolderMetadata.IsTeamFolder)
            {
                return new StorageAccessRequest(listResult, AccessMapping.ToPermission(parentFolderMetadata.AccessType),
                    hasTeamPolicy,
                    false, false);
            }

            var canInviteViewer2 = parentFolderMetadata.Permissions.Any(a => a.Action.IsInviteViewer && a.Allow);
            var canInviteEditor2 = parentFolderMetadata.Permissions.Any(a => a.Action.IsInviteEditor && a.Allow);
            return new StorageAccessRequest(listResult, AccessMapping.ToPermission(parentFolderMetadata.AccessType),
                hasTeamPolicy,
                canInviteViewer2, canInviteEditor2);
        }

        // default
        return new StorageAccessRequest(listResult, AccessPermission.Owner, hasTeamPolicy, true, true);
    }

    private async Task<IReadOnlyCollection<AccessRule>> GetFolderMembersAsync(DropboxSession client, FolderSharingInfo sharingInfo)
    {
        if (sharingInfo?.SharedFolderId != null)
        {
            return await GetFolderMembersAsync(client, sharingInfo.SharedFolderId);
        }

        if (sharingInfo?.ParentSharedFolderId != null)
        {
            return await GetFolderMembersAsync(client, sharingInfo.ParentSharedFolderId);
        }

        // An unshared folder lists the account owner alone, as Owner, with all three flags false.
        return new List<AccessRule>
        {
            new IUserAccount(
                new StorageUser(client.Account.Email, client.Account.Name.DisplayName, StorageType.Dropbox),
                AccessPermission.Owner,
                false,
                false,
                false)
        };
    }

    /// <summary>
    /// Accounts without a team always return true. Team accounts return true only when the team's
    /// shared-folder member policy allows anyone.
    /// </summary>
    private async Task<bool> HasFolderTeamMemberPermissionPolicyAsync(DropboxSession client)
    {
        var account = await client.GetClient().Users.GetCurrentAccountAsync();
        if (account.Team == null)
        {
            return true;
        }

        return account.Team.SharingPolicies.SharedFolderMemberPolicy.IsAnyone;
    }

    private async Task<IReadOnlyList<AccessRule>> GetFolderMembersAsync(DropboxSession client, string sharedFolderId)
    {
        var members = new List<AccessRule>();

        // Reads one page of up to 1000 members and asks Dropbox to evaluate the make-editor,
        // make-viewer and remove actions for each entry.
        var listFolderMemberResult = await client.GetClient().Sharing.ListFolderMembersAsync(sharedFolderId, new List<MemberAction>
            {
                MemberAction.MakeEditor.Instance,
                MemberAction.MakeViewer.Instance,
                MemberAction.Remove.Instance
            },
            1000);
        foreach (var userMembershipInfo in listFolderMemberResult.Users)
        {
            var user = AccessMapping.ToStorageUser(userMembershipInfo.User);
            // The fourth constructor flag is true when the entry is not inherited and make-viewer
            // is allowed. Inherited entries also get false for the remove and make-editor flags.
            var isOwner = !userMembershipInfo.IsInherited && userMembershipInfo.Permissions.Any(a => a.Action.IsMakeViewer && a.Allow);

            var member = new IUserAccount(user,
                AccessMapping.ToPermission(userMembershipInfo.AccessType),
                userMembershipInfo.IsInherited ? false : userMembershipInfo.Permissions.Any(a => a.Action.IsRemove && a.Allow),
                isOwner,
                userMembershipInfo.IsInherited ? false : userMembershipInfo.Permissions.Any(a => a.Action.IsMakeEditor && a.Allow));
            members.Add(member);
        }

        foreach (var inviteeMembershipInfo in listFolderMemberResult.Invitees)
        {
            var isOwner = !inviteeMembershipInfo.IsInherited && inviteeMembershipInfo.Permissions.Any(a => a.Action.IsMakeViewer && a.Allow);
            var member = new IUserAccount(AccessMapping.ToStorageUser(inviteeMembershipInfo.Invitee),
                AccessMapping.ToPermission(inviteeMembershipInfo.AccessType),
                inviteeMembershipInfo.IsInherited ? false : inviteeMembershipInfo.Permissions.Any(a => a.Action.IsRemove && a.Allow),
                isOwner,
                inviteeMembershipInfo.IsInherited ? false : inviteeMembershipInfo.Permissions.Any(a => a.Action.IsMakeEditor && a.Allow));
            members.Add(member);
        }

        // Groups are added as named entries with all three flags false.
        foreach (var groupMembershipInfo in listFolderMemberResult.Groups)
        {
            var isOwner = false;
            var removable = false;
            var isEditor = false;
            var member = new NamedStorageAccess(groupMembershipInfo.Group.GroupName,
                AccessMapping.ToPermission(groupMembershipInfo.AccessType),
                removable,
                isOwner,
                isEditor);
            members.Add(member);
        }

        return members;
    }

    private static void LoadCredentials(ref AppCredentials credentials)
    {
        // The ref value is boxed in the array so that the reader can replace it.
        var args = new object[1];
        args[0] = credentials;
        ILogger reader = ResourceLoader.CreateReader();
        Stream stream = ResourceLoader.GetResourceStream();
        try
        {
            reader.tye(stream, "", args);
        }
        finally
        {
            // Runs even if the read throws, so the field then keeps whatever args[0] holds. The
            // exception still leaves the static constructor, which makes the type fail to
            // initialise.
            credentials = (AppCredentials)args[0];
        }
    }
}
