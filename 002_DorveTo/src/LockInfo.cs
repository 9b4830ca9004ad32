using System;

/// <summary>
/// Holds information about a project lock.
/// </summary>
[Serializable]
internal sealed class LockInfo
{
    private System.Guid? guid;

    private string? lockHolderEmailAddress;

    private string? lockHolderFullName;

    /// <summary>
    /// Gets or sets the lock's GUID.
    /// </summary>
    public System.Guid? Guid
    {
        get => guid;
        set => guid = value;
    }

    /// <summary>
    /// Gets or sets the lock holder's e-mail address.
    /// </summary>
    public string? LockHolderEmailAddress
    {
        get => lockHolderEmailAddress;
        set => lockHolderEmailAddress = value;
    }

    /// <summary>
    /// Gets or sets the lock holder's full name.
    /// </summary>
    public string? LockHolderFullName
    {
        get => lockHolderFullName;
        set => lockHolderFullName = value;
    }
}
