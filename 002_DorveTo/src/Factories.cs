/*
 * Wraps an inner IBinding and keeps a process-wide registry that maps native handles to wrappers,
 * guarded by one shared lock. The first constructor checks its inputs, clamps count and depth,
 * picks a primary, secondary or tertiary provider from the option flags, binds through it and
 * records the handle snapshot. The second constructor builds a placeholder from a given or current
 * handle. Both constructors register the new instance under its snapshot. FindCurrent looks in the
 * registry using the handle from the static key source, and most instance members forward to
 * inner. Dispose unregisters the wrapper before disposing inner.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal sealed class Factories : IBinding, IDisposable, IHandleResolver
{
    /// <summary>
    /// Target of almost every call: a PlaceholderBinding or whatever the chosen provider's Bind
    /// returned.
    /// </summary>
    private IBinding inner;
    private bool disposed;
    /// <summary>
    /// Last handle read from inner, kept so GetSnapshot can still answer when inner is null.
    /// </summary>
    private NativeHandle4 handleSnapshot;
    /// <summary>
    /// Shared delegate that yields the handle treated as current; CurrentKey calls it without a
    /// null check, so it must be set before FindCurrent, EnsureRegistered or Reset run.
    /// </summary>
    internal static ObservationSet currentKeySource;
    private bool errorChecking = true;

    private static readonly object SyncRoot = new object();
    /// <summary>
    /// One entry per snapshot handle; Register overwrites an existing entry, and only the
    /// handle-based constructor rejects a duplicate.
    /// </summary>
    private static readonly Dictionary<NativeHandle4, IBinding> Registry = new Dictionary<NativeHandle4, IBinding>();
    private static bool cachingEnabled = true;
    private static bool wrapDefault = true;

    /// <summary>
    /// Passing both info and holder as null builds a placeholder, while passing only one of them as
    /// null throws ArgumentNullException.
    /// </summary>
    public Factories(AssemblyInfo info, INativeHandleHolder holder, IBinding shared, int count, int depth, CommandOptions options)
    {
        lock (SyncRoot)
        {
            bool isPlaceholder = false;
            if (info == null && holder == null)
            {
                isPlaceholder = true;
            }
            else
            {
                if (info == null)
                {
                    throw new ArgumentNullException(nameof(info), "The assembly info must not be null.");
                }
                if (holder == null)
                {
                    throw new ArgumentNullException(nameof(holder), "The handle holder must not be null.");
                }
            }

            // Out-of-range values are clamped instead of rejected, so count 0 becomes 1 and depth
            // -3 becomes 0.
            if (count <= 0)
            {
                count = 1;
            }
            if (depth < 0)
            {
                depth = 0;
            }

            bool useTertiary = false;
            // Any translation-layer bit forces Embedded on and selects the tertiary provider, so
            // the embedded test below then always holds.
            if ((options & CommandOptions.TranslationLayerMask) != 0)
            {
                options |= CommandOptions.Embedded;
                useTertiary = true;
            }

            if (isPlaceholder)
            {
                inner = new PlaceholderBinding();
            }
            else
            {
                IBuilderFactory factory;
                bool embedded = (options & CommandOptions.Embedded) == CommandOptions.Embedded;
                if (!embedded)
                {
                    factory = ServiceLocator.GetPrimaryProvider();
                }
                else
                {
                    factory = useTertiary ? ServiceLocator.GetTertiaryProvider() : ServiceLocator.GetSecondaryProvider();
                }

                // The key source is taken only from the first provider used while it is still
                // null; later providers leave it unchanged.
                if (currentKeySource == null)
                {
                    currentKeySource = factory.GetWriter();
                }

                inner = factory.Bind(info, holder, shared, ShouldWrapDefault(), count, depth, options);
                // The snapshot is read right after binding so that Register below keys the
                // registry on the new handle.
                handleSnapshot = ((IHandleResolver)inner).GetSnapshot();
                factory.Dispose5(this);
            }

            Register(this);
        }
    }

    /// <summary>
    /// Builds a placeholder around an existing handle, or around the current handle when the given
    /// one is Zero.
    /// </summary>
    public Factories(NativeHandle4 handle, NameResolver resolver, ObservationSet keySource)
    {
        if (resolver == null || keySource == null)
        {
            throw new ArgumentNullException();
        }

        SingletonHost.GetInstance();

        lock (SyncRoot)
        {
            if (handle == NativeHandle4.Zero)
            {
                handle = keySource();
            }
            // A Zero handle that is still Zero after asking the key source means there is no
            // current handle to bind to.
            if (handle == NativeHandle4.Zero)
            {
                throw new NullKeyException();
            }
            if (Registry.ContainsKey(handle))
            {
                throw new InvalidOperationException("A binding for this handle is already registered.");
            }

            inner = new PlaceholderBinding(handle, resolver);
            currentKeySource = keySource ?? currentKeySource;
            Register(this);
        }

        // Reset runs outside the lock, after the instance is already registered.
        inner.Reset();
    }

    public override string ToString()
    {
        return ((IHandleResolver)this).GetSnapshot().ToString();
    }

    public override int GetHashCode()
    {
        return ((IHandleResolver)this).GetSnapshot().GetHashCode();
    }

    /// <summary>
    /// Two wrappers are equal when their current snapshots match, even if they hold different inner
    /// bindings.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (!(obj is Factories))
        {
            return false;
        }
        return ((IHandleResolver)this).GetSnapshot() == (obj as IHandleResolver).GetSnapshot();
    }

    private static void Register(IHandleResolver resolver)
    {
        NativeHandle4 key = resolver.GetSnapshot();
        if (!Registry.ContainsKey(key))
        {
            Registry.Add(key, (IBinding)resolver);
            return;
        }
        Registry[key] = (IBinding)resolver;
    }

    private static void Unregister(IHandleResolver resolver)
    {
        NativeHandle4 key = resolver.GetSnapshot();
        if (Registry.ContainsKey(key))
        {
            Registry.Remove(key);
        }
    }

    /// <summary>
    /// Returns the first non-null value in Dictionary enumeration order, which is not defined, and
    /// returns null whenever caching is off.
    /// </summary>
    private static IBinding FindFirstRegistered()
    {
        if (IsCachingEnabled())
        {
            foreach (IBinding binding in Registry.Values)
            {
                if (binding != null)
                {
                    return binding;
                }
            }
        }
        return null;
    }

    public static void EnsureRegistered()
    {
        if (FindCurrent() == null)
        {
            throw new NullKeyException();
        }
    }

    public static NativeHandle4 CurrentKey()
    {
        return currentKeySource();
    }

    /// <summary>
    /// Returns null if the registry is empty or the current handle's pointer is zero; otherwise the
    /// indexer requires that handle to be registered and throws KeyNotFoundException if it is not.
    /// </summary>
    public static IBinding FindCurrent()
    {
        lock (SyncRoot)
        {
            if (Registry.Count > 0)
            {
                NativeHandle4 key = CurrentKey();
                if (key.GetHandle() != IntPtr.Zero)
                {
                    return Registry[key];
                }
            }
            return null;
        }
    }

    public static bool IsCachingEnabled()
    {
        return cachingEnabled;
    }

    public static void SetCachingEnabled(bool value)
    {
        cachingEnabled = value;
    }

    public static bool ShouldWrapDefault()
    {
        return wrapDefault;
    }

    public static void SetWrapDefault(bool value)
    {
        wrapDefault = value;
    }

    public bool IsErrorChecking()
    {
        return errorChecking;
    }

    public void SetErrorChecking(bool value)
    {
        errorChecking = value;
    }

    public void Refresh()
    {
        inner.Refresh();
    }

    public void Activate(INativeHandleHolder holder)
    {
        inner.Activate(holder);
    }

    public bool GetInnerReady()
    {
        return inner.GetInnerReady();
    }

    /// <summary>
    /// Reports true only when this wrapper's own flag is set and inner also reports disposed.
    /// </summary>
    public bool IsDisposed()
    {
        if (!disposed)
        {
            return false;
        }
        return inner.IsDisposed();
    }

    private void SetDisposed(bool value)
    {
        disposed = value;
    }

    public int GetInnerCount()
    {
        return inner.GetInnerCount();
    }

    public void SetInnerCount(int value)
    {
        inner.SetInnerCount(value);
    }

    public void ForwardUpdate(INativeHandleHolder holder)
    {
        inner.ForwardUpdate(holder);
    }

    /// <summary>
    /// Only the instance registered for the current handle may reset; any other instance gets
    /// EglException.
    /// </summary>
    public void Reset()
    {
        IBinding current = FindCurrent();
        if (!ReferenceEquals(current, this))
        {
            throw new EglException();
        }
        inner.Reset();
    }

    IBinding IHandleResolver.GetContext()
    {
        return inner;
    }

    /// <summary>
    /// Each call refreshes the cached snapshot from inner, so the key can follow changes in the
    /// inner binding.
    /// </summary>
    NativeHandle4 IHandleResolver.GetSnapshot()
    {
        if (inner != null)
        {
            handleSnapshot = ((IHandleResolver)inner).GetSnapshot();
        }
        return handleSnapshot;
    }

    public AssemblyInfo GetInfo()
    {
        return inner.GetInfo();
    }

    /// <summary>
    /// Copies the name into unmanaged ANSI memory, forwards the pointer, and frees the copy once
    /// the inner call returns.
    /// </summary>
    IntPtr IHandleResolver.Resolve(string name)
    {
        IntPtr namePointer = Marshal.StringToHGlobalAnsi(name);
        IntPtr result = (inner as IHandleResolver).Resolve(namePointer);
        Marshal.FreeHGlobal(namePointer);
        return result;
    }

    IntPtr IHandleResolver.Resolve(IntPtr name)
    {
        return (inner as IHandleResolver).Resolve(name);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Unregistering happens under the lock, and inner is disposed only on the explicit Dispose
    /// path; the flag is set last.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (!IsDisposed())
        {
            lock (SyncRoot)
            {
                Unregister(this);
            }
            if (disposing && inner != null)
            {
                inner.Dispose();
            }
            SetDisposed(true);
        }
    }

    public delegate IntPtr NameResolver(string name);

    public delegate NativeHandle4 ObservationSet();
}
