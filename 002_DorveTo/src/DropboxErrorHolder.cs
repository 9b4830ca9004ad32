/*
 * Holds one nullable DropboxConnectionError that callers read and replace through a getter and a
 * setter, where null means no error is stored.
 */
#pragma warning disable
using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;

[System.Serializable]
internal sealed class DropboxErrorHolder
{
    private global::DorveTo.Core.Common.Domain.Storage.DropboxConnectionError? connectionError;

    public global::DorveTo.Core.Common.Domain.Storage.DropboxConnectionError? GetConnectionError()
    {
        global::DorveTo.Core.Common.Domain.Storage.DropboxConnectionError? a = this.connectionError;
        return a;
    }

    public void SetConnectionError(global::DorveTo.Core.Common.Domain.Storage.DropboxConnectionError? value)
    {
        // Passing null clears any stored error.
        this.connectionError = value;
    }
}
#pragma warning restore
