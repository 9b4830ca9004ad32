/*
 * Represents an open project whose state sits in flag and text holders, along with its storage
 * info, id and title callback. Queries read those holders directly: HasChanges combines four
 * flags, and the getters return stored text or flags. Setup, title changes, commit, close and
 * disposal are not done inline. Each builds an argument array that starts with this instance and
 * hands it to a reader from ResourceLoader, which runs it against the loaded resource stream under
 * a key. Lock checking likewise gets its lock info through that reader.
 */
using System;
using System.IO;
using System.Security;
using DorveTo.Core.Common.Domain.Storage;

/// <summary>
/// An opened project backed by its storage information.
/// </summary>
internal sealed class ProjectDocument2 : IOpenProject, IDisposable
{
    private readonly Guid? m_projectId;
    private readonly AppCredentials m_name;
    private readonly AppCredentials m_location;
    private readonly FlagStore m_isRenamed;
    private readonly FlagStore m_isMoved;
    private readonly Action<string> m_titleChanged;
    private readonly FlagStore m_isEdited;
    private readonly FlagStore m_isPending;
    private readonly AppCredentials m_title;
    private readonly AppCredentials m_author;
    private readonly ProjectStorageInfo m_storageInfo;
    private readonly FlagStore m_isLinked;
    private readonly AppCredentials m_description;

    public ProjectDocument2(ProjectStorageInfo storageInfo, Guid? projectId, string title, string author, bool isLinked, bool isNew, bool isReadOnly, Action<string> titleChanged)
    {
        // All constructor arguments are forwarded to Initialize, which passes them on through the
        // resource reader rather than assigning fields here.
        Initialize(storageInfo, isReadOnly, projectId, title, author, isLinked, isNew, titleChanged);
    }

    public bool HasChanges()
    {
        // True when any of the edited, moved, pending or renamed flags is set; the linked flag
        // plays no part.
        return m_isEdited.IsSet()
            || m_isMoved.IsSet()
            || m_isPending.IsSet()
            || m_isRenamed.IsSet();
    }

    public string GetLocalFileFullName()
    {
        // Goes through GetStorageInfo, so a null storage info raises NullReferenceException here.
        return GetStorageInfo().LocalFileFullName;
    }

    public ProjectStorageInfo GetStorageInfo()
    {
        return m_storageInfo;
    }

    public bool GetLinkedFlag()
    {
        return m_isLinked.IsSet();
    }

    public string GetDescription()
    {
        return m_description.GetText();
    }

    public string GetTitle()
    {
        return m_title.GetText();
    }

    public string GetAuthor()
    {
        return m_author.GetText();
    }

    public bool GetPendingFlag()
    {
        return m_isPending.IsSet();
    }

    public void ApplyTitle(string title)
    {
        ILogger reader = ResourceLoader.CreateReader();
        Stream stream = ResourceLoader.GetResourceStream();
        // The new title is passed as the second argument after this instance; the reader, not this
        // method, decides what happens with it.
        reader.Execute(stream, ",9e:]-RS=0", new object[] { this, title });
    }

    /// <summary>
    /// Throws when the project's lock is held under another id than this project's.
    /// </summary>
    public void CheckProjectUniqueId()
    {
        var lockInfo = GetLockInfo();

        // Passes when there is no lock info or its Guid is null; otherwise any id that differs
        // from m_projectId, including a null m_projectId, throws.
        if (lockInfo?.Guid != null && lockInfo.Guid != m_projectId)
        {
            throw new InvalidOperationException(string.Format("The project is locked by {0}.", lockInfo.LockHolderFullName));
        }
    }

    public void Commit()
    {
        ILogger reader = ResourceLoader.CreateReader();
        Stream stream = ResourceLoader.GetResourceStream();
        reader.Execute(stream, ",9e;U-RS=0", new object[] { this });
    }

    /// <summary>
    /// Explicit implementation, so Close can be called only through an IOpenProject reference.
    /// </summary>
    void IOpenProject.Close()
    {
        ILogger reader = ResourceLoader.CreateReader();
        Stream stream = ResourceLoader.GetResourceStream();
        reader.Execute(stream, ",9e:t-RSF3", new object[] { this });
    }

    public void Dispose()
    {
        ILogger reader = ResourceLoader.CreateReader();
        Stream stream = ResourceLoader.GetResourceStream();
        reader.Execute(stream, ",9e:a-RSd=", new object[] { this });
    }

    private static SecureString LoadPassword()
    {
        return (SecureString)ResourceLoader.CreateReader().Evaluate(ResourceLoader.GetResourceStream(), "", null);
    }

    private static string TransformText(string text)
    {
        return (string)ResourceLoader.CreateReader().Evaluate(ResourceLoader.GetResourceStream(), "", new object[] { text });
    }

    private LockInfo GetLockInfo()
    {
        return (LockInfo)ResourceLoader.CreateReader().Evaluate(ResourceLoader.GetResourceStream(), "", new object[] { this });
    }

    private void Initialize(ProjectStorageInfo storageInfo, bool isReadOnly, Guid? projectId, string title, string author, bool isLinked, bool isNew, Action<string> titleChanged)
    {
        var args = new object[]
        {
            this,
            storageInfo,
            isReadOnly,
            projectId,
            title,
            author,
            isLinked,
            isNew,
            titleChanged
        };

        ResourceLoader.CreateReader().Execute(ResourceLoader.GetResourceStream(), ",9e;b-RS+*", args);
    }

    private static class PasswordHolder
    {
        public static Func<SecureString> Factory;
    }
}
