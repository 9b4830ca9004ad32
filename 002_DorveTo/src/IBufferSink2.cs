/// <summary>
/// Write accepts a native pointer-sized buffer handle, and FlushAsync returns a Task.
/// </summary>
internal interface IBufferSink2 {
    void Write(nint buffer);
    System.Threading.Tasks.Task FlushAsync();
}
