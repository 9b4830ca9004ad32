/// <summary>
/// Holds a source, a writer and options that the constructor fixes once, without null checks, and
/// exposes only through getters, so the stored values never change after construction.
/// </summary>
internal sealed class ExportPipeline {
    private readonly Vector32 source;
    private readonly IPropertyProvider writer;
    private readonly ColorScheme options;
    public ExportPipeline(Vector32 source, IPropertyProvider writer, ColorScheme options)
    { this.source = source;this.writer = writer;this.options = options; }
    public Vector32 GetSource()
    { return source; }
    public IPropertyProvider GetWriter()
    { return writer; }
    public ColorScheme GetOptions()
    { return options; }
}
