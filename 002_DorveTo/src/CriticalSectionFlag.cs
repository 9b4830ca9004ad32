using System;

/// <summary>
/// A traffic light that guards a critical section: while it is closed, the code it guards (passing
/// a change on, raising notices) stays out. CloseScope closes it until the scope is disposed, which
/// opens it.
/// </summary>
internal sealed class CriticalSectionFlag
{
    private bool _isOpen;

    public CriticalSectionFlag(bool isOpen)
    {
        _isOpen = isOpen;
    }

    public bool IsOpen() => _isOpen;

    public bool IsClosed() => !_isOpen;

    public void Open() => _isOpen = true;

    public void Close() => _isOpen = false;

    public IDisposable CloseScope()
    {
        Close();
        return new Scope(this);
    }

    private sealed class Scope : IDisposable
    {
        private CriticalSectionFlag _flag;

        public Scope(CriticalSectionFlag flag)
        {
            _flag = flag;
        }

        /// <summary>Opens the flag once, however often the scope is disposed.</summary>
        public void Dispose()
        {
            _flag?.Open();
            _flag = null;
        }
    }
}
