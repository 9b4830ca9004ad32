/*
 * Implements ICurrentItemHolder so that getting, setting and clearing an AppTrackState each run an
 * entry from the ResourceLoader stream. A reader picks the entry by a key string and receives this
 * instance, plus the new value when setting. The byte secret is computed the same way on first
 * request and kept in secretCache. The static constructor runs one entry before any instance
 * exists, and the constructor fills the credentials field through a by-ref helper. The nested
 * resolver builds a key-file path under the current product's folder.
 */
#pragma warning disable
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;

internal sealed class ProtectedSettingsStore : ICurrentItemHolder
{
    private readonly AppCredentials credentials;

    private ByteCache<byte> secretCache;

    private static readonly global::System.Lazy<string> keyFile;

    public ProtectedSettingsStore()
    {
        // The readonly field may be passed by ref inside the constructor, so the helper's
        // copy-back writes straight into it.
        ProtectedSettingsStore.InitializeCredentials(ref this.credentials);
    }

    static ProtectedSettingsStore()
    {
        // Null is passed for the arguments because a static constructor has no instance to hand
        // over.
        ILogger reader = ResourceLoader.CreateReader();
        global::System.IO.Stream stream = ResourceLoader.GetResourceStream();
        string key = ",9e9T-RM;.";
        reader.Run(stream, key, null);
    }

    private static global::System.Lazy<string> GetKeyFile()
    {
        return ProtectedSettingsStore.keyFile;
    }

    private static byte[] CreateEmptyBuffer()
    {
        // Each call returns a new zero-length array rather than a shared one.
        return new byte[0];
    }

    private byte[] getSecret()
    {
        // A null from the cache means the secret has not been computed yet, so it is computed and
        // stored. If the computation itself yields null, it runs again on every call.
        var secret = this.secretCache.GetValue();
        if (secret == null)
        {
            secret = this.computeSecretUnsafe();
            this.secretCache.SetValue(secret);
        }
        return secret;
    }

    AppTrackState ICurrentItemHolder.GetCurrentItem()
    {
        // Evaluate's result is cast to AppTrackState, so a result of any other type throws
        // InvalidCastException.
        return (AppTrackState)ResourceLoader.CreateReader().Evaluate(ResourceLoader.GetResourceStream(), ",9e;q-RM2+", new object[]
        {
            this
        });
    }

    void ICurrentItemHolder.ClearCurrentItem()
    {
        ILogger reader = ResourceLoader.CreateReader();
        global::System.IO.Stream stream = ResourceLoader.GetResourceStream();
        string key = ",9e:W-RM8-";
        reader.Run(stream, key, new object[]
        {
            this
        });
    }

    void ICurrentItemHolder.SetCurrentItem(AppTrackState entropy)
    {
        ILogger reader = ResourceLoader.CreateReader();
        global::System.IO.Stream stream = ResourceLoader.GetResourceStream();
        string key = ",9e:&-RM/*";
        // This instance goes first in the argument array and the new state second.
        reader.Run(stream, key, new object[]
        {
            this,
            entropy
        });
    }

    private static string GetKeyFileName()
    {
        return (string)ResourceLoader.CreateReader().Evaluate(ResourceLoader.GetResourceStream(), ",9e9g-RMV7", null);
    }

    private static global::System.Security.SecureString computeWordsUnsafe()
    {
        return (global::System.Security.SecureString)ResourceLoader.CreateReader().Evaluate(ResourceLoader.GetResourceStream(), ",9e:H-RMS6", null);
    }

    private byte[] computeSecretUnsafe()
    {
        return (byte[])ResourceLoader.CreateReader().Evaluate(ResourceLoader.GetResourceStream(), ",9e9Q-RM)(", new object[]
        {
            this
        });
    }

    private bool computeWordsAndStore()
    {
        return (bool)ResourceLoader.CreateReader().Evaluate(ResourceLoader.GetResourceStream(), ",9e9p-RMA0", new object[]
        {
            this
        });
    }

    private void WordChanged(AppTrackState entropy)
    {
        ILogger reader = ResourceLoader.CreateReader();
        global::System.IO.Stream stream = ResourceLoader.GetResourceStream();
        string key = ",9e9V-RMP5";
        reader.Run(stream, key, new object[]
        {
            this,
            entropy
        });
    }

    private static void ReloadCredentials(ref AppCredentials credentials)
    {
        // The value is placed in a one-element array so the run can replace it. The finally block
        // copies the slot back into the ref parameter even when Run throws.
        var valueArray = new object[1];
        valueArray[0] = credentials;
        ILogger reader = ResourceLoader.CreateReader();
        System.IO.Stream stream = ResourceLoader.GetResourceStream();
        try
        {
            reader.Run(stream, "", valueArray);
        }
        finally
        {
            credentials = (AppCredentials)valueArray[0];
        }
    }

    private static void InitializeCredentials(ref AppCredentials credentials)
    {
        // Same shape as ReloadCredentials: the slot is copied back into the caller's variable
        // whether or not Run completes.
        var valueArray = new object[1];
        valueArray[0] = credentials;
        ILogger reader = ResourceLoader.CreateReader();
        System.IO.Stream stream = ResourceLoader.GetResourceStream();
        try
        {
            reader.Run(stream, "", valueArray);
        }
        finally
        {
            credentials = (AppCredentials)valueArray[0];
        }
    }

    [global::System.Serializable]
    private sealed class InstallPathResolver
    {
        /// <summary>
        /// One shared instance, since the class keeps no state.
        /// </summary>
        public static readonly ProtectedSettingsStore.InstallPathResolver Instance = new ProtectedSettingsStore.InstallPathResolver();

        internal string ResolveInstallPath()
        {
            // The product picks the base folder: DorveTo uses the root path, TerrainCreator uses
            // the secondary path, and any other value throws ArgumentOutOfRangeException.
            DorveTo.Core.Common.Domain.ProductVersion.Product product = DorveTo.Core.Common.Facade.ProductInfoHelper.Product;
            string folder;
            switch (product)
            {
                case DorveTo.Core.Common.Domain.ProductVersion.Product.DorveTo:
                    {
                        folder = AppPaths.GetRootPath();
                        break;
                    }

                case DorveTo.Core.Common.Domain.ProductVersion.Product.TerrainCreator:
                    {
                        folder = AppPaths.GetSecondaryPath();
                        break;
                    }

                default:
                    throw new global::System.ArgumentOutOfRangeException();
            }

            // The file name comes from GetKeyFileName, which evaluates a resource entry again on
            // each call.
            return global::System.IO.Path.Combine(folder, ProtectedSettingsStore.GetKeyFileName());
        }
    }
}
#pragma warning restore
