/*
 * Loads and saves identity settings keyed by a Guid, on an abstract client whose subclasses supply
 * the settings path. Every non-abstract method hands its work to a reader from
 * ResourceLoader.CreateReader(). It passes the reader the resource stream, a fixed string key and
 * an argument array. That array holds the instance (except in the static path helper) followed by
 * the method's parameters. Methods with a result cast the reader's object return to their declared
 * type.
 */
using System;
using System.Collections.Generic;
using System.Security;
using DorveTo.Core.Dto.IdentitySetting;

internal abstract class IdentitySettingsClient
{
    private readonly SecureStringBridge _identityEncryptionKey;

    protected abstract string GetSettingsPath();

    /// <summary>
    /// The key-source delegate is passed on during construction, so this setup runs before any
    /// derived constructor body.
    /// </summary>
    protected IdentitySettingsClient(Func<SecureString> getIdentityEncryptionKey)
    {
        SetupIdentityEncryptionKey(getIdentityEncryptionKey);
    }

    /// <summary>
    /// Loads the identity setting.
    /// </summary>
    protected IIdentitySettingRoot LoadIdentitySetting(Guid identityId)
    {
        // The reader's object result is cast directly, so a non-null result of another type raises
        // InvalidCastException.
        return (IIdentitySettingRoot)ResourceLoader.CreateReader().ufa(ResourceLoader.GetResourceStream(), ",9e<\"-RL5f", new object[] { this, identityId });
    }

    /// <summary>
    /// Saves the identity setting.
    /// </summary>
    protected void SaveIdentitySetting(IdentitySettingRootDto identitySetting)
    {
        ResourceLoader.CreateReader().tye(ResourceLoader.GetResourceStream(), ",9e:#-RLYr", new object[] { this, identitySetting });
    }

    /// <summary>
    /// Returns the identity setting file path.
    /// </summary>
    private static string GetIdentitySettingFilePath(string identitySettingFileName)
    {
        return (string)ResourceLoader.CreateReader().ufa(ResourceLoader.GetResourceStream(), ",9e;M-RLbu", new object[] { identitySettingFileName });
    }

    /// <summary>
    /// Reads the identity setting collection.
    /// </summary>
    private List<IdentitySettingRootDto> ReadIdentitySettingCollection()
    {
        return (List<IdentitySettingRootDto>)ResourceLoader.CreateReader().ufa(ResourceLoader.GetResourceStream(), ",9e;?-RL_t", new object[] { this });
    }

    /// <summary>
    /// Setup identity encryption key.
    /// </summary>
    private void SetupIdentityEncryptionKey(Func<SecureString> getIdentityEncryptionKey)
    {
        ResourceLoader.CreateReader().tye(ResourceLoader.GetResourceStream(), ",9e92-RL#`", new object[] { this, getIdentityEncryptionKey });
    }
}
