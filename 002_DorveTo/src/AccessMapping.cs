/*
 * Converts between Dropbox sharing access levels and the app's AccessPermission, and turns Dropbox
 * users and invitees into StorageUser values tagged StorageType.Dropbox. Both directions of the
 * permission mapping throw on a value outside owner, editor and viewer.
 */
using System;
using DorveTo.Core.Common.Domain.Storage;
using Dx = global::Dropbox.Api.Sharing;

#pragma warning disable 1591

internal static class AccessMapping
{
    /// <summary>
    /// Tests owner, then editor, then viewer, so any other access level falls through to the throw
    /// at the end.
    /// </summary>
    public static AccessPermission ToPermission(Dx.AccessLevel level)
    {
        if (level.IsOwner)
        {
            return AccessPermission.Owner;
        }
        if (level.IsEditor)
        {
            return AccessPermission.Edit;
        }
        if (level.IsViewer)
        {
            return AccessPermission.View;
        }
        throw new Exception(StringResolver.ResolveString(-1973045179));
    }
    /// <summary>
    /// This is the extension form of the reverse mapping. An AccessPermission outside the three
    /// cases throws ArgumentOutOfRangeException carrying the bad value.
    /// </summary>
    public static Dx.AccessLevel ToAccessLevel(this AccessPermission permission)
    {
        switch (permission)
        {
            case AccessPermission.Owner:
                return Dx.AccessLevel.Owner.Instance;
            case AccessPermission.Edit:
                return Dx.AccessLevel.Editor.Instance;
            case AccessPermission.View:
                return Dx.AccessLevel.Viewer.Instance;
            default:
                throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973045239), permission, null);
        }
    }
    public static StorageUser ToStorageUser(Dx.UserInfo user)
    {
        return new StorageUser(user.Email, user.DisplayName, StorageType.Dropbox);
    }
    public static StorageUser ToStorageUser(Dx.InviteeInfo invitee)
    {
        // Both names start empty, so an invitee that is neither an email nor Other gives a
        // StorageUser with empty username and display name. An email invitee gets the address as
        // both names.
        var username = string.Empty;
        var displayname = string.Empty;
        if (invitee.IsEmail)
        {
            var email = invitee.AsEmail.Value;
            username = email;
            displayname = email;
        }
        if (invitee.IsOther)
        {
            displayname = username = invitee.AsOther.ToString();
        }
        return new StorageUser(username, displayname, StorageType.Dropbox);
    }
}
