using System.Threading.Tasks;

/// <summary>
/// Plain stand-in for the computing thread's message-pump window (a native windowing piece this
/// repository lacks): StaThreadHost starts it with the main window's handle when its thread starts
/// and stops it when the thread ends. It keeps the handle it is given and pumps nothing.
/// </summary>
internal sealed class MessagePumpWindow : IBufferSink2
{
    private nint ownerWindow;

    public void Write(nint buffer) => ownerWindow = buffer;

    public Task FlushAsync()
    {
        ownerWindow = 0;
        return Task.CompletedTask;
    }
}
