using System;
using System.Collections.Generic;

/// <summary>
/// Base of the platform providers: each provider makes the windows, contexts and input devices of
/// its platform. The gamepad table is the mapped one unless a provider gives its own; objects
/// handed to Dispose5 are kept and disposed with the provider.
/// </summary>
internal abstract class FallbackServiceBase : IBuilderFactory
{
    private readonly List<IDisposable> resources = new List<IDisposable>();

    protected bool IsDisposed { get; private set; }

    public abstract IWindowHost CreateBuilder(int x, int y, int width, int height, string title, AssemblyInfo assembly, CreateFlags flags, ScreenCell cell);

    public abstract ICoordinateConverter GetCoordinateConverter();

    public abstract IBinding Bind(AssemblyInfo assembly, INativeHandleHolder holder, IBinding parent, bool shared, int width, int height, CommandOptions options);

    public abstract IBinding BindAlt(NativeHandle4 handle, INativeHandleHolder holder, IBinding parent, bool shared, int width, int height, CommandOptions options);

    public abstract Factories.ObservationSet GetWriter();

    public abstract IReader GetReader();

    public abstract IPointSource GetPointSource();

    public abstract IIndexedLookup GetSession();

    public virtual ILookupTable GetContext()
    {
        return new ChannelStateBuilder();
    }

    public void Dispose5(IDisposable disposable)
    {
        lock (resources)
        {
            resources.Add(disposable);
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (IsDisposed)
        {
            return;
        }

        if (disposing)
        {
            lock (resources)
            {
                foreach (IDisposable resource in resources)
                {
                    resource.Dispose();
                }

                resources.Clear();
            }
        }

        IsDisposed = true;
    }
}
