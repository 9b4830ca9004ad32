/*
 * Declares storage contracts: a Dropbox account service addressed by account type and id,
 * callbacks for authentication outcomes, request factories, async name operations and XML-node
 * based path helpers. Several Dropbox calls return tuples that pair a request, status or value
 * with a flag or text.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using DorveTo.Core.Common.Domain.Storage;
using DorveTo.Core.Common.Toolkit.Validation;

internal interface IDropboxService
{
    Task<ConnectedDropboxConnectionsPair> GetConnectedPairAsync(IEnumerable<string> accountIds);
    /// <summary>
    /// Among these members, only GetAccountStatusAsync accepts a CancellationToken.
    /// </summary>
    Task<(string, bool)> GetAccountStatusAsync(CancellationToken cancellationToken);
    /// <summary>
    /// ValidateAccountAsync takes the account details together with a sequence of async checks,
    /// each a Func returning Task&lt;bool&gt;, and yields a ValidationMessage.
    /// </summary>
    Task<ValidationMessage> ValidateAccountAsync(DropboxAccountType accountType, string accountId, string folder, AccessPermission permission, string label, IEnumerable<Func<Task<bool>>> checks);
    Task<bool> CheckAccessAsync(DropboxAccountType accountType, string accountId, string folder, AccessPermission permission);
    Task<bool> UnshareFolderAsync(DropboxAccountType accountType, string accountId, string folder);
    Task<(StorageAccessRequest, string)> GetAccountTokenAsync(DropboxAccountType accountType, string accountId);
    /// <summary>
    /// The permission result is nullable.
    /// </summary>
    AccessPermission? GetAccessPermission(DropboxAccountType accountType, string accountId);
    string GetRootPathForLocalPath(string path);
    bool IsAccountValid(DropboxAccountType accountType, string accountId);
    bool IsAccountActive(DropboxAccountType accountType, string accountId);
    string GetAccountLabel(DropboxAccountType accountType, string accountId);
    Task<IReadOnlyCollection<AccessRule>> GetAccountFolders(DropboxAccountType accountType, string accountId);
    Task ResetAccountAsync(DropboxAccountType accountType);
    bool HasLinkedAccount();
    bool IsSyncEnabled();
}

internal interface IAuthEvents
{
    void OnAuthSucceeded(CacheContext context, IReadOnlyDictionary<string, string> properties);
    /// <summary>
    /// A failure carries the MsalServiceException from Microsoft.Identity.Client; a cancellation
    /// gets no context or properties.
    /// </summary>
    void OnAuthFailed(CacheContext context, IReadOnlyDictionary<string, string> properties, MsalServiceException exception);
    void OnAuthCancelled();
}

internal interface IRequestFactory
{
    OpenResult CreateRequest(string target, IEnumerable<string> arguments, ILogger2 logger);
}

internal interface IRequestBuilder
{
    OpenResult BuildRequest(string target, ILogger2 logger);
}

internal interface IAsyncNameChecker
{
    Task CreateAsync(string name);
    Task RenameAsync(string name);
    Task DeleteAsync(string name);
}

/// <summary>
/// IFileSystemPaths itself derives from IXmlNode, and its members return IXmlNode or IXmlContainer.
/// </summary>
internal interface IFileSystemPaths : IXmlNode
{
    IXmlNode CombinePath(string path);
    IXmlNode CreateText(string path);
    IXmlNode CreateCData(string path);
    IXmlNode GetExtension(string path);
    IXmlNode CreateSignificantWhitespace(string path);
    /// <summary>
    /// CreateXmlDeclaration, CombineFour and CombineTwo take 3, 4 or 2 parts.
    /// </summary>
    IXmlNode CreateXmlDeclaration(string first, string second, string third);
    IXmlNode CombineFour(string first, string second, string third, string fourth);
    IXmlNode CombineTwo(string first, string second);
    IXmlContainer OpenFile(string path);
    IXmlContainer OpenFileWithMode(string path, string mode);
    IXmlNode ChangeExtension(string path, string extension);
    IXmlNode ChangeExtensionWithDir(string path, string extension, string directory);
    IXmlContainer CreateTempFile();
}
