using System.Windows;

/// <summary>
/// The window attacher that MappingBootstrap maps to IWindowAttacher.
/// </summary>
internal sealed class WindowAttacher : IWindowAttacher
{
    // Nothing calls Attach and nothing shows what it adds to the window: it adds nothing.
    void IWindowAttacher.Attach(Window window)
    {
    }
}
