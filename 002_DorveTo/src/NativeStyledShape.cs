using System;

/// <summary>
/// Stand-in for the GL context of the Windows backend (NativeModuleFactory.Bind and BindAlt). The
/// context class itself is not part of this source: making one throws
/// PlatformNotSupportedException, so no member of a stand-in context is ever reached.
/// </summary>
internal sealed class NativeStyledShape : ObservableItem
{
    private const string NotAvailable = "Windows GL contexts are not part of this build.";

    public NativeStyledShape(AssemblyInfo info, NativeHandleHolder window, IBinding shared, int major, int minor, CommandOptions options)
    {
        throw new PlatformNotSupportedException(NotAvailable);
    }

    public NativeStyledShape(NativeHandle4 handle, NativeHandleHolder window, IBinding shared, int major, int minor, CommandOptions options)
    {
        throw new PlatformNotSupportedException(NotAvailable);
    }

    public override void Reset3() => throw new PlatformNotSupportedException(NotAvailable);

    public override void Attach(INativeHandleHolder holder) => throw new PlatformNotSupportedException(NotAvailable);

    public override bool IsActive() => throw new PlatformNotSupportedException(NotAvailable);

    public override int Count() => throw new PlatformNotSupportedException(NotAvailable);

    public override void SetCount(int value) => throw new PlatformNotSupportedException(NotAvailable);

    public override void Reset() => throw new PlatformNotSupportedException(NotAvailable);

    public override IntPtr Resolve(IntPtr handle) => throw new PlatformNotSupportedException(NotAvailable);

    protected override void Dispose2(bool disposing)
    {
    }
}
