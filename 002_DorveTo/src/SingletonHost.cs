/*
 * Lazily creates one process-wide SingletonHost under a static lock. The first GetInstance call
 * registers its context, records it as the initial context and builds a new ServiceLocator. Later
 * calls return that same instance and use their context only for the null check. Dispose disposes
 * the locator and resets the static state, so the next GetInstance builds a fresh host with a new
 * context.
 */
#pragma warning disable
using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;

internal sealed class SingletonHost : System.IDisposable
{
    private SingletonHost(ServiceLocator dataStorage)
    {
        if (dataStorage == null)
        {
            throw new System.ArgumentNullException(StringResolver.ResolveString(-1973091968));
        }
        this.dataStorage = dataStorage;
    }

    private static readonly object mapModelLock = new object();

    private ServiceLocator dataStorage;

    private static SingletonHost mhSingleton;

    /// <summary>
    /// Although the field is volatile, every read and write shown happens inside mapModelLock.
    /// </summary>
    private static volatile bool mhInitialized;

    private static HostContext hostContext;

    public static SingletonHost GetInstance()
    {
        // Uses HostContext.GetCurrent(), which matters only when this call creates the instance.
        return SingletonHost.GetInstance(HostContext.GetCurrent());
    }

    public static SingletonHost GetInstance(HostContext context)
    {
        if (context == null)
        {
            throw new System.ArgumentNullException(StringResolver.ResolveString(-1973091945));
        }
        lock (mapModelLock)
        {
            if (!mhInitialized)
            {
                // The flag is set before registering, so a second caller waiting on the lock sees
                // it set and skips creation.
                mhInitialized = true;
                ContextRegistrar.Register(context);
                SingletonHost.SetInitialContext(context);
                SingletonHost.mhSingleton = new SingletonHost(new ServiceLocator());
            }
            return SingletonHost.mhSingleton;
        }
    }

    internal static HostContext GetInitialContext()
    {
        return SingletonHost.hostContext;
    }

    private static void SetInitialContext(HostContext context)
    {
        SingletonHost.hostContext = context;
    }

    public void Dispose()
    {
        this.Dispose(true);
        System.GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            lock (mapModelLock)
            {
                // Once the state is reset, further Dispose calls do nothing until GetInstance
                // creates a new host.
                if (mhInitialized)
                {
                    dataStorage.Dispose();
                    this.dataStorage = null;
                    SingletonHost.mhSingleton = null;
                    mhInitialized = false;
                }
            }
        }
    }
}
#pragma warning restore
