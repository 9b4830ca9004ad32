/*
 * Extends ValidatedResponse with a single serializable boolean flag, read and written through a
 * plain getter and setter pair.
 */
using System;

using DorveTo.Core.Common.Toolkit.Validation;

[ Serializable ]
internal sealed class FlaggedResponse
    : ValidatedResponse
{
    #region Private fields

    /// <summary>
    /// Defaults to false until SetFlag is called.
    /// </summary>
    private bool flag;

    #endregion Private fields

    #region Public methods

    public bool GetFlag()
    {
        return flag;
    }

    public void SetFlag(
        bool f )
    {
        flag = f;
    }

    #endregion Public methods
}
