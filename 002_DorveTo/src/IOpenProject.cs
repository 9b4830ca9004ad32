using System;
using DorveTo.Core.Common.Domain.Storage;

/// <summary>
/// The project that is open: its storage, title and state, and the commands that commit, check and
/// close it.
/// </summary>
internal interface IOpenProject : IDisposable
{
    bool HasChanges();
    string GetLocalFileFullName();
    ProjectStorageInfo GetStorageInfo();
    bool GetLinkedFlag();
    string GetDescription();
    string GetTitle();
    string GetAuthor();
    bool GetPendingFlag();
    void ApplyTitle(string title);
    void Commit();
    /// <summary>
    /// Runs before the project is written: a project whose lock is held by another user is not
    /// written over.
    /// </summary>
    void CheckProjectUniqueId();
    void Close();
}
