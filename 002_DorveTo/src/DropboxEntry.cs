/*
 * Serializable record pairing a project file path, relative to a root, with when it was last
 * opened in UTC; both properties simply read and write their fields.
 */
using System;

[Serializable]
sealed class DropboxEntry
{
    private string projectFileRelativeToRootName;

    public string ProjectFileRelativeToRootName
    {
        get
        {
            return projectFileRelativeToRootName;
        }
        set
        {
            projectFileRelativeToRootName = value;
        }
    }

    private DateTime lastOpenedUtc;

    public DateTime LastOpenedUtc
    {
        get
        {
            return lastOpenedUtc;
        }
        set
        {
            lastOpenedUtc = value;
        }
    }
}
