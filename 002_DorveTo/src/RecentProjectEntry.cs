/*
 * Serializable record of one project file's full name and its last-opened time. The setter does
 * not convert or check the time's DateTimeKind.
 */
using System;

[Serializable]
internal sealed class RecentProjectEntry
{
    private string _projectFileFullName;
    private DateTime _lastOpenedUtc;

    public string ProjectFileFullName
    {
        get { return _projectFileFullName; }
        set { _projectFileFullName = value; }
    }

    public DateTime LastOpenedUtc
    {
        get { return _lastOpenedUtc; }
        set { _lastOpenedUtc = value; }
    }
}
