/// <summary>
/// Stand-in for one of the GL binding tables whose entry points a GL context loads when it is
/// made (INativeSession.Reset runs it with GlApi, CallSource, StepSource and ExportCheck). The
/// binding itself is not part of this source, so it has no entry points and Execute loads none.
/// </summary>
internal sealed class HandleCheck
{
    public void Execute()
    {
    }
}
